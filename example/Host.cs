using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Does the engine's part: sets up the device and the server stand-in, loads the first scene, runs
/// frames and delivers taps, keys, clicks and swipes.
/// </summary>
public class Host : IDisposable
{
    public GameServer.GameServer server;
    public bool quit;
    PhotonPlayer remote;

    public Host(params string[] args)
    {
        Dictionary<string, string> options = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i++)
            if (args[i].StartsWith("--")) options[args[i].Substring(2)] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";

        Application.persistentDataPath = Path.GetFullPath(options.GetValueOrDefault("data", "data"));
        Directory.CreateDirectory(Application.persistentDataPath);
        Engine.Reset();
        UnityEngine.Random.InitState(int.Parse(options.GetValueOrDefault("seed", "1")));
        Facebook.Unity.FB.testProfileName = options.GetValueOrDefault("facebook");

        if (options.ContainsKey("offline"))
        {
            // Nothing listens on port 1 here: every request fails at once, as without a network.
            AppConfig.url_php = AppConfig.url_bundles = "http://127.0.0.1:1/";
            Application.internetReachability = NetworkReachability.NotReachable;
        }
        else if (options.ContainsKey("server"))
        {
            AppConfig.url_php = options["server"].TrimEnd('/') + "/";
            AppConfig.url_bundles = AppConfig.url_php + "characters/";
        }
        else
        {
            server = new GameServer.GameServer();
            AppConfig.url_php = server.Url;
            AppConfig.url_bundles = server.BundlesUrl;
        }

        Scenes.Register();
        Engine.LoadScene("Splash");
        Engine.Frame();
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    public void Wait(float seconds) { Frames((int)Math.Round(seconds * 30)); }

    /// <summary>Runs one command line; returns what `screen` prints, else null.</summary>
    public string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return null;
        string arg = words.Length > 1 ? words[1].Trim() : null;
        switch (words[0])
        {
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "tap": Tap(arg); break;
            case "key":
                Input.keysDown.Add(Enum.Parse<KeyCode>(arg));
                Engine.Frame();
                Input.Clear();
                break;
            case "type": Type(arg); break;
            case "player": Player(arg.Split(' ')); break;
            case "click": Click(); break;
            case "swipe": Swipe(arg == "left"); break;
            case "screen":
                string text = Screen();
                Console.Write(text);
                return text;
            case "quit": Quit(); break;
            default: Console.WriteLine("Unknown command: " + line); break;
        }
        return null;
    }

    /// <summary>
    /// Calls a public method on the first active component of a type, as the button wired to it would.
    /// The argument is the method's parameter; for a method without one, it picks the N-th active
    /// component of that type (from 0).
    /// </summary>
    public void Tap(string what)
    {
        string[] parts = what.Split(' ', 2);
        string[] target = parts[0].Split('.');
        Type type = Engine.FindType(target[0]);
        MethodInfo method = type?.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault(m => m.Name == target[1]);
        if (method == null) { Console.WriteLine("No such method: " + parts[0]); return; }
        ParameterInfo[] ps = method.GetParameters();
        string arg = parts.Length > 1 ? parts[1] : null;
        List<Component> found = Active(type);
        int index = ps.Length == 0 && arg != null ? int.Parse(arg) : 0;
        if (found.Count <= index && !method.IsStatic) { Console.WriteLine("No active " + target[0]); Engine.Frame(); return; }
        object[] values = ps.Select((p, i) => arg == null || i > 0 ? p.DefaultValue : Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        Engine.Invoke(method.IsStatic ? null : found[index], method, values);
        Engine.Frame();
    }

    static List<Component> Active(Type type)
    {
        return Engine.Objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent(type))
            .Where(c => c != null && (!(c is Behaviour b) || b.enabled)).ToList();
    }

    /// <summary>Types the text into the active input field of that name.</summary>
    public void Type(string what)
    {
        string[] parts = what.Split(' ', 2);
        UnityEngine.UI.InputField field = Active(typeof(UnityEngine.UI.InputField)).Cast<UnityEngine.UI.InputField>().FirstOrDefault(f => f.name == parts[0]);
        if (field == null) Console.WriteLine("No active input field " + parts[0]);
        else field.text = parts.Length > 1 ? parts[1] : "";
        Engine.Frame();
    }

    /// <summary>
    /// Plays the other player's part through the multiplayer stand-in: it joins the user's room or
    /// opens a room of an arena, sends its state and its finish, leaves, or drops the user's connection.
    /// </summary>
    public void Player(string[] words)
    {
        switch (words[0])
        {
            case "join":
                if (PhotonNetwork.room == null) Console.WriteLine("No room to join");
                else remote = PhotonNetwork.AddRemotePlayer(words[1], Answers(words[1], words[2]));
                break;
            case "room": remote = PhotonNetwork.AddRemoteRoom("SMARoom_Arena" + words[1] + "_" + words[2], words[2], Answers(words[2], words[3])); break;
            case "state": remote.SendRpc("ReceiveEnemyCurrentState", words[1], words[2]); break;
            case "finish": remote.SendRpc("ReceiveEnemyFinished", words[1], words[2]); break;
            case "leave": PhotonNetwork.RemoveRemotePlayer(remote); break;
            case "drop": PhotonNetwork.DropConnection(); break;
        }
        Engine.Frame();
    }

    /// <summary>What the other player's game answers, as the same scripts would on its side.</summary>
    Action<string, object[]> Answers(string name, string trophies)
    {
        object[] data = { name, "1", trophies, "clown", "" };
        return (method, args) =>
        {
            // The room's maker starts the match once the other one is in.
            if (method == "OnPhotonPlayerConnected") { remote.SendRpc("ReceiveEnemyData", data); remote.SendRpc("RPC_PreStartGame", "PRESTART"); }
            if (method == "RPC_PreStartGame") remote.SendRpc("ReceiveEnemyData", data);
            if (method == "ReceiveEnemyData" && !PhotonNetwork.isMasterClient) remote.SendRpc("RPC_StartGame", "PRESTART");
            if (method == "ReceiveEnemyIsReady") remote.SendRpc("ReceiveEnemyIsReady", "Ready");
        };
    }

    public void Click()
    {
        Input.mousePosition = new Vector3(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2, 0);
        Input.mouseDown = Input.mouseHeld = true;
        Engine.Frame();
        Input.Clear();
        Input.mouseUp = true;
        Engine.Frame();
        Input.Clear();
    }

    /// <summary>A finger moved 300 px across the middle of the screen over three frames.</summary>
    public void Swipe(bool left)
    {
        float x = UnityEngine.Screen.width / 2 + (left ? 150 : -150), y = UnityEngine.Screen.height / 2, step = left ? -100 : 100;
        for (int i = 0; i <= 4; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == 4 ? TouchPhase.Ended : TouchPhase.Moved;
            if (i > 0 && i < 4) x += step;
            Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(x, y), phase = phase } };
            Input.mousePosition = new Vector3(x, y, 0);
            Input.mouseDown = i == 0;
            Input.mouseHeld = i < 4;
            Input.mouseUp = i == 4;
            Engine.Frame();
        }
        Input.Clear();
        Engine.Frame();
    }

    /// <summary>The active objects, with their words, sprite names and fill amounts.</summary>
    public string Screen()
    {
        StringBuilder sb = new StringBuilder("== " + Engine.sceneName + " ==\n");
        foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null)) Print(go, 0, sb);
        return sb.ToString();
    }

    static void Print(GameObject go, int depth, StringBuilder sb)
    {
        if (!go.activeSelf) return;
        UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
        UnityEngine.UI.Image image = go.GetComponent<UnityEngine.UI.Image>();
        sb.Append(new string(' ', depth * 2)).Append(go.name);
        if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(": ").Append(text.text.Replace("\n", " / "));
        if (image != null && image.sprite != null && image.sprite.name != "") sb.Append(" [").Append(image.sprite.name).Append(']');
        if (image != null && image.fillAmount < 1) sb.Append(" fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        sb.Append('\n');
        foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, sb);
    }

    public void Quit()
    {
        if (quit) return;
        quit = true;
        Engine.Quit();
    }

    public void Dispose()
    {
        Quit();
        server?.Dispose();
    }
}
