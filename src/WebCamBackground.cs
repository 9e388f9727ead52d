/*
 * Shows a device camera feed on a plane, which stays hidden until a camera is playing.
 */
using System.Collections;
using UnityEngine;
public class WebCamBackground : MonoBehaviour {

    public WebCamTexture webcamTexture;
    public MeshRenderer plane;
    private bool isFrontCamera;

    void Start () {
        Debug.Log ("BACKGROUND CONTROLLER! >> " + gameObject.name);

        plane.gameObject.SetActive (false);
    }

    public void StartCamera (bool frontCamera) {
        isFrontCamera = frontCamera;
        StopCamera();
        // Started by name so that StopCamera can cancel it with StopCoroutine by the same name.
        StartCoroutine ("PlayCam");
    }

    IEnumerator PlayCam () {
        yield return null;
        yield return new WaitForEndOfFrame ();

        // With no device the coroutine ends and the plane stays hidden. A front camera uses index
        // 1 only when a second device exists, otherwise index 0, requested at screen size and 30
        // fps.
        if (WebCamTexture.devices.Length == 0)
            yield break;
        if (WebCamTexture.devices.Length > 1 && isFrontCamera == true)
            webcamTexture = new WebCamTexture (WebCamTexture.devices[1].name, Screen.width, Screen.height, 30);
        else
            webcamTexture = new WebCamTexture (WebCamTexture.devices[0].name, Screen.width, Screen.height, 30);

        plane.material.mainTexture = webcamTexture;

        webcamTexture.Play ();

        plane.gameObject.SetActive (true);
    }

    /// <summary>
    /// Safe to call before any camera was started, since the texture is null-checked. A start
    /// still waiting for its frames is stopped too.
    /// </summary>
    public void StopCamera () {
        StopCoroutine ("PlayCam");
        plane.gameObject.SetActive (false);
        if (webcamTexture != null)
        {
            webcamTexture.Stop();
        }
    }
}
