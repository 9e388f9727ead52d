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

    /// <summary>The active objects that hold the game's scripts or words, with the words.</summary>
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
        bool scripted = go.GetComponents<MonoBehaviour>().Any(c => c.GetType().Assembly != typeof(Engine).Assembly);
        if (scripted || (text != null && text.text != ""))
        {
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            if (text != null && text.text != "") sb.Append(": ").Append(text.text.Replace("\n", " / "));
            sb.Append('\n');
        }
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
