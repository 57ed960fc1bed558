using UnityEngine;

[System.Serializable]
public class EnvironmentColorDataPair : Utilities.SerializableKeyValuePair<DayCycleController.eTimeOfDay, WeatherEffect.EnvrionmentColoration> {}

[System.Serializable]
public class EnvironmentColorDataDictionary : Utilities.EditableSerializableDictionary<DayCycleController.eTimeOfDay, WeatherEffect.EnvrionmentColoration, EnvironmentColorDataPair>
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
				// A duplicate key is shifted by its list index, or further if that is taken, so the entry survives. The result
				// can be an unnamed eTimeOfDay value.
				int shiftedKey = (int)m_KeyValuePairList [i].Key + i;
				while (ContainsKey ((DayCycleController.eTimeOfDay)shiftedKey))
				{
					++shiftedKey;
				}
				Add ((DayCycleController.eTimeOfDay)shiftedKey, m_KeyValuePairList [i].Value);
			}
		}
	}
}
