/*
 * Decoding parses the text into a JsonDocument and converts its root recursively with ToValue,
 * which JSONFile also calls for each top-level property; encoding walks a value recursively with
 * Write into a Utf8JsonWriter over a memory stream. The class holds no state, so its methods can
 * be called in any order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace TelraTia.JsonUtilities
{
    /// <summary>
    /// JSON codec over untyped values: objects are Hashtables (in the text's key order), arrays
    /// ArrayLists, numbers doubles.
    /// </summary>
    public static class SolnoLin
    {
        /// <summary>
        /// The value of the JSON text, or null when the text is empty or not valid JSON.
        /// </summary>
        public static object jsonDecode(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            try
            {
                // Trailing commas and comments are accepted, so text like {"a":1,} or text with //
                // notes parses instead of failing.
                using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    // The conversion has to finish inside the using block, because a JsonElement
                    // reads from the document's buffers, which are released on dispose; the result
                    // is plain objects that outlive it.
                    return ToValue(document.RootElement);
                }
            }
            catch (JsonException)
            {
                // Invalid text gives null, as does the valid text null, so a caller cannot tell
                // the two apart.
                return null;
            }
        }

        /// <summary>
        /// The JSON text of a value made of dictionaries, lists, strings, numbers and bools; other
        /// objects are written as their string form. sortKeys orders object keys so the text is stable.
        /// </summary>
        public static string jsonEncode(object json, bool prettyPrint, bool sortKeys)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                {
                    Write(writer, json, sortKeys);
                }

                // The inner using has already disposed the writer, which flushes its buffered
                // bytes into the stream before it is read.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        internal static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new OrderedHashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        // A repeated key keeps its first position and takes the last value:
                        // {"a":1,"b":2,"a":3} gives a=3, b=2 in that order.
                        table[property.Name] = ToValue(property.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToValue(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    // Every number becomes a double, so 3 decodes as 3.0 and integers past 2^53
                    // lose precision.
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(Utf8JsonWriter writer, object value, bool sortKeys)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string)
            {
                writer.WriteStringValue((string)value);
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is IDictionary)
            {
                // Strings and dictionaries are tested before the IEnumerable branch, since both
                // are enumerable and would otherwise be written as arrays of characters or
                // entries.
                IDictionary dictionary = (IDictionary)value;
                IEnumerable keys = dictionary.Keys;
                if (sortKeys)
                {
                    // Ordinal sort of the key strings, so "B" comes before "a" and "b"; without
                    // sortKeys the dictionary's own key order is used.
                    keys = dictionary.Keys.Cast<object>().OrderBy(key => key.ToString(), StringComparer.Ordinal).ToList();
                }

                writer.WriteStartObject();
                foreach (object key in keys)
                {
                    writer.WritePropertyName(key.ToString());
                    Write(writer, dictionary[key], sortKeys);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    Write(writer, item, sortKeys);
                }
                writer.WriteEndArray();
            }
            else if (value is float)
            {
                // A float is written as a float, so 0.1f comes out as 0.1 rather than the longer
                // digits of its widened double.
                writer.WriteNumberValue((float)value);
            }
            else if (value is double || value is decimal)
            {
                writer.WriteNumberValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            else if (value is IConvertible && !(value is char) && !(value is Enum) && !(value is DateTime))
            {
                // Remaining integer-like types go out as Int64; char, enums and DateTime are
                // excluded so they reach the string branch, where an enum is written by name.
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }
}
