/*
 * Reads every "KEY=Text" pair once, when Instance is first used, and answers lookups from that
 * dictionary, falling back to a given default or to the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localised strings, read from Resources/Localization/Strings: one "KEY=Text" per line.
/// </summary>
public class LocalizationManager
{
    private const string STRINGS_PATH = "Localization/Strings";

    private static LocalizationManager m_Instance;
    private readonly Dictionary<string, string> m_Strings = new Dictionary<string, string>();

    public static LocalizationManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new LocalizationManager();
            }

            return m_Instance;
        }
    }

    private LocalizationManager()
    {
        TextAsset strings = Resources.Load<TextAsset>(STRINGS_PATH);

        foreach (string line in strings.text.Split('\n'))
        {
            // Lines with no '=' or starting with it are skipped, text after the first '=' is kept
            // whole, Trim drops a trailing '\r', a repeated key keeps its last text, and a written
            // \n becomes a line break, so "TITLE = A\nB" gives key TITLE with two lines.
            int separator = line.IndexOf('=');

            if (separator > 0)
            {
                m_Strings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
            }
        }
    }

    /// <summary>
    /// The text for key, or the key itself when it has none.
    /// </summary>
    public string GetLocalizedString(string key)
    {
        return GetLocalizedOrDefaultString(key, key);
    }

    public string GetLocalizedOrDefaultString(string key, string defaultValue)
    {
        string text;
        // A null key gives the default without reaching the dictionary, which rejects null keys.
        return key != null && m_Strings.TryGetValue(key, out text) ? text : defaultValue;
    }
}
