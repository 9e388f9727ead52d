using UnityEngine;

public class AutoRotate : MonoBehaviour
{

    public Vector3 speed;
    // Update is called once per frame
    void Update()
    {
        // Speed is in degrees per second, because it is scaled by the frame time.
        transform.Rotate(speed * Time.deltaTime);
    }

}
