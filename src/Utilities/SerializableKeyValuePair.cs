/*
 * Stores one key and value in serialized private fields with read-write properties;
 * EditableSerializableDictionary keeps a list of these and rebuilds its entries from it.
 */
using System;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// One entry of an inspector-editable dictionary.
    /// </summary>
    [Serializable]
    public class SerializableKeyValuePair<TKey, TValue>
    {
        /// <summary>
        /// SerializeField lets Unity save and edit this private field.
        /// </summary>
        [SerializeField]
        private TKey m_Key;
        [SerializeField]
        private TValue m_Value;

        public TKey Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }

        public TValue Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
    }
}
