// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service that can't run here. It signs in
// only the test profile the host names (--facebook NAME, with three friends); otherwise a login is
// cancelled. Answers arrive on the next frame.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET }

    public interface IResult { string Error { get; } bool Cancelled { get; } string RawResult { get; } }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IAppRequestResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        /// <summary>The profile the host names; null means nobody can sign in.</summary>
        public static string testProfileName;
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        static string Id(string name) { return "fb_" + name.ToLowerInvariant().Replace(" ", "_"); }
        public static string[] FriendNames { get { return testProfileName == null ? new string[0] : new[] { "Ana", "Ben", "Carla" }.Select(n => n + " " + testProfileName).ToArray(); } }

        public static void Reset() { testProfileName = null; IsInitialized = IsLoggedIn = false; }

        /// <summary>
        /// IsInitialized turns true at once here, whereas the Facebook SDK sets it only when its
        /// initialization completes.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) Engine.RunNextFrame(() => onInitComplete());
        }

        /// <summary>
        /// The permissions are ignored here, unlike the Facebook SDK, which asks the user to grant
        /// them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = IsInitialized && testProfileName != null;
            Result r = IsLoggedIn ? new Result { RawResult = "{\"access_token\":\"test\"}" } : new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" };
            Engine.RunNextFrame(() => callback?.Invoke(r));
        }

        public static void LogOut() { IsLoggedIn = false; }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result r = new Result();
            string path = query.Split('?')[0].Trim('/');
            if (!IsLoggedIn) r.Error = "Not logged in";
            else if (path == "me") r.RawResult = JsonConvert.SerializeObject(new { id = Id(testProfileName), first_name = testProfileName });
            else if (path == "me/friends") r.RawResult = JsonConvert.SerializeObject(new { data = FriendNames.Select(n => new { id = Id(n), name = n }) });
            else if (path.EndsWith("/picture") && FriendNames.Append(testProfileName).Select(Id).Contains(path.Split('/')[0])) { r.Texture = new Texture2D(256, 256); r.RawResult = ""; }
            else r.Error = "Unknown path " + path;
            Engine.RunNextFrame(() => callback?.Invoke(r));
        }

        /// <summary>
        /// No dialog appears and the recipients, filters and title are ignored here, while the
        /// Facebook SDK shows a request dialog for picking friends.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Result r = IsLoggedIn ? new Result { RawResult = "{\"request\":\"1\"}" } : new Result { Cancelled = true };
            Debug.Log("Facebook app request: " + message);
            Engine.RunNextFrame(() => callback?.Invoke(r));
        }
    }
}
