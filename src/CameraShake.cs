/*
 * Jitters the camera around its starting position by a static shake amount that any code can set
 * and that decays every frame.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{

    public static float shakeValue;
    public static Vector3 initialPos;

    void Start()
    {
        initialPos = transform.position;
    }

    public static void AddShakeCamera(float shakeFactor)
    {
        shakeValue = shakeFactor;
    }

    void Update()
    {

        // Loses a deltaTime fraction each frame, about 1.7% at 60 fps.
        shakeValue = Mathf.Lerp(shakeValue, 0f, Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, initialPos + new Vector3(Random.Range(-shakeValue, shakeValue), Random.Range(-shakeValue, shakeValue), 0f), Time.deltaTime);
    }

}
