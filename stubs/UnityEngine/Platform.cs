// Stand-in for the Unity engine's device side: Input, Screen, Application, SystemInfo, Handheld,
// the Android bridge and PlayerPrefs. The host sets what a device would report.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>The host fills these for each frame: keys pressed, mouse, touches, device pose.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool mouseDown, mouseHeld, mouseUp;
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];
        public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;
        public static Vector3 acceleration;

        public static int touchCount { get { return touches.Length; } }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked in this stub, so any other button always gives false, unlike
        /// Unity, which reports the right and middle buttons as well.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        public static void Clear()
        {
            keysDown.Clear(); mouseDown = mouseHeld = mouseUp = false; touches = new Touch[0];
        }
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static float dpi = 420;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class Application
    {
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform the player is
        /// actually running on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string persistentDataPath = "data";
        /// <summary>Reachable after Engine.Reset; the host sets it not reachable when it runs offline.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only prints the address here, where Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class SystemInfo
    {
        /// <summary>A stable id, kept in the data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }
        public static string operatingSystem { get { return "Android OS 13 / API-33"; } }
        public static string deviceModel { get { return "Host Device"; } }
    }

    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("Vibrate"); }
    }

    public class AndroidJavaObject
    {
        protected readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }
        public T GetStatic<T>(string field) { return (T)Activator.CreateInstance(typeof(T), className + "." + field); }
        /// <summary>
        /// No Java method is called: the call is only printed and the default value of T is
        /// returned, where Unity runs the Java method and returns its result.
        /// </summary>
        public T Call<T>(string method, params object[] args)
        {
            Console.WriteLine("Android: " + className + "." + method + "(" + string.Join(", ", args) + ")");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }

    /// <summary>Keys kept in a file under Application.persistentDataPath, written by Save().</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (KeyValuePair<string, object> p in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                values[p.Key] = p.Value is long l ? (int)l : p.Value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }
}
