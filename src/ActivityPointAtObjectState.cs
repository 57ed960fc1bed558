/*
 * Points the fairy at a configured transform and plays the state's voice-over; without one it
 * starts the wait timer at once. When the VO finishes, the wait timer runs m_WaitTimeForNoVo
 * seconds and then moves the context to m_StateAfterVOIsDone, but only while this state is still
 * current and m_ChangeStateOnTimerVO is set. An optional pulse hint loops: each time the hint
 * finishes, the pulse timer starts, and when that timer fires the hint is moved and played again.
 * The timers advance only through UpdateState, and StartEndingSequence unhooks them.
 */
using UnityEngine;
using System;

using TelraTia.Voiceovers.VoiceoverResources;

public class ActivityPointAtObjectState : ActivityFtuxState
{
	#region VO
	public const string POINT_AT_OBJECT_STATE_VO = "POINT_AT_OBJECT_STATE_VO";
	#endregion
	#region Fairy
	[Header("Fairy")]
	[SerializeField] protected Transform m_FairyPosition;
	[SerializeField] protected FairyGuideContext.ePointDirection m_PointDirection;
	#endregion
	#region PulseHint
	[Header("PulseHint")]
	[SerializeField] protected bool m_UsePulse = false;
	[SerializeField] protected PulseTapHint m_PulseHint;
	[SerializeField] protected Transform m_PulseHintLocation;
	[SerializeField] protected float m_PulseHintZpositionOffset = 5f;
	#endregion
	#region Timer
	const float PULSE_TIMER = 2.0f;
	#endregion
	
	[TypeSafeEnum(typeof(eStableFtuxStateId))]
	public string m_StateAfterVOIsDone;
	[SerializeField] protected bool m_ChangeStateOnTimerVO = true;
	[SerializeField] protected float m_WaitTimeForNoVo = 2f;
	/// <summary>
	/// Created with zero duration; SetUpState assigns the real start time before anything starts
	/// it.
	/// </summary>
	Timer m_WaitTimer = new Timer(0.0f);
	Timer m_PulseTimer = new Timer(PULSE_TIMER);

	public override void OnBegin ()
	{
		base.OnBegin ();
		
		SetUpState();
	}
	
	public override void UpdateState ()
	{
		base.UpdateState ();
		m_WaitTimer.Update();
		m_PulseTimer.Update();
	}

	public override void StartEndingSequence(System.Action onDone = null)
	{
		m_WaitTimer.Stop();
		// SetUpState subscribes again on every OnBegin, so removing the handler here keeps one
		// subscription per visit.
		m_WaitTimer.m_OnDone -= OnTimerDone;
		m_PulseTimer.m_OnDone -= OnTimerDone;
		
		if (m_PulseHint != null)
		{
			m_PulseHint.OnDoneDelegate-= StartPulseTimer;
			m_PulseTimer.m_OnDone -= PlayPulseHint;
			m_PulseHint.StopHint();
			m_PulseHint.gameObject.SetActive(false);
		}
		
		base.StartEndingSequence(onDone);
	}

	public override void Reset()
	{
		m_WaitTimer.Reset();
		base.Reset();
	}

	protected void SetUpState()
	{
		// set up wait timer for after VO
		m_WaitTimer.m_OnDone += OnTimerDone;
		m_WaitTimer.StartTime = m_WaitTimeForNoVo;
		m_WaitTimer.IsHandlingPauseManager = true;
		
		// play VO
		if (!string.IsNullOrEmpty(m_VOName))
		{
			PlayVo();
		}
		else
		{
			m_WaitTimer.Start();
		}

		// set up fairy
		m_ActivityFtuxContext.FairyGuide.PlayPointAt(m_FairyPosition.position, m_PointDirection, true);
		
		// set up pulse hint
		if (m_UsePulse && m_PulseHint != null && m_PulseHintLocation != null)
		{
			m_PulseHint.OnDoneDelegate += StartPulseTimer;
			m_PulseTimer.m_OnDone += PlayPulseHint;
			m_PulseTimer.IsHandlingPauseManager = true;
			
			// play pulse hint
			PlayPulseHint();
		}
	}
	
	protected override void OnVoDone(VoiceoverResource resource)
	{
		base.OnVoDone(resource);

		// The VO callback can arrive after the context has moved on, so the timer starts only
		// while this state is current.
		if (m_ActivityFtuxContext.CurrentState == this && m_ChangeStateOnTimerVO)
		{
			m_WaitTimer.Start();
		}
	}

	void OnTimerDone()
	{
		// just in case - make sure we are still in this state to go to the next state
		if (m_ActivityFtuxContext.CurrentState == this && m_ChangeStateOnTimerVO)
		{
			m_ActivityFtuxContext.SetCurrentState(m_StateAfterVOIsDone);
		}
	}
	
	void StartPulseTimer()
	{
		m_PulseTimer.Start();
	}
	
	void PlayPulseHint()
	{
		// The hint moves toward the camera along -Z by the offset; for example, a location at z 0
		// with the default offset 5 puts it at z -5.
		m_PulseHint.transform.position = m_PulseHintLocation.position - (Vector3.forward * m_PulseHintZpositionOffset);
		m_PulseHint.StartHint();
	}
}
