/*
 * Base state for activity tutorials. It takes its id from a serialized enum string, finds its
 * owning activity context in Start, ends by fading the fairy out before running the completion
 * callback, and requests voice-overs by notifying observers. The second class hides the fairy
 * while active and shows it again when ending.
 */
using System;

using TelraTia.Voiceovers.VoiceoverResources;

using UnityEngine;

// - ActivityFTUXState -
public class ActivityFtuxState : State
{
	[TypeSafeEnum(typeof(eStableFtuxStateId))]
	public string m_StableFtuxStateId;

	// - VoiceOver -
	[Header("VO")]
	[SerializeField] protected string m_VOName;
	[SerializeField] bool m_PlayVOOnce;
	[SerializeField] protected string m_VoString;
	[SerializeField] protected bool m_WaitForVoToEndFtux;
	protected ActivityFtuxContext m_ActivityFtuxContext;
	bool m_HasHeardVO;

	protected void Awake()
	{
		// StateId comes from the serialized id, so it must match the ids the context passes to
		// SetCurrentState.
		StateId = m_StableFtuxStateId;
	}
	
	// - Start -
	protected override void Start ()
	{
		base.Start ();
		
		m_ActivityFtuxContext = m_CurrentContext as ActivityFtuxContext;
	}

	public virtual void StartEndingSequence(Action onDone = null)
	{
		if (m_ActivityFtuxContext.FairyGuide != null)
		{
			// The callback is handed to the fade, so the next state begins only after the
			// fade-out; with no fairy it runs at once.
			m_ActivityFtuxContext.FairyGuide.FairyGuideFadeOut(onDone, true);
		}
		else if (onDone != null)
		{
			onDone();
		}
	}

	public virtual void Reset()
	{

	}

	public virtual void PlayVo()
	{
		if (!string.IsNullOrEmpty(m_VoString))
		{
			if (m_WaitForVoToEndFtux && (!m_PlayVOOnce || !m_HasHeardVO))
			{
				// The flag is raised only when the line will play; it is cleared
				// only in OnVoDone.
				WaitForVoToEndFtux();
			}
			// With m_PlayVOOnce set, the line plays on the first call only; otherwise it plays on
			// every call.
			if (!m_PlayVOOnce || !m_HasHeardVO)
			{
				m_HasHeardVO = true;
				// OnVoDone is the completion callback, so overrides must call base to clear the
				// wait flag.
				NotifyObservers(VoiceoverEventHandler.BuildParameters(m_VoString, m_VOName, null, OnVoDone));
			}
		}

	}

	protected virtual void SetNextState()
	{

	}

	protected void WaitForVoToEndFtux()
	{
		m_ActivityFtuxContext.StableFtuxContext.WaitingForLastVo = true;
	}

	protected void OnVoToEndFtuxFinished()
	{
		m_ActivityFtuxContext.StableFtuxContext.WaitingForLastVo = false;
	}

	protected virtual void OnVoDone(VoiceoverResource vo)
	{
		OnVoToEndFtuxFinished();
	}
}

// - ActivityMoveFairyOffScreenState -
public class ActivityMoveFairyOffScreenState : ActivityFtuxState
{
	public override void OnBegin ()
	{
		base.OnBegin ();
		
		// move Fairy off screen
		m_ActivityFtuxContext.FairyGuide.StopHint (null, true);
		m_ActivityFtuxContext.FairyGuide.EnableFairyBody (false);
	}

	public override void StartEndingSequence(Action onDone = null)
	{
		// The body is shown again before the inherited fade-out runs.
		m_ActivityFtuxContext.FairyGuide.EnableFairyBody(true);
		base.StartEndingSequence(onDone);
	}
}
