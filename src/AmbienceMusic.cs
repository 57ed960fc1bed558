/*
 * Plays a looping ambience sound for the current biome and time of day, using one serialized
 * biome-keyed table of clips for day and one for night. Initialize stores a weather id, and
 * UpdateAmbienceSFX does nothing until that id is non-empty. Each update compares the given time
 * of day and FrameUpdateVariables.CurrentBiomeId with the values last seen, and acts only when one
 * has changed. It then starts the matching clips through AudioManager under a tag built from day
 * or night, biome and weather. That tag is kept in m_CurrentSFXTag, and every stop acts on it.
 */
using System;
using UnityEngine;
using static CustomSerializableDictionary;

[Serializable]
public class AmbienceMusic
{
	#region Serialized Classes
	[Serializable]
	public class AmbienceMusicClips
	{
		public AudioClip StartClip;
		public AudioClip LoopClip;
		public AudioClip EndClip;
	}
	#endregion

	#region Variables
	/// <summary>
	/// Joins the day or night word, the biome and the weather id with no separator between the last
	/// two parts.
	/// </summary>
	private const string AMBIENCE_MUSIC_FORMAT = "{0}Ambience{1}{2}";
	private const string DAY_STRING = "Day";
	private const string NIGHT_STRING = "Night";

	[SerializeField]
	private StringAmbienceMusicClipsDictionary m_DayAmbienceMusic;
	[SerializeField]
	private StringAmbienceMusicClipsDictionary m_NightAmbienceMusic;

    /// <summary>
    /// Both trackers start at fixed defaults, DESERT and the time-of-day enum's default value. A
    /// first update that matches both counts as no change and plays nothing.
    /// </summary>
    private eBiomeId m_CurrentBiomeId = eBiomeId.DESERT;

	private DayCycleController.eTimeOfDay m_CurrentTimeOfDay;
	private string m_CurrentSFXTag;
	private string m_WeatherId;
	#endregion

	#region Initializers
	public void Initialize(string weatherId)
	{
		m_WeatherId = weatherId;
	}
	#endregion

	#region Update Methods
	public void UpdateAmbienceSFX(DayCycleController.eTimeOfDay timeOfDay)
	{
		if(!string.IsNullOrEmpty(m_WeatherId))
		{
			// The stored values are updated even when neither table has an entry for the biome. A
			// missing entry is therefore not retried until the time of day or the biome changes
			// again.
			if(m_CurrentTimeOfDay != timeOfDay || m_CurrentBiomeId != FrameUpdateVariables.CurrentBiomeId)
			{
				if(timeOfDay == DayCycleController.eTimeOfDay.NIGHT)
				{
					if(m_NightAmbienceMusic.ContainsKey(FrameUpdateVariables.CurrentBiomeId))
					{
						PlaySFX(m_NightAmbienceMusic[FrameUpdateVariables.CurrentBiomeId], timeOfDay, FrameUpdateVariables.CurrentBiomeId);
					}
				}
				else
				{
					if(m_DayAmbienceMusic.ContainsKey(FrameUpdateVariables.CurrentBiomeId))
					{
						PlaySFX(m_DayAmbienceMusic[FrameUpdateVariables.CurrentBiomeId], timeOfDay, FrameUpdateVariables.CurrentBiomeId);
					}
				}

				m_CurrentTimeOfDay = timeOfDay;
                m_CurrentBiomeId = FrameUpdateVariables.CurrentBiomeId;
			}
		}
	}

	/// <summary>
	/// The biome lookups only decide whether a stop is attempted and whether a fade has an end
	/// clip; both stops act on m_CurrentSFXTag. If the current biome has no entry in either table,
	/// nothing is stopped.
	/// </summary>
	public void StopSFX(bool immediate = false)
	{
		if(m_NightAmbienceMusic.ContainsKey(FrameUpdateVariables.CurrentBiomeId))
		{
			StopSFX(m_NightAmbienceMusic[FrameUpdateVariables.CurrentBiomeId], immediate);
		}
		if(m_DayAmbienceMusic.ContainsKey(FrameUpdateVariables.CurrentBiomeId))
		{
			StopSFX(m_DayAmbienceMusic[FrameUpdateVariables.CurrentBiomeId], immediate);
		}
	}
	#endregion
	
	#region Audio
	void PlaySFX(AmbienceMusicClips musicClips, DayCycleController.eTimeOfDay timeOfDay, eBiomeId biomeId)
	{
		if(musicClips != null && !AudioManager.IsInstanceNull)
		{
			var sfx_tag = string.Format(AMBIENCE_MUSIC_FORMAT, timeOfDay == DayCycleController.eTimeOfDay.NIGHT ? NIGHT_STRING : DAY_STRING, biomeId, m_WeatherId);
			// Returning when this exact tag already loops keeps the sound from restarting.
			if(AudioManager.Instance.IsLoopingSFXPlaying(sfx_tag))
			{
				return;
			}

			// Runs before m_CurrentSFXTag is replaced, because the stop acts on the previous
			// loop's tag.
			StopSFX();

			m_CurrentSFXTag = sfx_tag;
			// The last argument tells AudioManager whether the set has no start clip.
			AudioManager.Instance.PlayLoopingSFX(sfx_tag, musicClips.StartClip, musicClips.LoopClip, musicClips.EndClip, 1f, musicClips.StartClip == null);
		}
	}
	/// <summary>
	/// An immediate stop removes the loop outright. Otherwise StopLoopingSFX is called and told
	/// whether the set lacks an end clip.
	/// </summary>
	void StopSFX(AmbienceMusicClips musicClips, bool immediate)
	{
		if(!AudioManager.IsInstanceNull && !string.IsNullOrEmpty(m_CurrentSFXTag) && AudioManager.Instance.IsLoopingSFXPlaying(m_CurrentSFXTag))
		{
			if(immediate)
			{
				AudioManager.Instance.RemoveLoopingSFX(m_CurrentSFXTag);
			}
			else 
			{
				AudioManager.Instance.StopLoopingSFX(m_CurrentSFXTag, musicClips.EndClip == null);
			}
		}
	}
	#endregion
}
