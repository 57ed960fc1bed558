using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Settings.Configurations;

/// <summary>
/// The player's saved progress. Values are kept under string keys through PlayerPrefs, so they
/// survive a restart.
/// </summary>
public class SaveManager
{
    private static SaveManager s_Instance;

    private readonly Dictionary<string, bool> m_CloudKeys = new Dictionary<string, bool>();

    public static SaveManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new SaveManager();
            }

            return s_Instance;
        }
    }

    public static bool IsInstanceNull
    {
        get { return s_Instance == null; }
    }

    public void Save<T>(string key, T value)
    {
        UserPreferences.Save(key, value);
    }

    public T Load<T>(string key, T defaultValue)
    {
        return UserPreferences.Load(key, defaultValue);
    }

    public void Remove(string key)
    {
        UserPreferences.Remove(key);
    }

    /// <summary>
    /// Marks a key as one that is backed up to the cloud.
    /// </summary>
    public void AddCloudKey(string key, bool isCloudKey)
    {
        m_CloudKeys[key] = isCloudKey;
    }

    public bool HasCompletedNewFtux
    {
        get { return Load("HasCompletedNewFtux", false); }
        set { Save("HasCompletedNewFtux", value); }
    }

    public string UserType
    {
        get { return Load("UserType", string.Empty); }
        set { Save("UserType", value); }
    }
}
