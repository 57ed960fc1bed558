// The host plays the Unity player: it creates the first scene's object, runs frames, reads typed
// commands that stand for the player's touches, and prints what the screen would show.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

public static class Program
{
    public const float FRAME = 1f / 30f;
    public const string BUNDLE_VERSION = "2.0";

    public static int Main(string[] args)
    {
        Player.DataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        Directory.CreateDirectory(Player.DataPath);
        Application.logMessageReceived += (text, stack, type) => Console.WriteLine(type == LogType.Log ? "log: " + text : type.ToString().ToLowerInvariant() + ": " + text + (type == LogType.Exception ? " " + stack.Split('\n')[0].Trim() : string.Empty));
        Start();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Command(line.Trim(), Console.Out))
            {
                break;
            }
        }

        Player.Quit();
        return 0;
    }

    /// <summary>
    /// Loads the first scene: the object that starts the game.
    /// </summary>
    public static AppStart Start()
    {
        Player.Reset();
        Player.BundleVersion = BUNDLE_VERSION;
        return new GameObject("AppStart").AddComponent<AppStart>();
    }

    /// <summary>
    /// Runs one typed command; false on quit.
    /// </summary>
    public static bool Command(string line, TextWriter output)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length > 0 ? words[0] : string.Empty)
        {
            case "":
                return true;
            case "quit":
                return false;
            case "wait" when words.Length > 1:
                Player.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture), FRAME);
                return true;
            case "show":
                Show(output);
                return true;
            case "tap" when words.Length > 1:
                output.WriteLine(Touches.Tap(words[1]));
                return true;
            case "swipe" when words.Length > 1:
                output.WriteLine(Touches.Swipe(words[1]));
                return true;
            case "press":
                output.WriteLine(Press(string.Join(" ", words.Skip(1))));
                return true;
            case "back":
                Keys.Press(KeyCode.Escape);
                Player.Frame(FRAME);
                output.WriteLine("pressed back");
                return true;
            case "drag" when words.Length > 3:
                output.WriteLine(Touches.Drag(words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(words[3], System.Globalization.CultureInfo.InvariantCulture)));
                return true;
            default:
                output.WriteLine("unknown command: " + line + " (show, tap NAME, swipe up|down|left|right, drag NAME X Y, press LABEL, back, wait SECONDS, quit)");
                return true;
        }
    }

    /// <summary>
    /// A click on the on-screen GUI button (OnGUI) of that label, heard during the next frame.
    /// </summary>
    public static string Press(string label)
    {
        if (!GuiButtons.Drawn.Contains(label))
        {
            return "no GUI button labelled " + label;
        }

        GuiButtons.Press(label);
        Player.Frame(FRAME);
        return "pressed " + label;
    }

    /// <summary>
    /// The open views, top first, then the texts of active text components.
    /// </summary>
    public static void Show(TextWriter output)
    {
        View current = FlowManager.IsInstanceNull ? null : FlowManager.Instance.CurrentView;
        var views = UnityEngine.Object.FindObjectsOfType<View>().OrderByDescending(view => view == current).ThenBy(view => view.transform.position.z);
        output.WriteLine("views: " + string.Join(", ", views.Select(view => view.Key + " (" + view.GetType().Name + ")")));

        // The rendered world, in short: where the main camera looks from.
        if (Camera.main != null && Camera.main.enabled)
        {
            output.WriteLine("  camera at " + Camera.main.transform.position);
        }

        if (UnityEngine.Object.FindObjectsOfType<LoadingScreen>().Length > 0)
        {
            output.WriteLine("  the loading screen covers the screen");
        }

        foreach (string label in GuiButtons.Drawn)
        {
            output.WriteLine("  GUI button: " + label);
        }

        foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(text => !string.IsNullOrEmpty(text.text)))
        {
            output.WriteLine("  " + text.name + ": " + text.text);
        }

        foreach (TMPro.TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Where(text => !string.IsNullOrEmpty(text.text)))
        {
            output.WriteLine("  " + text.name + ": " + text.text);
        }
    }
}
