using System;
using System.Collections;
using System.Globalization;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// The game's tuning values, read from Resources/Configuration/Configurations: one JSON object of
/// key to value (a number, a bool, a string or a list).
/// </summary>
public class ConfigurationManager
{
    private const string CONFIGURATION_PATH = "Configuration/Configurations";

    private static ConfigurationManager m_Instance;

    private readonly Hashtable m_Values;

    public static ConfigurationManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ConfigurationManager();
            }

            return m_Instance;
        }
    }

    private ConfigurationManager()
    {
        TextAsset asset = Resources.Load<TextAsset>(CONFIGURATION_PATH);
        m_Values = asset != null ? asset.text.hashtableFromJson() : null;

        if (m_Values == null)
        {
            Debug.LogError("ConfigurationManager: no configuration object at " + CONFIGURATION_PATH);
            m_Values = new Hashtable();
        }
    }

    /// <summary>
    /// The value of key as stored: a double, bool, string or ArrayList; defaultValue when absent.
    /// </summary>
    public object GetObjectValue(string key, object defaultValue = null)
    {
        return m_Values.ContainsKey(key) ? m_Values[key] : defaultValue;
    }

    /// <summary>
    /// A number is rounded to the nearest int; text is parsed. defaultValue when the key is absent
    /// or the value is not a number.
    /// </summary>
    public int GetIntValue(string key, int defaultValue = 0)
    {
        double value;
        return TryGetNumber(key, out value) ? (int)Math.Round(value) : defaultValue;
    }

    public float GetFloatValue(string key, float defaultValue = 0f)
    {
        double value;
        return TryGetNumber(key, out value) ? (float)value : defaultValue;
    }

    /// <summary>
    /// Reads a bool, the text "true"/"false", or a number (non-zero is true).
    /// </summary>
    public bool GetBoolValue(string key, bool defaultValue = false)
    {
        object value = GetObjectValue(key);
        bool result;

        if (value is bool)
        {
            return (bool)value;
        }

        if (value is string && bool.TryParse((string)value, out result))
        {
            return result;
        }

        double number;
        if (TryGetNumber(key, out number))
        {
            return number != 0;
        }

        return defaultValue;
    }

    private bool TryGetNumber(string key, out double number)
    {
        object value = GetObjectValue(key);

        if (value is double)
        {
            number = (double)value;
            return true;
        }

        return double.TryParse(value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
    }
}
