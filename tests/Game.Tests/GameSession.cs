// Starts the game as host/ does (its scene builders and frame loop), with the data folder in a
// temporary directory, and steps frames until a condition holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameSession : IDisposable
{
    public string DataDir { get; private set; }
    public readonly List<string> Log = new List<string>();

    GameSession(string dataDir)
    {
        DataDir = dataDir;
        Application.logMessageReceived += OnLog;
    }

    /// A fresh start, or a start on the data folder of an earlier one; it returns at the main menu.
    public static GameSession Start(string dataDir = null)
    {
        Engine.Reset();
        // A new process starts with the scene containers' static register empty (their OnDestroy
        // empties it; a reset skips OnDestroy).
        ((IDictionary)typeof(SceneContainerObject).GetField("ContainerReferences", BindingFlags.NonPublic | BindingFlags.Static)
            .GetValue(null)).Clear();
        dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        var session = new GameSession(dataDir);
        GameStart.Boot();
        session.RunUntil(() => SplashScreenShower.IsDoneWithSplashScreens && SceneManager.GetActiveScene().name == "MainMenu");
        return session;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(type + ": " + condition);
    }

    public void Frames(int count)
    {
        Engine.Frames(count);
    }

    /// Steps frames until the condition holds; fails the test after maxFrames.
    public void RunUntil(Func<bool> condition, int maxFrames = 3000)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return;
            }
            Engine.Frame();
        }
        Assert.Fail("condition not reached in " + maxFrames + " frames; log:\n" + string.Join("\n", Log));
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Engine.Reset();
    }
}
