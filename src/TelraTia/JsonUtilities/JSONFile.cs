using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace TelraTia.JsonUtilities
{
    /// <summary>
    /// A JSON data file whose root is an object: its keys, in file order, and their values.
    /// </summary>
    public class JSONFile : ScriptableObject
    {
        private const string DEFAULT_FOLDER = "Gameplay";
        private const string FILE_EXTENSION = ".json";

        private readonly List<string> m_Keys = new List<string>();
        private readonly Hashtable m_Values = new Hashtable();

        /// <summary>
        /// Path of the data file of key: the default that ships in Resources when inResources,
        /// otherwise the copy kept in the device's data folder.
        /// </summary>
        public static string DefaultPathWithKey(string key, bool inResources)
        {
            string resourcePath = DEFAULT_FOLDER + "/" + key;

            if (inResources)
            {
                return resourcePath;
            }

            return Path.Combine(Application.persistentDataPath, DEFAULT_FOLDER, key + FILE_EXTENSION);
        }

        /// <summary>
        /// Reads the file at path: a file on disk, or else a TextAsset in Resources. A missing file
        /// leaves this file empty.
        /// </summary>
        public void Initialize(string path)
        {
            string text = null;

            if (File.Exists(path))
            {
                text = File.ReadAllText(path);
            }
            else
            {
                TextAsset asset = Resources.Load<TextAsset>(path);
                if (asset != null)
                {
                    text = asset.text;
                }
                else
                {
                    Debug.LogWarning("JSONFile: no file at " + path);
                }
            }

            ParseFromString(text);
        }

        /// <summary>
        /// Replaces the content with the JSON object in json; text that is not a JSON object leaves
        /// the file empty.
        /// </summary>
        public void ParseFromString(string json)
        {
            m_Keys.Clear();
            m_Values.Clear();

            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    if (document.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        Debug.LogError("JSONFile: the root of " + name + " is not an object");
                        return;
                    }

                    foreach (JsonProperty property in document.RootElement.EnumerateObject())
                    {
                        if (!m_Values.ContainsKey(property.Name))
                        {
                            m_Keys.Add(property.Name);
                        }

                        m_Values[property.Name] = SolnoLin.ToValue(property.Value);
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("JSONFile: invalid JSON: " + e.Message);
            }
        }

        public List<string> GetAllKeys()
        {
            return new List<string>(m_Keys);
        }

        public object GetObjectValue(string key, object defaultValue = null)
        {
            return m_Values.ContainsKey(key) ? m_Values[key] : defaultValue;
        }
    }
}
