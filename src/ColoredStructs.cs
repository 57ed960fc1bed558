/*
 * Stores one Color for each DayCycleController.eTimeOfDay in a serializable dictionary, and
 * rebuilds the lookup from the serialized pair list after each deserialization.
 */
using UnityEngine;

[System.Serializable]
public class ColorDataPair : Utilities.SerializableKeyValuePair<DayCycleController.eTimeOfDay, Color> {}

[System.Serializable]
public class ColorDataDictionary : Utilities.EditableSerializableDictionary<DayCycleController.eTimeOfDay, Color, ColorDataPair> 
{
	public override void OnAfterDeserialize()
	{
		Clear();

		for (int i = 0; i < m_KeyValuePairList.Count; ++i) 
		{
			if (!ContainsKey (m_KeyValuePairList [i].Key))
			{
				Add (m_KeyValuePairList [i].Key, m_KeyValuePairList [i].Value);
			}
			else
			{
				// A repeated key is moved by its list index and then upward until free, so no
				// entry is dropped; a second key 2 at index 1 lands on 3 if that is free.
				int offset = i;
				while (ContainsKey ((DayCycleController.eTimeOfDay)((int)m_KeyValuePairList [i].Key + offset)))
				{
					++offset;
				}
				Add ((DayCycleController.eTimeOfDay)((int)m_KeyValuePairList [i].Key + offset), m_KeyValuePairList [i].Value);
			}
		}
	}
}
