// Stand-in for Unity's PlayerPrefs (the engine is not rebuilt): string key/value store written through to a file under Player.DataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Each value is stored as "s:" (a string) followed by its text.
        private static Dictionary<string, string> m_Values;

        internal static string FilePath
        {
            get { return Path.Combine(Player.DataPath, "PlayerPrefs.json"); }
        }

        internal static void Load()
        {
            m_Values = new Dictionary<string, string>();

            if (File.Exists(FilePath))
            {
                try
                {
                    m_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? m_Values;
                }
                catch (JsonException e)
                {
                    Debug.LogWarning("PlayerPrefs file " + FilePath + " is unreadable and was ignored: " + e.Message);
                }
            }
        }

        internal static void Unload()
        {
            m_Values = null;
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (m_Values == null)
                {
                    Load();
                }

                return m_Values;
            }
        }

        private static void Write()
        {
            Directory.CreateDirectory(Player.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            // Each change is written to the file at once in this stub, while Unity keeps changes
            // in memory until Save or quit.
            Write();
        }

        private static string Get(string key, string prefix)
        {
            string value;
            return Values.TryGetValue(key, out value) && value.StartsWith(prefix) ? value.Substring(2) : null;
        }

        /// <summary>
        /// Only string values exist in this stub, unlike Unity, which also stores ints and floats.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Set(key, "s:" + (value ?? ""));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s:") ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Write();
            }
        }

        public static void Save()
        {
            Write();
        }
    }
}
