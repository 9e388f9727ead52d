/*
 * Each frame, resets this object's world rotation to the inspector-set quaternion.
 */
using UnityEngine;

public class ForceLocalRotation : MonoBehaviour {
	public Quaternion rot;
	void Update () {
		// Sets world rotation, so parent rotation doesn't change the final orientation.
		transform.rotation = rot;
	}
}
