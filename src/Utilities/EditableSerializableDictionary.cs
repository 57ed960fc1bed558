using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// A dictionary edited in the inspector as a list of key/value pairs: the list is what is
    /// serialized, and the dictionary is rebuilt from it after each deserialization.
    /// </summary>
    [Serializable]
    public class EditableSerializableDictionary<TKey, TValue, TPair> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
        where TPair : SerializableKeyValuePair<TKey, TValue>
    {
        [SerializeField]
        protected List<TPair> m_KeyValuePairList = new List<TPair>();

        /// <summary>
        /// The list is the source of truth and is left as edited.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Rebuilds the dictionary from the pair list; a repeated key keeps its first value.
        /// </summary>
        public virtual void OnAfterDeserialize()
        {
            Clear();
            for (int i = 0; i < m_KeyValuePairList.Count; i++)
            {
                if (!ContainsKey(m_KeyValuePairList[i].Key))
                {
                    Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
                }
            }
        }
    }
}
