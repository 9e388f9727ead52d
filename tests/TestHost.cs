using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, from a fresh engine, data folder and server, with the game's
/// static state back to its initial values.
/// </summary>
public static class TestHost
{
    static Dictionary<FieldInfo, object> initial;

    public static Host Start(string dataDir = null, params string[] args)
    {
        // Reading a static field runs its type's initializer, so the first read gives its initial value.
        initial = initial ?? typeof(SlapController).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains("<"))
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly)
            .ToDictionary(f => f, f => f.GetValue(null));
        foreach (KeyValuePair<FieldInfo, object> field in initial)
            field.Key.SetValue(null, field.Value is IList ? Activator.CreateInstance(field.Value.GetType()) : field.Value);
        dataDir = dataDir ?? NewDataDir();
        return new Host(new[] { "--data", dataDir }.Concat(args).ToArray());
    }

    public static string NewDataDir() { return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")); }

    /// <summary>Starts and waits until the menu is up with a logged-in user.</summary>
    public static Host StartInMenu(params string[] args)
    {
        Host host = Start(null, args);
        host.Wait(8);
        Assert.Equal("Menu", Engine.sceneName);
        return host;
    }

    /// <summary>With the server down, the commands end on the no-internet panel.</summary>
    public static void AssertNoInternet(Host host, params string[] commands)
    {
        host.server.down = true;
        foreach (string command in commands) host.Execute(command);
        host.Wait(1);
        Assert.True(MenuUIController._main.panel_NoInternet.activeSelf);
    }

    /// <summary>What the commands print.</summary>
    public static string Output(Host host, params string[] commands)
    {
        StringWriter output = new StringWriter();
        TextWriter was = Console.Out;
        Console.SetOut(output);
        try { foreach (string command in commands) host.Execute(command); }
        finally { Console.SetOut(was); }
        return output.ToString();
    }

    public static T Find<T>() where T : Component
    {
        return Engine.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }
}
