/*
 * Runs a timed screen capture. StartSnapshotCountDown puts the UI into capture mode and starts
 * CountDown, which calls itself once a second through Invoke. When the count is used up,
 * TakeScreenshot starts a coroutine that reads the rendered frame into a texture and writes it to
 * a PNG. With its flag set, the coroutine then calls LoadPreview, which turns the PNG into the
 * preview sprite and restores the normal UI. SharePicture and SavePicture use the path and texture
 * left by the last finished capture.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

public class ScreenShootController : MonoBehaviour {

    public Image imageScreenshot;
    public GameObject panel_Preview;
    public GameObject[] elementsToHide;
    public GameObject[] elementsToShow;
    public GameObject buttonCameraSwitchFrontBack;
    public NativeShare sharer;
    public Text textSeconds;
    private Texture2D screenshotTexture;
    private string savedImagePath;
    /// <summary>
    /// Reset to 3 by each StartSnapshotCountDown, then lowered by one on each CountDown tick.
    /// </summary>
    private int secondsToShot = 3;

    void Start(){
    }

    /// <summary>
    /// Null array entries are skipped, so an unset slot in the Inspector causes no error.
    /// </summary>
    public void HideOrShowElements(GameObject[] elements, bool isActive)
    {
        foreach (GameObject g in elements)
        {
            if (g != null)
                g.SetActive(isActive);
        }
    }

    public void StartSnapshotCountDown(){

        UI_Manager._main.OpenScreenShotShare();
        panel_Preview.SetActive(false);

        HideOrShowElements(elementsToHide, false);
        HideOrShowElements(elementsToShow, true);
        buttonCameraSwitchFrontBack.SetActive(false);
        secondsToShot = 3;
        CountDown();
    }

    /// <summary>
    /// Starting at 3, the text shows 3, 2 and 1 one second apart, and the fourth call, three
    /// seconds after the first, finds 0 and takes the shot.
    /// </summary>
    private void CountDown(){
        if (secondsToShot <= 0){
            AudioManager.PlaySound("photo");
            TakeScreenshot();
        }
        else{
            textSeconds.text = secondsToShot.ToString();
            textSeconds.gameObject.SetActive(true);
            --secondsToShot;
            AudioManager.PlaySound("timer");
            // The method is scheduled by its name, so renaming CountDown breaks both this call and
            // the CancelInvoke in CancelAllScreenshots.
            Invoke("CountDown", 1f);

        }
    }

    public void CancelAllScreenshots()
    {
        CancelInvoke("CountDown");
        RefreshUINormalView();
    }

    public void TakeScreenshot(){
        
        // Hiding the digit here keeps it out of the capture, because the pixels are read later in
        // the frame.
        textSeconds.gameObject.SetActive(false);
        StopCoroutine(TakeScreenShotUnity());
        StartCoroutine(TakeScreenShotUnity(true));
    }

    public IEnumerator TakeScreenShotUnity(bool openPanelOnFinish=false)
    {
        Debug.Log("Taking screenshot...");
        // ReadPixels reads the screen, so it must wait until rendering of the frame has finished.
        yield return new WaitForEndOfFrame();
        // Each capture replaces the last one's texture, which is destroyed first.
        Destroy(screenshotTexture);
        screenshotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshotTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshotTexture.Apply();
        
        yield return screenshotTexture != null;
        // The file name is fixed, so each capture overwrites the previous PNG.
        savedImagePath = Path.Combine(LocalStorage.GetLocalPath(),  "screen.png");
        File.WriteAllBytes (savedImagePath, screenshotTexture.EncodeToPNG());

        //if open panel flag is true, start sharing
        if (openPanelOnFinish)
        {
            UI_Manager._main.OpenScreenShotShare();
            LoadPreview();
        }

    }

    public void LoadPreview(){
        // savedImagePath is set only by a capture, so this needs a capture to have written its
        // file first.
        var bytes = File.ReadAllBytes(savedImagePath);
        if (bytes.Length > 0)
        {
            
            // LoadImage replaces these dimensions with the PNG's own size. The capture's texture
            // is no longer needed once its PNG is written.
            Destroy(screenshotTexture);
            screenshotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32,false);
            screenshotTexture.filterMode = FilterMode.Trilinear;
            screenshotTexture.LoadImage(bytes);
            if(screenshotTexture!=null){
                // The pivot is the bottom centre, and one texture pixel is one world unit.
                Sprite newSprite = Sprite.Create(screenshotTexture, new Rect(0, 0, screenshotTexture.width,screenshotTexture.height), new Vector2(0.5f, 0), 1);
                imageScreenshot.sprite = newSprite;
            }

            
        }     
        // The panel is shown even when the file was empty and no new sprite was set.
        panel_Preview.SetActive(true);
        RefreshUINormalView();
    }

    private void RefreshUINormalView()
    {
        HideOrShowElements(elementsToHide, true);
        HideOrShowElements(elementsToShow, false);
        // The front/back switch comes back only while the camera is running.
        if(SlapController._main.isCameraRunning)
            buttonCameraSwitchFrontBack.SetActive(true);
    }

    public void SharePicture(){
        string sharingNote = "Like my snapshot of " + SlapController.characterIn.name + "? Capture your own with snapshot-studio.example";
        AudioManager.PlaySound("Effects/Selection_1");
        // The same key is counted in player preferences and in achievements.
        PlayerPrefsManager.IncrementPlayerPrefsValue("SHARE_SHOT", 1);
        AchievementsManager.IncrementAchievementValue("SHARE_SHOT", 1, false);
        sharer.Share(sharingNote, savedImagePath, string.Empty, "Slap My App", screenshotTexture);
        TORVONO.AnalyticsManager.ReportEvent("Screenshot_Shared");
    }

    public void SavePicture(){
        // The local PNG path is passed to OpenURL.
        Application.OpenURL(savedImagePath);
    }

}
