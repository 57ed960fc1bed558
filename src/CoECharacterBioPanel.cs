/*
 * Provides a serializable dictionary from string keys to Vector3 lists that rebuilds itself from
 * its serialized pair list, renaming duplicate keys instead of failing on them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class PositionDataPair : Utilities.SerializableKeyValuePair<string, List<Vector3>> {}

[Serializable]
public class PositionDataDictionary : Utilities.EditableSerializableDictionary<string, List<Vector3>, PositionDataPair> 
{
	// Ensure there is no key conflict error
	public override void OnAfterDeserialize()
	{
		// Clearing first makes the serialized list the only source of entries.
		Clear();
		
		for (int i = 0; i < m_KeyValuePairList.Count; ++i)
		{    	
			if (!ContainsKey(m_KeyValuePairList[i].Key))
				Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
			else
			{
				// A duplicate key gets a number suffix that starts at its list index and rises
				// until unused, e.g. a second "A" at index 3 becomes "A3", or "A4" if "A3" exists.
				int offset = i;
				while (ContainsKey(m_KeyValuePairList[i].Key + offset))
					++offset;
				Add(m_KeyValuePairList[i].Key + offset, m_KeyValuePairList[i].Value);
			}
		}
	}
}
