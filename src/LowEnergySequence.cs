/*
 * Plays a low-energy intro when the character's happiness is at or below a configured threshold.
 * Initialize must run first to set that flag. StartSequence then notifies a voiceover and moves
 * the bars and meter in. The meter's arrival triggers its pulse, and the end of the pulse moves
 * both out and fires the stored callback. When the flag is off, the meter is hidden and the
 * callback runs at once.
 */
using System.Collections;
using TelraTia.Events;
using TelraTia.System;
using UnityEngine;

public class LowEnergySequence : Subject {
	public const string EVENT_LOW_ENERGY = "LowEnergy";
	public const string CONFIG_HAPPINESS = "LowEnergyHappiness";

	[SerializeField]
	private WidescreenBars m_WideScreenBars = null;
	[SerializeField]
	private LowEnergyHappinessMeter m_HappinessMeter;

	private System.Action m_OnComplete;
	private bool m_ActivateLowEnergy;

  public bool ActivateLowEnergy {
    get { return m_ActivateLowEnergy; }
  }

	public void Initialize(eCharacterId characterId, CharacterData characterData) {
    // The threshold defaults to 0 when it is not configured. For example, a threshold of 0.2 and a
    // happiness of 0.15 activates the sequence.
    m_ActivateLowEnergy = characterData.Happiness <= ConfigurationManager.Instance.GetFloatValue (CONFIG_HAPPINESS, 0f);

		if (m_ActivateLowEnergy) {
			m_HappinessMeter.Initialize (characterId);
		} else {
			m_HappinessMeter.gameObject.SetActive(false);
		}
	}

	public void StartSequence(System.Action onDone) {
		if (m_ActivateLowEnergy) {

			// Notify the low energy voiceover
			NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_LOW_ENERGY));
			
			m_OnComplete = onDone;

			// Bars and bar move into view
			m_WideScreenBars.MoveBarsIn();

			MoveMeterIn();

		} else {
			if(onDone != null) {
				onDone();
			}
			m_HappinessMeter.gameObject.SetActive(false);
		}
	}

	private void ActivateBar() {
		m_HappinessMeter.LowEnergyPulse(OnBarDone);
	}

	#region HappinessMeter Move
	private void MoveMeterIn() {
		Hashtable moveArgs = new Hashtable();

		Vector3 target = m_HappinessMeter.transform.position;
		target.x = 0;

		moveArgs.Add("position", target);
		moveArgs.Add("time", 0.5f);
		moveArgs.Add("easetype", iTween.EaseType.linear);
		// iTween calls the completion by method name on the oncompletetarget object, so
		// ActivateBar must stay a method of this component.
		moveArgs.Add("oncomplete", ((System.Action)ActivateBar).Method.Name);
		moveArgs.Add("oncompletetarget", gameObject);

		iTween.MoveTo(m_HappinessMeter.gameObject, moveArgs);
	}

	private void MoveMeterOut() {
		Hashtable moveArgs = new Hashtable();

		Vector3 target = m_HappinessMeter.transform.position;
		target.y += 125f;

		moveArgs.Add("position", target);
		moveArgs.Add("time", 0.5f);
		moveArgs.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(m_HappinessMeter.gameObject, moveArgs);
	}

	private void OnBarDone() {
		m_WideScreenBars.MoveBarsOut(0.5f);

		MoveMeterOut();

		// Run callback
		if(m_OnComplete != null) {
			m_OnComplete();
			// The callback is cleared after it runs, so it fires at most once per StartSequence.
			m_OnComplete = null;
		}
	}

	#endregion
}
