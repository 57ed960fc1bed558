/*
 * Keeps one float per DayCycleController.eTimeOfDay in a serializable dictionary, and rebuilds the
 * lookup from the stored pair list after deserialization.
 */
using UnityEngine;

[System.Serializable]
public class FloatDataPair : Utilities.SerializableKeyValuePair<DayCycleController.eTimeOfDay, float> {}

[System.Serializable]
public class FloatDataDictionary : Utilities.EditableSerializableDictionary<DayCycleController.eTimeOfDay, float, FloatDataPair>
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
				// Duplicates are kept by shifting: key plus list index, then plus one until
				// unused, so a key 0 repeated at index 3 becomes 3, or 4 if 3 exists.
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
