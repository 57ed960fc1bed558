/*
 * Maps each DayCycleController.eTimeOfDay to FogWeatherEffect.sFogData in a serializable
 * dictionary, and rebuilds the lookup from the serialized pair list whenever it is deserialized.
 */
using UnityEngine;

[System.Serializable]
public class FogDataPair : Utilities.SerializableKeyValuePair<DayCycleController.eTimeOfDay, FogWeatherEffect.sFogData> {}

[System.Serializable]
public class FogDataDictionary : Utilities.EditableSerializableDictionary<DayCycleController.eTimeOfDay, FogWeatherEffect.sFogData, FogDataPair>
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
				// The offset starts at the entry's list index and climbs past taken keys, so a
				// duplicate gets a new key and is not discarded; the new key may have no enum
				// name.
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
