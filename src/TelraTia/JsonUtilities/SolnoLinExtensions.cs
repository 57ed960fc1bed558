using System.Collections;

namespace TelraTia.JsonUtilities
{
    /// <summary>
    /// SolnoLin's codec as extension methods on the values it reads and writes.
    /// </summary>
    public static class SolnoLinExtensions
    {
        public static string jsonEncode(this Hashtable table)
        {
            return SolnoLin.jsonEncode(table, false, false);
        }

        public static object jsonDecode(this string json)
        {
            return SolnoLin.jsonDecode(json);
        }

        /// <summary>
        /// The JSON object in the text; null when the text holds anything else.
        /// </summary>
        public static Hashtable hashtableFromJson(this string json)
        {
            return SolnoLin.jsonDecode(json) as Hashtable;
        }
    }
}
