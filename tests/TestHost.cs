using System;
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
    public static Host Start(string dataDir = null, params string[] args)
    {
        foreach (Type type in typeof(SlapController).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains("<")))
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            type.TypeInitializer?.Invoke(null, null);
        }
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

    public static T Find<T>() where T : Component
    {
        return Engine.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }
}
