/*
 * Keeps a side list of keys next to the Hashtable's own storage; the indexer setter, Add, Remove
 * and Clear each update both, so Keys, Values and enumeration can walk the list in insertion
 * order. SolnoLin builds one of these for each decoded JSON object.
 */
using System.Collections;

namespace TelraTia.JsonUtilities
{
    /// <summary>
    /// A Hashtable that enumerates its keys in the order they were added, so a decoded JSON object
    /// keeps the file's key order (a plain Hashtable's order follows the string hashes, which
    /// change from process to process).
    /// </summary>
    public class OrderedHashtable : Hashtable, IEnumerable
    {
        private readonly ArrayList m_Keys = new ArrayList();

        public override object this[object key]
        {
            get { return base[key]; }
            set
            {
                // Only a new key is appended, so assigning an existing key changes its value but
                // keeps its first position: setting a, b, then a again still enumerates a, b.
                if (!ContainsKey(key))
                {
                    m_Keys.Add(key);
                }

                base[key] = value;
            }
        }

        public override ICollection Keys
        {
            // A read-only wrapper over the live list, so callers see later additions but cannot
            // reorder the keys.
            get { return ArrayList.ReadOnly(m_Keys); }
        }

        public override ICollection Values
        {
            get
            {
                // Built fresh on each read, so it is a snapshot in key order.
                ArrayList values = new ArrayList();

                foreach (object key in m_Keys)
                {
                    values.Add(base[key]);
                }

                return values;
            }
        }

        public override void Add(object key, object value)
        {
            // The base call runs first so a duplicate key throws before the list gains a second
            // copy.
            base.Add(key, value);
            m_Keys.Add(key);
        }

        public override void Remove(object key)
        {
            base.Remove(key);
            m_Keys.Remove(key);
        }

        public override void Clear()
        {
            base.Clear();
            m_Keys.Clear();
        }

        public override IDictionaryEnumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The entries in key order.
        /// </summary>
        private sealed class Enumerator : IDictionaryEnumerator
        {
            private readonly OrderedHashtable m_Table;
            private readonly IEnumerator m_Keys;

            public Enumerator(OrderedHashtable table)
            {
                m_Table = table;
                m_Keys = table.m_Keys.GetEnumerator();
            }

            public object Key
            {
                get { return m_Keys.Current; }
            }

            public object Value
            {
                // Reads through the table, so a value reassigned during enumeration shows its new
                // value.
                get { return m_Table[m_Keys.Current]; }
            }

            public DictionaryEntry Entry
            {
                get { return new DictionaryEntry(Key, Value); }
            }

            public object Current
            {
                get { return Entry; }
            }

            public bool MoveNext()
            {
                return m_Keys.MoveNext();
            }

            public void Reset()
            {
                m_Keys.Reset();
            }
        }
    }
}
