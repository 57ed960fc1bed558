using System.Collections.Generic;
using UnityEngine;

/// <summary>Context that contains the states showing the what armours the player has equipped and the enhancements those armour parts
/// provide - is played before the player starts a ride.</summary>
public class RideIntroContext : Context
{
	private const float OVERLAY_TARGET_ALPHA = 0.5f;
	private const float OVERLAY_FADE_TIME = 0.5f;

    private const int STARTOFRUN_ENHANCEMENT_VO_MAX = 2;

	private System.Action m_OnComplete;

	[SerializeField]
	private WidescreenBars m_WideScreenBars;

	private CharacterData m_CharacterData;
	private int m_CurrentEnhancementIndex;

	private List<eArmourId.eEnhancement> m_ShownEnhancements = new List<eArmourId.eEnhancement>();

    /// <summary>Property to access the enhancements on the character.</summary>
    public List<eArmourId.eEnhancement> AllEnhancements { get { return m_CharacterData.Enhancements; } }

	/// <summary>Gets the wide screen black bars.</summary>
	public WidescreenBars WideScreenBars
	{
		get
		{
			return m_WideScreenBars;
		}
	}

	/// <summary>Initialize intro with CharacterData instance</summary>
	/// <param name="characterData">Character data.</param>
	public void Initialize(CharacterData characterData)
	{
		m_CharacterData = characterData;
	}

    /// <summary>Starts the intro context and triggers the callback when the context is completed</summary>
    /// <param name="isFtux">Is the player currently in the FTUX ride?</param>
    /// <param name="onComplete">OnComplete Callback</param>
	public void StartIntro(bool isFtux, System.Action onComplete)
	{
		m_OnComplete = onComplete;

        // With no enhancements, or during the FTUX ride, the bars are skipped and completion fires
        // at once.
        if (m_CharacterData.Enhancements.Count > 0 && isFtux == false)
        {
            SetCurrentState(eRideIntroStateId.SHOW_BLACK_BARS);
        }
        else if (onComplete != null)
        {
            OnIntroDone();
        }
	}

	/// <summary>Gets the next enhancement state. Return done to end the context.</summary>
	/// <returns>The enhancement state identifier.</returns>
	public string GetNextStateId()
	{
		int nextIndex = m_CurrentEnhancementIndex;

		// Skips enhancements already shown, so duplicates in the list produce one state each.
		while (nextIndex < m_CharacterData.Enhancements.Count)
		{
			nextIndex = m_CurrentEnhancementIndex;
			m_CurrentEnhancementIndex++;

			if (nextIndex < m_CharacterData.Enhancements.Count && !m_ShownEnhancements.Contains(m_CharacterData.Enhancements[nextIndex]))
			{
				m_ShownEnhancements.Add(m_CharacterData.Enhancements[nextIndex]);
				// If no enhancement state matches, this is null, and SetCurrentState then treats
				// the intro as finished.
				string stateId = GetStateIdForEnhancement(m_CharacterData.Enhancements[nextIndex]);
				SetShineSpritesForEnhancement(m_CharacterData.Enhancements[nextIndex]);
				return stateId;
			}
		}

		return eRideIntroStateId.HIDE_BLACK_BARS;
	}

	/// <summary>overriden SetCUrrentState to avoid the intro ending when GetNextStateId returns done</summary>
	/// <param name="stateId">State id.</param>
	public override void SetCurrentState(string stateId)
	{
		base.SetCurrentState(stateId);
		// A null state after the switch is taken as the intro ending.
		if (m_CurrentState == null)
		{
			OnIntroDone();
		}
	}

	/// <summary>Gets the state identifier for intro enhancement state.</summary>
	/// <returns>The state identifier for enhancement.</returns>
	/// <param name="enhancement">Enhancement.</param>
	private string GetStateIdForEnhancement(eArmourId.eEnhancement enhancement)
	{
		for (int i = 0; i < m_States.Count; i++)
		{
			if (m_States[i] is RideIntroEnhancementState && (m_States[i] as RideIntroEnhancementState).Enhancement == enhancement)
			{
				return m_States[i].StateId;
			}
		}
		return null;
	}

    /// <summary>Collects the body parts of the equipped armours that provide the enhancement.</summary>
	private void SetShineSpritesForEnhancement(eArmourId.eEnhancement enhancement)
	{
		List<eBodyPartId> equippedArmoursForEnhancment = new List<eBodyPartId>();

		for (int i = 0; i < m_CharacterData.EquippedArmours.Count; i++)
		{
			if (eArmourId.GetArmourEnhancement(m_CharacterData.EquippedArmours[i]) == enhancement)
			{
				equippedArmoursForEnhancment.Add(eArmourId.GetBodyPart(m_CharacterData.EquippedArmours[i]));
			}
		}
	}

	/// <summary>Callback notifying IntroContext as ended</summary>
	private void OnIntroDone()
	{
		if(m_OnComplete != null)
		{
			m_OnComplete();
			// Cleared after calling so completion fires only once per StartIntro.
			m_OnComplete = null;
		}
	}
}
