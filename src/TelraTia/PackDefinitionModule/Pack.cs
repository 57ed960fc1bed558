using System.Collections.Generic;

namespace TelraTia.PackDefinitionModule
{
    /// <summary>
    /// A named group of items unlocked together; the default pack comes with the game and a free pack
    /// costs nothing.
    /// </summary>
    public class Pack
    {
        private readonly List<string> m_Items;

        internal Pack(string name, bool isDefaultPack, bool isFree, List<string> items)
        {
            Name = name;
            IsDefaultPack = isDefaultPack;
            IsFree = isFree;
            m_Items = items;
        }

        public string Name { get; private set; }

        public bool IsDefaultPack { get; private set; }

        public bool IsFree { get; private set; }

        public bool Contains(string itemId)
        {
            return m_Items.Contains(itemId);
        }
    }
}
