using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh app session as the host starts it: a new save folder (or the given one), statics of
/// the last session put back as a new process has them, the first scene loaded. Logged messages are collected.
/// </summary>
public sealed class GameSession : IDisposable
{
    private static Dictionary<FieldInfo, object[]> m_Statics;

    public readonly List<string> Log = new List<string>();
    public readonly string DataPath;

    public GameSession(string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Player.DataPath = DataPath;
        RestoreStatics();
        // Nothing bought and no ad loaded, unless the test's own calls say so.
        UnityEngine.Purchasing.AppStore.Reset();
        AdNetwork.Reset();
        // The last session's objects are gone in a new process: their finalizers run now, not in
        // the middle of this session (some clear the live singleton).
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Application.logMessageReceived += OnLog;
        Program.Start();
    }

    /// <summary>
    /// The game's static fields as a new process has them: taken before the first session, put
    /// back before each (singletons, flags, events, and the contents of static collections).
    /// </summary>
    private static void RestoreStatics()
    {
        bool first = m_Statics == null;
        m_Statics = m_Statics ?? new Dictionary<FieldInfo, object[]>();

        foreach (Type type in typeof(AppStart).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.IsGenericTypeDefinition ? new FieldInfo[0] : type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsLiteral)
                {
                    continue;
                }

                object[] initial;

                if (first)
                {
                    object value = field.GetValue(null);
                    m_Statics[field] = initial = new object[] { value, value is IDictionary ? new Hashtable((IDictionary)value) : value is IList ? new ArrayList((IList)value) : null };
                }
                else if (!m_Statics.TryGetValue(field, out initial))
                {
                    continue;
                }

                if (!field.IsInitOnly)
                {
                    field.SetValue(null, initial[0]);
                }

                if (initial[0] is IDictionary && !((IDictionary)initial[0]).IsReadOnly)
                {
                    IDictionary dictionary = (IDictionary)initial[0];
                    dictionary.Clear();

                    foreach (DictionaryEntry entry in (Hashtable)initial[1])
                    {
                        dictionary.Add(entry.Key, entry.Value);
                    }
                }
                else if (initial[0] is IList && !((IList)initial[0]).IsFixedSize)
                {
                    IList list = (IList)initial[0];
                    list.Clear();

                    foreach (object item in (ArrayList)initial[1])
                    {
                        list.Add(item);
                    }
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
    /// Answers the open age gate ("What is 3 x 4?" or "Tap the circle") rightly or wrongly.
    /// </summary>
    public void AnswerAgeGate(bool rightly)
    {
        string[] factors = FindText("m_QuestionText").Split(' ');
        string product = factors[0] == "Tap" ? factors[2] : (int.Parse(factors[2]) * int.Parse(factors[4].TrimEnd('?'))).ToString();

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
