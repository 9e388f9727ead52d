// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): ready once initialized with a network; showing a
// video plays it to its end on the next frame and reports ShowResult.Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static void Initialize(string gameId, bool testMode) { isInitialized = Application.internetReachability != NetworkReachability.NotReachable; }
        public static void Reset() { isInitialized = false; }
        public static bool IsReady() { return isInitialized; }
        public static bool IsReady(string placementId) { return isInitialized; }
        public static void Show() { Show(null, null); }
        public static void Show(string placementId, ShowOptions options)
        {
            if (!isInitialized) return;
            Debug.Log("Unity Ads video playing: " + placementId);
            Engine.RunNextFrame(() => options?.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}
