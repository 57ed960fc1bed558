/*
 * Loads per-character hair settings from a JSON text asset under Resources and writes edits back
 * as a file in the project's Assets folder. The file decodes to a Hashtable keyed by character,
 * whose values are Hashtables keyed by hair object name. Static LoadImmediate rereads and filters
 * the file on every call. An instance from the lazy singleton instead caches every character in
 * Initialize for GetCharacterHairData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using TelraTia.JsonUtilities;

public class CharacterHairManager : ScriptableObject
{
    private const string RESOURCES_FILE_PATH = "Gameplay/CharacterHair";
    private const string FULL_FILE_PATH = "Assets/Resources/Gameplay/CharacterHair.json";

    private static CharacterHairManager m_Instance = null;
    public static CharacterHairManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = CharacterHairManager.CreateInstance<CharacterHairManager>();
            }
            return m_Instance;
        }
    }
    public static bool IsInstanceNull
    {
        get
        {
            return (m_Instance == null);
        }
    }
    
    public static void Kill()
    {
        if (m_Instance != null)
        {
            Destroy(m_Instance);
            m_Instance = null;
        }
    }

    /// <summary>
    /// Never returns null: an empty or unknown name gives an empty Hashtable. An empty name loads
    /// every character but still falls through to that empty result.
    /// </summary>
    public static Hashtable LoadImmediate(string requestedCharacter = "")
    {
        Dictionary<string, Hashtable> hairDatas = Load(requestedCharacter);
        if (!string.IsNullOrEmpty(requestedCharacter) && hairDatas.ContainsKey(requestedCharacter))
        {
            return hairDatas[requestedCharacter];
        }
        return new Hashtable();
    }

    private Dictionary<string, Hashtable> m_HairDatas = new Dictionary<string, Hashtable>();


    public void Initialize()
    {
        this.m_HairDatas.Clear();
        this.m_HairDatas = Load();
    }

    /// <summary>
    /// Empty until Initialize runs. A hit returns the cached table itself, so changes to it are
    /// seen by later callers.
    /// </summary>
    public Hashtable GetCharacterHairData(string characterId)
    {
        if (this.m_HairDatas.ContainsKey(characterId))
        {
            return this.m_HairDatas[characterId];
        }
        return new Hashtable();
    }

    /// <summary>
    /// Starts from the Resources copy, replaces or adds one character, then rewrites the whole file
    /// at a path relative to the working directory. Entries Load turned into empty tables are
    /// written back empty.
    /// </summary>
    public static void Save(string characterId, Hashtable newData)
    {
        Dictionary<string, Hashtable> hairDatas = Load();

        if (!hairDatas.ContainsKey(characterId))
        {
            hairDatas.Add(characterId, null);
        }
        hairDatas[characterId] = newData;

        Hashtable serialization = new Hashtable();

        foreach (string key in hairDatas.Keys)
        {
            serialization.Add(key, hairDatas[key]);
        }

        File.WriteAllText(FULL_FILE_PATH, SolnoLin.jsonEncode(serialization, false, false));
    }

    /// <summary>
    /// An empty requestedCharacter keeps every key; otherwise only the exact match is kept.
    /// </summary>
    private static Dictionary<string, Hashtable> Load(string requestedCharacter = "")
    {
        Dictionary<string, Hashtable> hairDatas = new Dictionary<string, Hashtable>();

        Hashtable allData = DecodeJsonFile(RESOURCES_FILE_PATH);

        foreach (object key in allData.Keys)
        {
            string requestedKey = key.ToString();
            if (string.IsNullOrEmpty(requestedCharacter) || requestedKey == requestedCharacter)
            {
                try
                {
                    hairDatas.Add(requestedKey, GetHashtable(allData[key]));
                }
                catch (System.InvalidCastException ex)
                {
                    if (!requestedKey.StartsWith(":hash"))
                    {
						Debug.LogError("CharacterHairManager: Invalid character '" + requestedKey + ". Error: " + ex.Message);
                    }
                }
            }
        }

        return hairDatas;
    }

    /// <summary>
    /// Non-object values become empty tables instead of failing.
    /// </summary>
    private static Hashtable GetHashtable(object serialization)
    {
        if (serialization is Hashtable)
        {
            return serialization as Hashtable;
        }
        return new Hashtable();
    }

    /// <summary>
    /// A missing asset or empty text yields an empty Hashtable.
    /// </summary>
    private static Hashtable DecodeJsonFile(string filePath)
    {
        Hashtable hairDatas = new Hashtable();

        TextAsset ta = Resources.Load(filePath) as TextAsset;

        if (ta != null && !string.IsNullOrEmpty(ta.text))
        {
            hairDatas = TelraTia.JsonUtilities.SolnoLinExtensions.hashtableFromJson(ta.text);
        }

        return hairDatas;
    }
}
