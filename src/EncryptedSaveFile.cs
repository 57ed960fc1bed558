using System.Collections;
using System.IO;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// A save file of string values by key, kept AES-encrypted in the device's data folder.
/// </summary>
public class EncryptedSaveFile
{
    private readonly string m_Path;
    private Hashtable m_Values;

    public EncryptedSaveFile(string fileName)
    {
        m_Path = Path.Combine(Application.persistentDataPath, fileName);
    }

    public string Load(string key, string defaultValue)
    {
        Hashtable values = GetValues();
        return values.ContainsKey(key) ? values[key] as string : defaultValue;
    }

    /// <summary>
    /// Stores value under key and writes the whole file at once.
    /// </summary>
    public void Save(string key, string value)
    {
        Hashtable values = GetValues();
        values[key] = value;

        Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
        File.WriteAllText(m_Path, EncryptedPlayerPrefs.Encrypt(SolnoLin.jsonEncode(values, false, true)));
    }

    private Hashtable GetValues()
    {
        if (m_Values == null)
        {
            if (File.Exists(m_Path))
            {
                m_Values = EncryptedPlayerPrefs.Decrypt(File.ReadAllText(m_Path)).hashtableFromJson();
            }

            if (m_Values == null)
            {
                m_Values = new Hashtable();
            }
        }

        return m_Values;
    }
}
