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
				// A duplicate key is shifted by its list index so the entry survives. The result
				// can be an unnamed eTimeOfDay value.
				Add ((DayCycleController.eTimeOfDay)((int)m_KeyValuePairList [i].Key + i), m_KeyValuePairList [i].Value);
			}
		}
	}
}
