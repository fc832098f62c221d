using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the host as the program does, in a fresh data folder, and keeps what it prints.
static class Play
{
    public static StringWriter Out;

    // Settled: Preload has moved on to HexCity, so objects made after it stay.
    public static void Boot(bool settle = true)
    {
        Out = new StringWriter();
        Console.SetOut(Out);
        Host.Boot(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid()));
        if (settle) Run("wait 0.1");
    }

    public static void Run(params string[] commands)
    {
        foreach (var c in commands) Host.Run(c);
    }

    public static T Get<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    public static GameObject Find(string name) => Engine.Find(name);
}
