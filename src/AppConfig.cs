/*
 * Holds app-wide static settings: server and store URLs, online state and counters, and player
 * settings loaded from PlayerPrefs by InitializePlayerPrefs. It also provides a coroutine that
 * fetches the server time into last_date_from_server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AppConfig
{

    public static string app_name = "Slap My App";
    public static string last_date_from_server;

    public static string url_app = "https://www.studio-site.example";
    /// <summary>
    /// Base URL for the server scripts; TryToCheckReward appends "get_time.php" to it.
    /// </summary>
    public static string url_php = "http://studio-api.example/studio-api.example/smadev/app/";
    public static string url_bio = "http://studio-site.example/bio/";
    public static string url_ranking = "http://studio-site.example/trending/";
    public static string url_share_img = "https://studio-site.example/img/share_img.png";
    public static string url_bundles = "http://www.studio-api.example/studio-api.example/smadev/app/characters2/";
    public static string url_policy = "https://studio-site.example/privacypolicy.html";

    public static string storeUrl_android = "https://play.google.com/store/apps/details?id=ANDROID_PACKAGE_ID";
    public static string storeUrl_ios = "https://itunes.apple.com/us/app/slap-my-app/idIOS_APP_ID?mt=8";
    public static string facebookAppLinkUrl = "https://fb.me/FACEBOOK_APP_LINK_ID";

    public static bool isOnline = false;
    public static int totalUsersNumber = 0;

    public static string threeDaysOffNotificationText = "Hello Stranger! Where have you been? Drop in and say hi... we miss you";

    public static string[] randomPhrases;
    public static int MAX_SLAP_PER_SECOND;
    public static int TotalGlobalHateAndLove;

    /// <summary>
    /// Both settings stay 1 until InitializePlayerPrefs replaces them with the stored values.
    /// </summary>
    public static int SETTING_MUSIC_ON = 1;
    public static int SETTING_EFFECTS_ON = 1;


    public static void InitializePlayerPrefs()
    {
        MAX_SLAP_PER_SECOND = PlayerPrefsManager.TryGetPlayerPrefabInt("MAX_SLAP_PER_SECOND");
        SETTING_MUSIC_ON = PlayerPrefsManager.TryGetPlayerPrefabInt("SETTING_MUSIC_ON");
        SETTING_EFFECTS_ON = PlayerPrefsManager.TryGetPlayerPrefabInt("SETTING_EFFECTS_ON");
    }

    /// <summary>
    /// Coroutine: start it with StartCoroutine and read last_date_from_server after it ends.
    /// Because the field is set to "KO" first, readers see "KO" while the request runs and after
    /// any failure.
    /// </summary>
    public static IEnumerator TryToCheckReward()
    {
        last_date_from_server = "KO";

        WWW www = new WWW(url_php + "get_time.php");
        yield return www;

        // Success needs no error and a body containing "OK"; every "OK" is then removed, so a body
        // "OK12345" leaves "12345".
        if (www.error == null && www.text != null && www.text.Contains("OK"))
        {

            Debug.Log("From get server hour: " + www.text);
            last_date_from_server = www.text.Replace("OK", string.Empty);
        }
        else
        {
            Debug.Log("Cant get hour from server: " + www.url + " // " + www.error);
        }

    }

}
