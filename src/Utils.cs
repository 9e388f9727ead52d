/*
 * Static helpers for a Unity app that work on the scene hierarchy, textures, screen rotation,
 * number display and the Android activity. Apart from the connectivity coroutine, which writes
 * AppConfig.isOnline once its request finishes, the methods keep no shared state.
 * CountNumberIncreaseValue moves only one step per call, so a caller counting toward a target must
 * feed each result back in as the next start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Utils
{
    public static void ShowURL(string url)
    {
        Application.OpenURL(url);
    }

    public static void RemoveAllChilds(Transform parent)
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during the
        // loop and every index stays valid.
        for (int n = 0; n <= (parent.childCount-1); n++)
        {
            UnityEngine.Object.Destroy(parent.GetChild(n).gameObject);
        }
    }

    public static Sprite ConvertBytesIntoSprite(byte[] bytes, int imgWidth, int imgHeight)
    {
        Sprite theSprite = null;
        // An empty array returns null without creating a texture.
        if (bytes.Length > 0)
        {
            // LoadImage resizes the texture to the decoded image, so the given width and height
            // are replaced, and the sprite rect reads the texture's own size; the pivot is centred
            // at one pixel per unit.
            Texture2D tmpImgTexture = new Texture2D(imgWidth, imgHeight, TextureFormat.ARGB32, false);
            tmpImgTexture.filterMode = FilterMode.Trilinear;
            tmpImgTexture.LoadImage(bytes);
            if (tmpImgTexture != null)
            {
                theSprite = Sprite.Create(tmpImgTexture, new Rect(0, 0, tmpImgTexture.width, tmpImgTexture.height), new Vector2(0.5f, 0.5f), 1);
            }
        }
        return theSprite;
    }

    public static void RestartFreeOrientation()
    {
        //Setup for finger orientation without restriction
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    public static void BlockCurrentScreenOrientation()
    {
        // FaceUp, FaceDown and Unknown match no branch and leave the current orientation
        // unchanged.
        if (Input.deviceOrientation == DeviceOrientation.Portrait)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
        else if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
        {
            Screen.orientation = ScreenOrientation.PortraitUpsideDown;
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
    }

    public static bool isTablet()
    {
        // Pixels divided by dpi give inches: for example 1080x1920 at 440 dpi gives about 2.45 by
        // 4.36 inches, a 5.0 inch diagonal, so the result is false; a dpi of 0 makes the division
        // infinite and returns true.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        if (diagonalInches > 6)
        {
            return true; // Device is a tablet
        }
        return false;
    }

    public static string GetIntFormated(int num)
    {
        // The "#,#" format turns 0 into an empty string, which is why zero keeps the preset "0";
        // 1234567 becomes "1,234,567" with the culture's group separator.
        string formatedString = "0";
        if (num != 0)
        {
            formatedString = num.ToString("#,#");
        }
        return formatedString;
    }

    public static string GetIntFormated(float num)
    {
        string formatedString = "0";
        if (num != 0)
        {
            // "#,0" drops the fraction with rounding, so 1234.6 becomes "1,235".
            formatedString = num.ToString("#,0");
        }
        return formatedString;
    }

    public static int CountNumberIncreaseValue(int end, int start = 0)
    {
        //Generate a temp difference number
        int tempNumber = end - start;
        // Each step is smaller than the gap that selects it, so a step never passes end; for
        // example end 30000 from 0 returns 5000, and the next call, with a gap of 25000, adds 250.
        if (start < end)
        {
            //Do something with the difference value
            if (tempNumber > 1000000)
            {
                start += 25000;
            }
            else if (tempNumber > 100000)
            {
                start += 25000;
            }
            else if (tempNumber > 25000)
            {
                start += 5000;
            }
            else if (tempNumber > 1000)
            {
                start += 250;
            }
            else if (tempNumber > 100)
            {
                start += 25;
            }
            else if (tempNumber > 25)
            {
                start += 25;
            }
            else
            {
                start++;
            }
        }
        else if (start > end)
        {
            //Do something with the difference value
            if (tempNumber < -1000000)
            {
                start -= 25000;
            }
            else if (tempNumber < -100000)
            {
                start -= 25000;
            }
            else if (tempNumber < -25000)
            {
                start -= 5000;
            }
            else if (tempNumber < -1000)
            {
                start -= 250;
            }
            else if (tempNumber < -100)
            {
                start -= 25;
            }
            else if (tempNumber < -25)
            {
                start -= 25;
            }
            else
            {
                start--;
            }
        }
        //Set min value
        if (start < 0)
        {
            start = 0;
        }
        return start;
    }

    public static IEnumerator CheckInternetConnection()
    {
        Debug.Log("Loading... checking for internet...");
        // Must run through StartCoroutine; any error string on the response marks the app offline.
        WWW www = new WWW(AppConfig.url_php + "check_internet.php");
        yield return www;
        if (www.error != null)
        {
            Debug.Log("No internet..." + www.error);
            AppConfig.isOnline = false;
        }
        else
        {
            Debug.Log("We got Internet..." + www.text);
            AppConfig.isOnline = true;
        }
    }

    public static void MinimizeApp()
    {
        // Works only on Android, calling the current activity's moveTaskToBack(true) through JNI.
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");     
        currentActivity.Call<bool>("moveTaskToBack", true);
    }

    public static void SetAlphaToUIGameObject(GameObject go, float value, bool alsoChildrens = false)
    {
        if (go != null)
        {
            Image tmpImg = go.GetComponent<Image>();
            if (tmpImg != null)
            {
                // Setting the colour to white with the new alpha also removes any tint.
                tmpImg.color = new Color(1f,1f,1f,value);
            }
            if (alsoChildrens)
            {
                // Only direct children are changed, not deeper descendants.
                for (int y = 0; y <= (go.transform.childCount-1); y++)
                {
                    tmpImg = go.transform.GetChild(y).gameObject.GetComponent<Image>();
                    if (tmpImg != null)
                    {
                        tmpImg.color = new Color(1f, 1f, 1f, value);
                    }
                }
            }
        }
    }
}
