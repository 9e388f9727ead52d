/*
 * Shows rewarded videos and interstitials from Unity Ads and Chartboost and routes a watched video
 * to the reward it was requested for. ShowRewardedVideoAd stores the reward in the static
 * videoRewardType, tries the provider named by lastVideoProvider and falls back to the other when
 * the first has nothing ready. A finished Unity Ads video reports through UnityAdCallbackhandler.
 * A Chartboost video sets chartboostVideoSucceded on its complete event and pays on its finish
 * event, and both paths call ProccessRewardFromVideo, which dispatches on the stored type and
 * resets it. InitializeAds must run first: it starts both SDKs, pre-caches Chartboost content and
 * creates the persistent instance whose OnEnable subscribes to the Chartboost events.
 */
using UnityEngine;
using Prime31;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{

    /// <summary>
    /// DAILY_REWARD and NONE have no branch in ProccessRewardFromVideo, so for them only the ad
    /// counter is incremented.
    /// </summary>
    public enum VIDEO_REWARDS
    {
        NONE,
        HOURS_REWARD,
        FREE_REWARD,
        FREE_GEMS,
        DAILY_REWARD,
        KNOCKOUT_DOUBLE
    }

    public static bool can_show_ads_on_first_launch = true;
    public static int firstLaunchAdsFrecuencyTarget = 10;

    public static int firstLaunchAdsFrecuency;
    /// <summary>
    /// Counts calls to CheckAdsOnKeepPlaying: calls 1 and 2 do nothing, call 3 requests an
    /// interstitial and resets the count to 0.
    /// </summary>
    public static int keepPlayingCounter;

    /// <summary>
    /// Compared by ordinal with lastVideoProvider (Chartboost 0, UnityAds 1);
    /// ToogleVideoRewardProvider wraps at 2 to match the two members.
    /// </summary>
    public enum VideoProviders
    {
        Chartboost,
        UnityAds
    }

    public static VIDEO_REWARDS videoRewardType = VIDEO_REWARDS.NONE;

    public static AdsManager Instance;

    /// <summary>
    /// The provider ShowRewardedVideoAd tries first; it flips after every request, whichever
    /// provider actually showed.
    /// </summary>
    public static int lastVideoProvider = 0;
    /// <summary>
    /// Set by the complete event and read by the finish event, so only a video watched to the end
    /// pays; it is cleared before each Chartboost show and after each finish.
    /// </summary>
    public static bool chartboostVideoSucceded = false;

    public static void InitializeAds()
    {
        firstLaunchAdsFrecuency = PlayerPrefs.GetInt("firstLaunchAdsFrecuency", 0);

        Debug.Log("Ads initialized...");

        // The second argument turns Unity Ads test mode off.
        Advertisement.Initialize("UNITY_ADS_GAME_ID", false);

        Chartboost.init("CHARTBOOST_ANDROID_APP_ID", "CHARTBOOST_ANDROID_APP_SIGNATURE", "CHARTBOOST_IOS_APP_ID", "CHARTBOOST_IOS_APP_SIGNATURE", true);
        // Caching is requested up front so content is more likely ready when first needed.
        ChartboostCacheInterstitial();
        ChartboostCacheVideo();

        // Created once and kept across scene loads, which keeps the Chartboost handlers
        // subscribed.
        if (Instance == null)
        {
            GameObject _go = new GameObject();
            _go.name = "AdsManager";
            _go.AddComponent<AdsManager>();
            Instance = _go.GetComponent<AdsManager>();

            DontDestroyOnLoad(Instance);
        }

    }

    void OnEnable()
    {
        // These handlers are instance methods, so Chartboost rewards are processed only while this
        // object is enabled.
        ChartboostAndroidManager.didFinishRewardedVideoEvent += didFinishRewardedVideoEvent;
        ChartboostAndroidManager.didCompleteRewardedVideoEvent += didCompleteRewardedVideoEvent;
    }

    // This function is called when the behaviour becomes disabled or inactive.
    void OnDisable()
    {
        ChartboostAndroidManager.didFinishRewardedVideoEvent -= didFinishRewardedVideoEvent;
        ChartboostAndroidManager.didCompleteRewardedVideoEvent -= didCompleteRewardedVideoEvent;
    }

    public static void CheckAdsOnKeepPlaying()
    {
        keepPlayingCounter += 1;
        if (keepPlayingCounter >= 3)
        {
            RequestChartboostBanner();
            keepPlayingCounter = 0;
        }
    }

    /// <summary>
    /// Without an initialized SDK this only initializes and shows nothing. It tries Unity Ads
    /// first, then Chartboost's "None" location, and leaves videoRewardType unchanged.
    /// </summary>
    public static void TryToShowVideo()
    {
        if (!Advertisement.isInitialized)
        {
            InitializeAds();
            return;
        }

        if (Advertisement.IsReady())
        {
            Advertisement.Show();
            return;
        }

        if (Chartboost.hasCachedRewardedVideo("None"))
        {
            Chartboost.showRewardedVideo("None");
            return;
        }
    }

    /// <summary>
    /// True if either provider has something ready; Unity Ads counts only once it is initialized.
    /// </summary>
    public static bool CanShowRewardedVideo()
    {
        bool canShow = false;

        if (Advertisement.isInitialized && Advertisement.IsReady())
        {
            canShow = true;
        }

        if (Chartboost.hasCachedRewardedVideo("VideoSpot"))
        {
            canShow = true;
        }

        return canShow;
    }

    public static void ToogleVideoRewardProvider()
    {
        lastVideoProvider += 1;
        if (lastVideoProvider >= 2)
        {
            lastVideoProvider = 0;
        }
    }

    /// <summary>
    /// Checks the same two providers through the "VideoSpot" location and the "rewardedVideo"
    /// placement, with no initialization check.
    /// </summary>
    public static bool CheckVideoAvailability()
    {
        if (Chartboost.hasCachedRewardedVideo("VideoSpot") || Advertisement.IsReady("rewardedVideo"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Example: with lastVideoProvider 0 and no cached Chartboost video, Unity Ads is shown and
    /// Chartboost caching is requested; the value then becomes 1, so the next call tries Unity Ads
    /// first.
    /// </summary>
    public static void ShowRewardedVideoAd(VIDEO_REWARDS rewardType = VIDEO_REWARDS.NONE)
    {
        videoRewardType = rewardType;

        if (lastVideoProvider == (int)VideoProviders.Chartboost)
        {
            if (Chartboost.hasCachedRewardedVideo("VideoSpot"))
            {
                ShowRewardedVideoWithProvider(VideoProviders.Chartboost);
            }
            else
            {
                Debug.Log("chartboost video not cached...");
                ShowRewardedVideoWithProvider(VideoProviders.UnityAds);
                ChartboostCacheVideo();
            }
        }
        else if (lastVideoProvider == (int)VideoProviders.UnityAds)
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                ShowRewardedVideoWithProvider(VideoProviders.UnityAds);
            }
            else
            {
                ShowRewardedVideoWithProvider(VideoProviders.Chartboost);
                Debug.Log("UnityAds video not loaded yet");
            }
        }

        ToogleVideoRewardProvider();
    }

    public static void ShowRewardedVideoWithProvider(VideoProviders videoProvider)
    {
        Debug.Log("showing " + videoProvider.ToString() + " video...");

        if (videoProvider == VideoProviders.Chartboost)
        {
            chartboostVideoSucceded = false;
            Chartboost.showRewardedVideo("VideoSpot");
        }
        else if (videoProvider == VideoProviders.UnityAds)
        {
            // The running camera, if any, is stopped before the Unity Ads video plays.
            if (SlapController._main != null && SlapController._main.isCameraRunning)
            {
                SlapController._main.StopCamera();
            }

            ShowOptions options = new ShowOptions();
            options.resultCallback = UnityAdCallbackhandler;
            Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// Caching is requested only when nothing is cached, and it completes later, so the has-cached
    /// check can stay false for a while afterwards.
    /// </summary>
    public static void ChartboostCacheInterstitial()
    {
        if (!Chartboost.hasCachedInterstitial("Startup"))
        {
            Debug.Log("Caching chartboost interstitial...");
            Chartboost.cacheInterstitial("Startup");
            return;
        }
        else
        {
            Debug.Log("Chartboost interstitial already cached...");
        }
    }

    public static void ChartboostCacheVideo()
    {
        if (!Chartboost.hasCachedRewardedVideo("VideoSpot"))
        {
            Debug.Log("Caching chartboost video...");
            Chartboost.cacheRewardedVideo("VideoSpot");
            return;
        }
        else
        {
            Debug.Log("Chartboost video already cached...");
        }
    }

    /// <summary>
    /// Shows the cached "Startup" interstitial and immediately requests the next one; when none is
    /// cached, it only requests caching and shows nothing this time.
    /// </summary>
    public static void RequestChartboostBanner()
    {
        Debug.Log("Showing Chartboost interstitial...");

        if (!Chartboost.hasCachedInterstitial("Startup"))
        {
            ChartboostCacheInterstitial();
            return;
        }

        Chartboost.showInterstitial("Startup");
        ChartboostCacheInterstitial();
    }

    /// <summary>
    /// The flag is cleared on every finish, so one completion pays only once.
    /// </summary>
    void didFinishRewardedVideoEvent(string location, string reason)
    {
        Debug.Log(string.Format("didFinishRewardedVideoEvent. Location: {0}, reason: {1}", location, reason));

        if (AdsManager.chartboostVideoSucceded)
        {
            ProccessRewardFromVideo();
        }

        chartboostVideoSucceded = false;
    }

    void didCompleteRewardedVideoEvent(int reward)
    {
        chartboostVideoSucceded = true;
        Debug.Log(string.Format("didCompleteRewardedVideoEvent. Reward: {0}", reward));
    }

    /// <summary>
    /// Only Finished pays; Skipped and Failed leave videoRewardType unchanged until the next
    /// request overwrites it.
    /// </summary>
    public static void UnityAdCallbackhandler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                ProccessRewardFromVideo();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Each branch pays only when its controller's _main exists; either way the ad counter is
    /// incremented and the type is reset to NONE, so a reward is never paid twice.
    /// </summary>
    public static void ProccessRewardFromVideo()
    {
        if (videoRewardType == VIDEO_REWARDS.FREE_REWARD)
        {
            if (UI_Manager._main != null)
            {
                UI_Manager._main.panelBackMenu.GenerateRandomRewardCollect();

                // Reads the rewards the previous line generated into the static
                // PanelBackMenu.rewards, so these two calls must stay in this order.
                UI_Manager._main.panel_RewardResult.PrompRewardResult(PanelBackMenu.rewards, false);
            }
        }
        else if (videoRewardType == VIDEO_REWARDS.KNOCKOUT_DOUBLE)
        {
            if (KnockOutSafeController._main != null)
            {
                KnockOutSafeController._main.CallbackFromDoubleVideoFinished();
            }
        }
        else if (videoRewardType == VIDEO_REWARDS.FREE_GEMS)
        {
            if (AdsVideoFreeReward._main != null)
            {
                AdsVideoFreeReward._main.CollectReward();
            }
        }
        else if (videoRewardType == VIDEO_REWARDS.HOURS_REWARD)
        {
            if (MenuUIController._main != null)
            {
                RewardSafeController.rewardType = AdsManager.VIDEO_REWARDS.HOURS_REWARD;
                RewardSafeController.isGoldSafe = false;
                MenuUIController._main.OpenRewardSafeController();
            }
        }

        PlayerPrefsManager.IncrementPlayerPrefsValue("TOTAL_ADS_DISPLAYED", 1);

        videoRewardType = VIDEO_REWARDS.NONE;
    }
}
