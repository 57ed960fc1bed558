/*
 * Plays a biome's ambient particle systems only while both the current weather and the time of day
 * are in this component's allow-lists. Initialize subscribes once to the WeatherController's
 * weather and time-of-day delegates, stops any previous biome's particles and selects the list for
 * the new biome, snapping its emission on or off at once. Later changes arrive through the
 * delegates and start a fade, which UpdateParticles advances on each call until the fade value
 * reaches 1. The tiered optimization calls scale every biome's particle caps down, and only the
 * first such call takes effect.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class AmbienceController : MonoBehaviour, ITieredOptimization
{
	private const float MID_MAX_PARTICLE_MODIFIER = 0.8f;
	private const float LOW_MAX_PARTICLE_MODIFIER = 0.2f;

	#region Serialized Data
	[Serializable]
	public class BiomeParticlePair : Utilities.SerializableKeyValuePair<string, List<ParticleSystemController>> {}
	[Serializable]
	public class DictionaryOfBiomeParticles : Utilities.EditableSerializableDictionary<string, List<ParticleSystemController>, BiomeParticlePair>
	{
		/// <summary>
		/// Rebuilds the dictionary from the serialized pair list; a repeated key gets a number
		/// appended instead of throwing, starting at its list index and counting up until the key
		/// is free, so a second "Forest" at index 3 becomes "Forest3", or "Forest4" if that is
		/// taken.
		/// </summary>
		public override void OnAfterDeserialize()
		{
			Clear();
			for(int i = 0; i < m_KeyValuePairList.Count; i++)
			{
				if (!ContainsKey(m_KeyValuePairList[i].Key))
					Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
				else
				{
					int offset = i;
					while (ContainsKey(m_KeyValuePairList[i].Key + offset))
						++offset;
					Add(m_KeyValuePairList[i].Key + offset, m_KeyValuePairList[i].Value);
				}
			}
		}
	}

	[SerializeField] private DictionaryOfBiomeParticles m_BiomeParticles				= new DictionaryOfBiomeParticles();
	[TypeSafeEnum(typeof(eWeatherId))]
	[SerializeField] private List<string> m_AllowableWeathers							= new List<string>();
	[SerializeField] private List<DayCycleController.eTimeOfDay> m_AllowableTimesOfDay	= new List<DayCycleController.eTimeOfDay>();
	[SerializeField] private float m_EmissionFadeTime = 5.0f;
	#endregion

	private List<ParticleSystemController> m_CurrentAmbience;
	private WeatherController m_WeatherController;
	/// <summary>
	/// Fade progress from 0 to 1; starting at 1 means no fade runs until a state change resets it
	/// to 0.
	/// </summary>
	private float m_CurrentFadeTime	= 1.0f;
	private bool m_IsValidWeather;
	private bool m_IsValidTimeOfDay;
	private bool m_IsPlaying;
	private bool m_IsInitialized;

	#region Unity Functions
	private void OnDestroy()
	{
		if (m_WeatherController != null)
		{
			m_WeatherController.m_OnWeatherChangedDelegate -= OnWeatherChanged;
			m_WeatherController.m_OnTimeOfDayChangedDelegate -= OnTimeOfDayChanged;
		}
	}
	#endregion Unity Functions

	public void Initialize(string biomeId, WeatherController weatherController)
	{
		// Subscribes only on the first call, so repeated Initialize calls for new biomes don't add
		// the handlers again; OnDestroy removes them.
		if (m_WeatherController == null)
		{
			m_WeatherController = weatherController;
			m_WeatherController.m_OnWeatherChangedDelegate += OnWeatherChanged;
			m_WeatherController.m_OnTimeOfDayChangedDelegate += OnTimeOfDayChanged;
		}

		m_IsValidTimeOfDay = m_AllowableTimesOfDay.Contains(m_WeatherController.TimeOfDay);
		m_IsValidWeather = m_AllowableWeathers.Contains(m_WeatherController.CurrentWeatherId.ToString());

		// Stops and clears the previous biome's systems so their particles don't linger into the
		// new biome.
		if (m_CurrentAmbience != null)
		{
			for(int i = 0; i < m_CurrentAmbience.Count; i++)
			{
				m_CurrentAmbience[i].ParticleSystem.Stop();
				m_CurrentAmbience[i].ParticleSystem.Clear();
			}
			m_CurrentAmbience = null;
		}

		string id = biomeId.ToString();

		// With no entry or an empty list for the biome, m_CurrentAmbience stays null and the
		// update and state methods do nothing.
		if (m_BiomeParticles.ContainsKey(id) && m_BiomeParticles[id].Count > 0)
		{
			m_CurrentAmbience = m_BiomeParticles[biomeId];
			SetCurrentAmbienceState(m_IsValidWeather && m_IsValidTimeOfDay, true);
		}
	}

	public void UpdateParticles()
	{
		if (m_CurrentAmbience != null && m_CurrentFadeTime < 1)
		{
			// With m_EmissionFadeTime at 5 and 60 frames per second, each call adds about 1/300,
			// so the fade spans about 5 seconds.
			m_CurrentFadeTime += Time.deltaTime / m_EmissionFadeTime;
			for(int i = 0; i < m_CurrentAmbience.Count; i++)
				m_CurrentAmbience[i].LerpEmissionRate(m_CurrentFadeTime);
		}
	}

	private void OnTimeOfDayChanged(DayCycleController.eTimeOfDay currentTime)
	{
		m_IsValidTimeOfDay = m_AllowableTimesOfDay.Contains(currentTime);
		SetCurrentAmbienceState();
	}

	private void OnWeatherChanged(eWeatherId currentWeather)
	{
		m_IsValidWeather = m_AllowableWeathers.Contains(currentWeather.ToString());
		SetCurrentAmbienceState();
	}

	private void SetCurrentAmbienceState()
	{
		SetCurrentAmbienceState(m_IsValidWeather && m_IsValidTimeOfDay);
	}
	private void SetCurrentAmbienceState(bool isPlaying, bool forceImmediate = false)
	{
		if (m_CurrentAmbience != null)
		{
			// Skips a request for the state already held unless forced, so a weather change that
			// keeps the result the same doesn't restart the fade.
			if (m_IsPlaying != isPlaying || forceImmediate)
			{
				m_IsPlaying = isPlaying;
				m_CurrentFadeTime = forceImmediate ? 1.0f : 0.0f;
				for(int i = 0; i < m_CurrentAmbience.Count; i++)
					m_CurrentAmbience[i].SetFadeEmissionRate(isPlaying, forceImmediate);
			}
		}
	}

	#region ITieredOptimization Implementation
	public void HighEndOptimization()
	{
	}

	public void MidEndOptimization()
	{
		ModifyMaxParticleCount(MID_MAX_PARTICLE_MODIFIER);
	}

	public void LowEndOptimization()
	{
		ModifyMaxParticleCount(LOW_MAX_PARTICLE_MODIFIER);
	}
	public virtual void LowEndAndroidOptimization()
	{
		LowEndOptimization();
	}
	#endregion ITieredOptimization Implementation

	private void ModifyMaxParticleCount(float modifier)
	{
		// The flag lets the scaling run only once, so a second tier call can't shrink the caps
		// again; a cap of 1000 particles becomes 800 on the mid tier and 200 on the low tier.
		if (m_IsInitialized == false)
		{
			m_IsInitialized = true;

			foreach(var list in m_BiomeParticles.Values)
			{
				for(int i = 0; i < list.Count; i++)
				{
					var main = list[i].ParticleSystem.main;
					main.maxParticles = Mathf.FloorToInt(main.maxParticles * modifier);
				}
			}
		}
	}
}
