using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, each launch like a new process (the game's static fields as
/// they were, the saved data in a folder of the tests), and feeds it commands, returning what it
/// printed.
/// </summary>
static class Game
{
    static readonly string dataHome = Path.Combine(Path.GetTempPath(), "pixel-ball-tests-" + Environment.ProcessId);
    static Dictionary<FieldInfo, object> statics;

    public static string Launch(bool newPlayer = true)
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        if (newPlayer && Directory.Exists(dataHome))
            Directory.Delete(dataHome, true);
        var fields = typeof(Gameplay).Assembly.GetTypes().Where(type => !type.Name.StartsWith("<"))
            .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(field => !field.IsLiteral && !field.IsInitOnly);
        statics ??= fields.ToDictionary(field => field, field => field.GetValue(null));
        foreach (var pair in statics)
            pair.Key.SetValue(null, pair.Value);
        string printed = Capture(Program.Launch);
        UnityEngine.Random.InitState(0);
        return printed;
    }

    public static string Run(params string[] commands)
    {
        return Capture(() => Array.ForEach(commands, Program.Run));
    }

    public static string Capture(Action action)
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// The live pixels of the run.
    /// </summary>
    public static List<Enemy> Pixels()
    {
        return Host.Objects.Where(obj => obj.activeInHierarchy && obj.name.EndsWith("(Clone)")).Select(obj => obj.GetComponent<Enemy>()).ToList();
    }

    /// <summary>
    /// Plays as a player would: taps while the ball falls below the highest pixel, so that it lands
    /// on it; stops at the scene's reload.
    /// </summary>
    public static string Play(float seconds)
    {
        string printed = "";
        for (int i = 0; i < seconds * 10 && !printed.Contains("load scene"); i++)
        {
            var pixels = Pixels();
            Rigidbody2D ball = GameScene.player.body;
            bool tap = pixels.Count > 0 && ball.velocity.y < 0 && ball.position.y < pixels.Max(pixel => pixel.body.position.y) + 0.5f;
            printed += Run(tap ? "tap" : "wait 0.1");
        }
        return printed;
    }

    /// <summary>
    /// The ball lands on each pixel as it spawns, as Player does on a bottom contact of its colour,
    /// until that many are popped; returns what was printed.
    /// </summary>
    public static string Pop(int count)
    {
        string printed = "";
        for (int i = 0; i < 400 && GameScene.enemies.enemyKilledNumber < count; i++)
        {
            Pixels().Take(count - GameScene.enemies.enemyKilledNumber).ToList().ForEach(pixel => pixel.OnPlayerKillContact());
            printed += Run("wait 0.1");
        }
        return printed;
    }
}
