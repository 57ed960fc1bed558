/*
 * Stores typed values in PlayerPrefs as invariant-culture text, so a value saved under one locale
 * reads back the same under another. Load parses the text by the requested type and falls back to
 * the default only when the key is absent.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace TelraTia.Settings.Configurations
{
    /// <summary>
    /// Typed values kept on the device through PlayerPrefs.
    /// </summary>
    public static class UserPreferences
    {
        public static void Save<T>(string key, T value)
        {
            PlayerPrefs.SetString(key, ToText(value));
            // Writes to disk at once rather than waiting for the application to quit.
            PlayerPrefs.Save();
        }

        public static T Load<T>(string key, T defaultValue)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }

            return FromText<T>(PlayerPrefs.GetString(key));
        }

        public static void Remove(string key)
        {
            // Doesn't flush, so the deletion reaches disk with the next PlayerPrefs.Save.
            PlayerPrefs.DeleteKey(key);
        }

        private static string ToText(object value)
        {
            if (value is DateTime)
            {
                // The round-trip "o" format keeps full ticks and the Kind, which FromText restores
                // with RoundtripKind.
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }

            if (value is TimeSpan)
            {
                return ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture);
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static T FromText<T>(string text)
        {
            if (typeof(T) == typeof(DateTime))
            {
                return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            if (typeof(T) == typeof(TimeSpan))
            {
                return (T)(object)TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }

            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), text);
            }

            // Enums are read back by name, as Convert.ToString wrote them. Text that doesn't parse
            // as T throws instead of returning the default.
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
