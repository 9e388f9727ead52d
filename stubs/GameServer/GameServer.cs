// Stand-in for the game's web server (the PHP scripts under AppConfig.url_php and the character
// bundles under AppConfig.url_bundles): HTTP on 127.0.0.1, state in memory, characters, phrases and
// news from the data files beside it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StbImageWriteSharp;

namespace GameServer
{
    public class GameServer : IDisposable
    {
        public static readonly string[] Boards = { "TOTAL_COINS", "TOTAL_LOVE", "TOTAL_HATE", "TOTAL_GEMS", "TOTAL_KNOCKOUTS", "MP_TROPHIES" };

        public class Score { public string name; public int[] scores = new int[6]; public int os; }

        readonly HttpListener listener = new HttpListener();
        readonly object sync = new object();
        readonly JArray characters;
        readonly string phrases;
        public readonly Dictionary<string, string> devices = new Dictionary<string, string>();
        public readonly Dictionary<string, Score> scores = new Dictionary<string, Score>();
        public readonly List<NameValueCollection> emails = new List<NameValueCollection>();
        TimeSpan clockOffset;

        public string Url { get; private set; }
        public string BundlesUrl { get { return Url + "characters/"; } }
        /// <summary>The news the server announces (get_last_new), read at each request, so a newer one can be posted.</summary>
        public string newsFile;
        /// <summary>While set, every request fails with 503, as a server that is down.</summary>
        public bool down;

        public GameServer()
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "GameServer");
            characters = JArray.Parse(File.ReadAllText(Path.Combine(dir, "characters.json")));
            foreach (JObject c in characters) { c["hate"] = 0; c["love"] = 0; }
            phrases = File.ReadAllText(Path.Combine(dir, "phrases.json")).Trim();
            newsFile = Path.Combine(dir, "news.json");

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public DateTime Now { get { return DateTime.Now + clockOffset; } }
        public void Advance(TimeSpan span) { clockOffset += span; }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception e) { try { Reply(ctx, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain"); } catch (Exception) { } }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
            NameValueCollection q = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
            if (ctx.Request.HttpMethod == "POST")
                using (StreamReader r = new StreamReader(ctx.Request.InputStream)) q.Add(HttpUtility.ParseQueryString(r.ReadToEnd()));
            if (down) { Reply(ctx, 503, new byte[0], "text/plain"); return; }

            if (path.StartsWith("characters/"))
            {
                string file = path.Substring("characters/".Length);
                string tag = file.EndsWith(".png") ? file.Substring(0, file.Length - 4) : file;
                if (!characters.Any(c => (string)c["tag"] == tag)) { Reply(ctx, 404, new byte[0], "text/plain"); return; }
                if (file.EndsWith(".png")) Reply(ctx, 200, Png(64, 96, tag.Aggregate(17, (hash, c) => hash * 31 + c)), "image/png");
                else Reply(ctx, 200, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
                {
                    name = "Character",
                    components = new object[] { new { type = "SkeletonAnimation" }, new { type = "MeshRenderer" } },
                })), "application/octet-stream");
                return;
            }
            if (path.StartsWith("news_images/")) { Reply(ctx, 200, Png(512, 768, int.Parse(Path.GetFileNameWithoutExtension(path))), "image/png"); return; }

            string reply;
            lock (sync) reply = Answer(path, q);
            if (reply == null) Reply(ctx, 404, new byte[0], "text/plain");
            else Reply(ctx, 200, Encoding.UTF8.GetBytes(reply), "text/plain");
        }

        string Answer(string path, NameValueCollection q)
        {
            switch (path)
            {
                case "check_internet.php": return "OK";
                case "get_time.php": return "OK" + Now.ToString("yyyy-MM-dd HH:mm:ss");
                case "login.php":
                    string device = q["deviceId"] ?? "";
                    if (!devices.TryGetValue(device, out string id)) devices[device] = id = (devices.Count + 1).ToString();
                    return "OK" + JsonConvert.SerializeObject(new { id, guest_name = "Guest" + id }) + (string.IsNullOrEmpty(q["facebookId"]) ? "" : "FB_LINK");
                case "query.php": return Query(q);
                case "leadboard.php": return Leaderboard(q);
                case "leadboardTest.php": return q["query"] == "GET_RANKING" ? Ranking(q) : null;
                case "send_email.php": emails.Add(q); return "OK";
            }
            return null;
        }

        string Query(NameValueCollection q)
        {
            switch (q["query"])
            {
                case "get_characters": return "OK" + characters.ToString(Formatting.None);
                case "get_random_phrases": return "OK" + phrases;
                case "get_total_number_users": return "OK" + devices.Count;
                case "get_last_new":
                    JObject news = JObject.Parse(File.ReadAllText(newsFile));
                    news["image_url"] = Url + "news_images/" + (int)news["id"] + ".png";
                    return "OK" + news.ToString(Formatting.None);
                case "add_slaps":
                    JObject ch = Character(q["character_id"]);
                    if (ch == null) return "KO";
                    foreach (string side in new[] { "hate", "love" })
                    {
                        int slaps = int.Parse(q[side] ?? "0");
                        ch[side] = (int)ch[side] + slaps;
                        ch["trending_" + side] = (int)ch["trending_" + side] + slaps;
                    }
                    return "OK";
                case "get_slaps":
                    JObject c = Character(q["character_id"]);
                    return c == null ? "KO" : "OK" + JsonConvert.SerializeObject(new { hate = (int)c["hate"], love = (int)c["love"] });
                case "save_user_currencies": return "OK";
            }
            return null;
        }

        JObject Character(string id) { return characters.Cast<JObject>().FirstOrDefault(c => (string)c["id"] == id); }

        string Leaderboard(NameValueCollection q)
        {
            string fbId = q["facebookId"] ?? "";
            switch (q["query"])
            {
                case "SUBMIT":
                    scores[fbId] = new Score
                    {
                        // The game escapes the name before posting it.
                        name = HttpUtility.UrlDecode(q["facebookName"]),
                        scores = Boards.Select(b => int.TryParse(q[b], out int v) ? v : 0).ToArray(),
                        os = int.TryParse(q["OS"], out int os) ? os : 0,
                    };
                    return "OK";
                case "GET_MY_RANKING":
                    int board = Array.IndexOf(Boards, q["LEADBOARD_KEY"]);
                    List<string> order = scores.OrderByDescending(s => s.Value.scores[board]).Select(s => s.Key).ToList();
                    return "OK" + (order.IndexOf(fbId) + 1);
                case "REMOVE_GUEST_RECORDS": scores.Remove(fbId); return "OK";
            }
            return null;
        }

        string Ranking(NameValueCollection q)
        {
            int board = Array.IndexOf(Boards, q["LEADBOARD_KEY"]);
            if (board < 0) return "[]";
            IEnumerable<KeyValuePair<string, Score>> list = scores;
            if (q["searchType"] == "Friends")
            {
                HashSet<string> ids = new HashSet<string>((q["facebookFriends"] ?? "").Split(','));
                list = list.Where(s => ids.Contains(s.Key));
            }
            return JsonConvert.SerializeObject(list.OrderByDescending(s => s.Value.scores[board]).Take(50).Select(s => new
            {
                leadboard_key = Boards[board], facebook_id = s.Key, facebook_name = s.Value.name, score = s.Value.scores[board].ToString(), OS = s.Value.os,
            }));
        }

        static byte[] Png(int w, int h, int seed)
        {
            byte[] px = new byte[w * h * 4];
            for (int i = 0; i < px.Length; i += 4) { px[i] = (byte)seed; px[i + 1] = (byte)(seed >> 8); px[i + 2] = (byte)(seed >> 16); px[i + 3] = 255; }
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WritePng(px, w, h, ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        static void Reply(HttpListenerContext ctx, int status, byte[] body, string type)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        public void Dispose() { try { listener.Stop(); listener.Close(); } catch (Exception) { } }
    }
}
