// Stand-in for the Unity engine's WWW, WWWForm (real HTTP through HttpClient) and JsonUtility
// (public fields through Newtonsoft.Json, engine object fields left out).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        internal static readonly List<Task> pending = new List<Task>();
        readonly Task task;
        string _error;
        byte[] _bytes = new byte[0];

        public string url { get; private set; }
        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Fetch(form);
            pending.Add(task);
        }

        async Task Fetch(WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                _bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { _error = e.InnerException?.Message ?? e.Message; }
        }

        /// <summary>Lets in-flight requests finish before coroutines resume, so runs repeat exactly.</summary>
        internal static void WaitPending()
        {
            Task[] tasks = pending.ToArray();
            pending.Clear();
            try { Task.WaitAll(tasks, TimeSpan.FromSeconds(15)); } catch (AggregateException) { }
        }

        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>
        /// Reading error or bytes blocks until the request ends, where Unity's WWW never waits,
        /// which is why scripts there yield until isDone first.
        /// </summary>
        public string error { get { task.Wait(); return _error; } }
        public byte[] bytes { get { task.Wait(); return _bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.Decode(bytes); } }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public static class JsonUtility
    {
        class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Engine.Fields(objectType).Where(f => Engine.Serialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)
                    && !typeof(Object).IsAssignableFrom(f.FieldType.GetElementType() ?? typeof(int)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    .Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        /// <summary>
        /// Every deserialisation error is marked handled, so invalid JSON is skipped without an
        /// error; Unity's JsonUtility throws an ArgumentException instead.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Error = (sender, args) => args.ErrorContext.Handled = true,
        };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }
}
