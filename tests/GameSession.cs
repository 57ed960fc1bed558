using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh app session as the host starts it: a new save folder (or the given one), statics of
/// the last session cleared, the first scene loaded. Logged messages are collected.
/// </summary>
public sealed class GameSession : IDisposable
{
    public readonly List<string> Log = new List<string>();
    public readonly string DataPath;

    public GameSession(string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Player.DataPath = DataPath;
        typeof(Benchmark).GetField("m_IsDone", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Application.logMessageReceived += OnLog;
        Program.Start();
    }

    public FlowManager Flow
    {
        get { return FlowManager.Instance; }
    }

    public string CurrentViewKey
    {
        get { return Flow.CurrentView == null ? null : Flow.CurrentView.Key; }
    }

    public void Wait(float seconds)
    {
        Player.Run(seconds, Program.FRAME);
    }

    private void OnLog(string text, string stack, LogType type)
    {
        Log.Add(type + ": " + text);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Player.Reset();
    }
}
