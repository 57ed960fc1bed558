/*
 * Stores FineWeatherEffect.sSkyItemPositions per DayCycleController.eTimeOfDay in a serializable
 * dictionary, and rebuilds the lookup from the serialized pair list after each deserialization.
 */
using UnityEngine;

[System.Serializable]
public class SkyPositionsDataPair : Utilities.SerializableKeyValuePair<DayCycleController.eTimeOfDay, FineWeatherEffect.sSkyItemPositions> {}

[System.Serializable]
public class SkyPositionsDictionary : Utilities.EditableSerializableDictionary<DayCycleController.eTimeOfDay, FineWeatherEffect.sSkyItemPositions, SkyPositionsDataPair>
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
				// Rather than dropping a repeated key, the entry is stored at key plus its list
				// index, stepping up while taken; a repeat of key 1 at index 2 goes to 3.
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
