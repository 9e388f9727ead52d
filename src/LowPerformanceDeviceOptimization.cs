/*
 * Samples a smoothed frame rate for five seconds and, if it drops to 15 FPS or below, halves the
 * screen resolution once, then destroys its own game object.
 */
using UnityEngine;

public class LowPerformanceDeviceOptimization : MonoBehaviour
{
	/// <summary>
	/// References if Optimization was applied already
	/// </summary>
    public static bool wasOptimized = false;
	private float deltaTime = 0.0f;
	public static float FPS;

    void Start () 
	{   
        this.Invoke("AutoDestroy", 5f);
    }

    public void ResizeResolution()
    {
        if (!wasOptimized)
        {
            Debug.Log("Applying Low Performance device optimization");
            Screen.SetResolution(Screen.width / 2, Screen.height / 2, true);
            // Static, so later instances in the same run skip the resize too.
            wasOptimized = true;
            AutoDestroy();
        }
    }

    void Update()
    {
        // Moves the average a tenth of the way toward each new frame time, so a single slow frame
        // barely changes FPS.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        FPS = 1.0f / deltaTime;

        if (FPS > 1f && FPS <= 15f)
        {
            ResizeResolution();
        }
    }

    void AutoDestroy()
    {
        Destroy(this.gameObject);
    }
}
