using UnityEngine;

/// <summary>
/// Clase utilizada para verificación de Gyroscopio. Puede eliminarse.
/// </summary>
public class MoveWithGyro : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Debug.Log ("Gyro from: " + gameObject.name);
	}
	
	// Update is called once per frame
	void Update () {
		// Accelerometer x is about -1..1 per g, so tilting the device yaws the object by roughly
		// ±45 degrees.
		transform.localEulerAngles = new Vector3 (0f, Input.acceleration.x * 45, 0f);
	}
}
