using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    /// <summary>
    /// The scene of a freshly launched program on a device with these saved preferences, before
    /// its first frame.
    /// </summary>
    public static Host Build(params (string key, int value)[] saved)
    {
        Engine.Reset();
        typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (var (key, value) in saved)
        {
            PlayerPrefs.SetInt(key, value);
        }
        return new Host();
    }

    public static Host Start(params (string key, int value)[] saved)
    {
        var host = Build(saved);
        host.Step(1);
        return host;
    }

    /// <summary>
    /// Opens the store and waits until the menu has slid out and the buy button works.
    /// </summary>
    public static Host StartInStore(params (string key, int value)[] saved)
    {
        var host = Start(saved);
        host.Run("click store");
        host.Run("wait 1");
        return host;
    }

    public static string Log(Action action)
    {
        var log = new StringWriter();
        var standardOutput = Console.Out;
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(standardOutput);
        }
        return log.ToString();
    }

    public static T Get<T>(this Host host, string name) { return host.Find(name).GetComponent<T>(); }

    public static void Tap(this Host host, int times)
    {
        for (int i = 0; i < times; i++)
        {
            host.Run("tap 540 300");
        }
    }
}
