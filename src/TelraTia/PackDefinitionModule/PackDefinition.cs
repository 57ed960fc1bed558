/*
 * Reads the pack list from a text asset once, on first access to Instance, and answers which pack
 * holds an item. Each line is cut at its first '=' into a name and a 'Flags:Items' part, and the
 * Split helper turns each comma list into trimmed entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.PackDefinitionModule
{
    /// <summary>
    /// The packs of Resources/Store/PackDefinition, one "PACK=Flags:ITEM,ITEM" line each (flags: Default,
    /// Free, comma separated, or none).
    /// </summary>
    public class PackDefinition
    {
        private const string PACKS_PATH = "Store/PackDefinition";

        private static PackDefinition m_Instance;

        private readonly List<Pack> m_Packs = new List<Pack>();

        public static PackDefinition Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new PackDefinition();
                }

                return m_Instance;
            }
        }

        private PackDefinition()
        {
            TextAsset packs = Resources.Load<TextAsset>(PACKS_PATH);

            if (packs == null)
            {
                Debug.LogError("PackDefinition: no packs at Resources/" + PACKS_PATH);
                return;
            }

            foreach (string rawLine in packs.text.Split('\n'))
            {
                // Trim also removes a trailing '\r', so files with CRLF line ends parse alike.
                string line = rawLine.Trim();
                int separator = line.IndexOf('=');

                if (line.StartsWith("#") || separator <= 0)
                {
                    continue;
                }

                // Text after a second ':' is ignored, and with no ':' the pack gets no items. E.g.
                // "Starter = Free:Sword, Shield" gives flags [Free] and items [Sword, Shield].
                string[] fields = line.Substring(separator + 1).Split(':');
                List<string> flags = Split(fields[0]);
                List<string> items = fields.Length > 1 ? Split(fields[1]) : new List<string>();

                // Flags match case-sensitively, and other flag names have no effect.
                m_Packs.Add(new Pack(line.Substring(0, separator).Trim(), flags.Contains("Default"), flags.Contains("Free"), items));
            }
        }

        /// <summary>
        /// The first pack (in file order) holding the item, or null.
        /// </summary>
        public Pack GetPackForItem(string itemId)
        {
            // Null for every item if the asset was missing and the list stayed empty.
            return m_Packs.Find(pack => pack.Contains(itemId));
        }

        private static List<string> Split(string list)
        {
            List<string> result = new List<string>();

            // E.g. " Default, ,Free" gives [Default, Free], because blank entries are left out.
            foreach (string entry in list.Split(','))
            {
                if (entry.Trim().Length > 0)
                {
                    result.Add(entry.Trim());
                }
            }

            return result;
        }
    }
}
