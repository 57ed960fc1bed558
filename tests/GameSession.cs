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
/// the last session (singletons, the benchmark flag) cleared, the first scene loaded. Logged messages are collected.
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
        ClearSingletons();
        Application.logMessageReceived += OnLog;
        Program.Start();
    }

    /// <summary>
    /// A new process has none of the last session's singletons.
    /// </summary>
    private static void ClearSingletons()
    {
        foreach (Type type in typeof(AppStart).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType == type && !field.IsLiteral && !field.IsInitOnly && !type.ContainsGenericParameters)
                {
                    field.SetValue(null, null);
                }
            }
        }
    }

    /// <summary>
    /// A returning player who went on from the treetop to the main menu.
    /// </summary>
    public static GameSession ReturningPlayerAtTheMainMenu()
    {
        GameSession game = ReturningPlayerAtTheTreetop(4f);
        game.Tap("m_MainMenuButton");
        game.Wait(3f);
        Assert.Equal("MAIN_MENU", game.CurrentViewKey);
        return game;
    }

    /// <summary>
    /// A returning player whose daily bonus is not ready, some seconds after the start.
    /// </summary>
    public static GameSession ReturningPlayerAtTheTreetop(float seconds)
    {
        GameSession game = new GameSession();
        AdNetwork.Reset();
        SaveManager.Instance.HasCompletedNewFtux = true;
        SaveManager.Instance.NextDailyRewardTime = DateTime.Now.AddDays(1);
        game.Wait(seconds);
        return game;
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

    /// <summary>
    /// A touch on the named object, as the host plays it.
    /// </summary>
    public void Tap(string objectName)
    {
        Assert.StartsWith("tapped", Touches.Tap(objectName));
    }

    /// <summary>
    /// What the host's show command prints: the open views and the texts on screen.
    /// </summary>
    public string Screen()
    {
        StringWriter output = new StringWriter();
        Program.Show(output);
        return output.ToString();
    }

    /// <summary>
    /// Answers the open math age gate rightly or wrongly.
    /// </summary>
    public void AnswerAgeGate(bool rightly)
    {
        string[] factors = FindText("m_QuestionText").Split(' ');
        string product = (int.Parse(factors[2]) * int.Parse(factors[4].TrimEnd('?'))).ToString();

        foreach (string button in new[] { "A", "B", "C" })
        {
            if ((FindText("m_AnswerText" + button) == product) == rightly)
            {
                Tap("m_AnswerButton" + button);
                return;
            }
        }
    }

    private static string FindText(string objectName)
    {
        return GameObject.Find(objectName).GetComponent<TextMesh>().text;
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
