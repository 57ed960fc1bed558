/*
 * Starts the trail effects tied to one character and pauses particles across all trails.
 * StartPayoff starts every trail of the first entry whose character id matches, then stops, so
 * later entries with that id are skipped and an unmatched id does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BranchCompleteVFXController : MonoBehaviour 
{
	[SerializeField]
	private List<BranchVFX> m_BranchFXs;

	public void StartPayoff(eCharacterId characterId)
	{
		for(int i = 0; i < m_BranchFXs.Count; ++i)
		{
			if(m_BranchFXs[i].CharacterId == characterId)
			{
				for(int j = 0; j < m_BranchFXs[i].TrailFXs.Count; ++j)
				{
					m_BranchFXs[i].TrailFXs[j].StartSequence();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Pauses every trail in every entry, whatever its character.
	/// </summary>
	public void PauseParticles()
	{
		for(int i = 0; i < m_BranchFXs.Count; ++i)
		{
			for(int j = 0; j < m_BranchFXs[i].TrailFXs.Count; ++j)
			{
				m_BranchFXs[i].TrailFXs[j].PauseParticles();
			}
		}
	}

	[Serializable]
	private class BranchVFX
	{
		public eCharacterId CharacterId{get{return (eCharacterId)m_CharacterId;}}

		[TypeSafeEnum(typeof(eCharacterId))]
		[SerializeField]
		private string m_CharacterId;
		public List<TrailFX> TrailFXs = new List<TrailFX>();
	}
}
