// Stand-in for Prime31's plugin bases (MonoBehaviourGUI, AbstractManager), its toJson() extension
// and its Chartboost plugin: a location is ready once cached (nothing caches without a network); showing a cached rewarded video plays
// it to its end on the next frame and raises the completion events; an uncached location shows nothing.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
    public class MonoBehaviourGUI : MonoBehaviour { }
    public class AbstractManager : MonoBehaviour { }

    public static class JsonExtensions
    {
        public static string toJson(this object obj) { return JsonConvert.SerializeObject(obj); }
    }

    public static class Chartboost
    {
        static readonly HashSet<string> interstitials = new HashSet<string>(), videos = new HashSet<string>();
        static bool initialized;

        public static void init(string androidAppId, string androidAppSignature, string iosAppId, string iosAppSignature, bool shouldRequestInterstitialsInFirstSession)
        {
            initialized = Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static void Reset() { initialized = false; interstitials.Clear(); videos.Clear(); }

        public static bool hasCachedInterstitial(string location) { return interstitials.Contains(location); }
        public static void cacheInterstitial(string location) { if (initialized) interstitials.Add(location); }
        public static void showInterstitial(string location)
        {
            if (interstitials.Remove(location)) Debug.Log("Chartboost interstitial shown: " + location);
        }

        public static bool hasCachedRewardedVideo(string location) { return videos.Contains(location); }
        public static void cacheRewardedVideo(string location) { if (initialized) videos.Add(location); }
        public static void showRewardedVideo(string location)
        {
            if (!videos.Remove(location)) return;
            Debug.Log("Chartboost rewarded video playing: " + location);
            Engine.RunNextFrame(() =>
            {
                ChartboostAndroidManager.didCompleteRewardedVideoEvent?.Invoke(1);
                ChartboostAndroidManager.didFinishRewardedVideoEvent?.Invoke(location, "closed");
            });
        }
    }

    public static class ChartboostAndroidManager
    {
        public static Action<string, string> didFinishRewardedVideoEvent;
        public static Action<int> didCompleteRewardedVideoEvent;
    }
}
