/*
 * Runs the brush activity's context and state. From StableView the context acts only on
 * return-from-purchase and purchase. Activity-complete records telemetry, plays the current
 * state's VO, ends the state, saves completion, resets the parent and deactivates; other ids
 * become the state. The brush state plays the brush animation over and over: whenever the fairy is
 * idle and the game is not paused, a 0.2-second timer starts and then brushes again.
 */
using System;
using UnityEngine;

// - ActivityBrushFtuxContext -
public class ActivityBrushFtuxContext : ActivityFtuxContext
{
	public override void OnNotify(ISubject subject, object args)
	{
		if (args is eStableFtuxStateId && m_isActive)
		{
			m_CurrentGameState = (eStableFtuxStateId)args;
			if (subject is StableView)
			{
				if (m_CurrentGameState == eStableFtuxStateId.RETURN_FROM_PURCHASE_NO_ITEM)
				{
					SetCurrentState(m_PreviousStateId);
				}
				else if (m_CurrentGameState == eStableFtuxStateId.PURCHASE_ITEM)
				{
					SetCurrentState((string)m_CurrentGameState);
				}
			}
			else if (m_CurrentGameState == eStableFtuxStateId.ACTIVITY_COMPLETE)
			{
				Telemetry.StableFTUX_Completed(name.Replace("Context", string.Empty));
				(m_CurrentState as ActivityFtuxState).PlayVo();
				SetCurrentState(null);
				SaveManager.Instance.BrushFtuxComplete = true;
				(m_FtuxContext.CurrentState as StableFtuxState).SetStableContextToNoneState();
				m_isActive = false;
			}
			else
			{
				SetCurrentState((string)m_CurrentGameState);
			}
		}
	}
}

// - ActivityBrushFtuxState -
public class ActivityBrushFtuxState : ActivityFtuxState
{
	#region Brush
	[SerializeField] protected Transform m_BrushAnimationLocation;
	#endregion

	#region Timer
	const float WAIT_TIME = 0.2f;
	Timer m_WaitTimer = new Timer(WAIT_TIME);
	#endregion
	
	// - OnBegin -
	public override void OnBegin()
	{
		// Added on each OnBegin and removed in StartEndingSequence, which keeps one subscription
		// per visit.
		m_WaitTimer.m_OnDone += OnWaitTimerDone;
		m_WaitTimer.IsHandlingPauseManager = true;
		BrushCharacter();
		base.OnBegin ();
	}

	public override void UpdateState()
	{
		m_WaitTimer.Update();

		// The IsStarted check stops the timer from being restarted every frame while the fairy
		// stays idle.
		if (!PauseManager.Instance.IsPaused && !m_ActivityFtuxContext.FairyGuide.IsPlaying && !m_WaitTimer.IsStarted)
		{
			m_WaitTimer.Start();
		}

		base.UpdateState ();
	}

	public override void StartEndingSequence(Action onDone)
	{
		base.StartEndingSequence(onDone);
		m_WaitTimer.Stop();
		m_WaitTimer.m_OnDone -= OnWaitTimerDone;
	}

	protected void OnWaitTimerDone()
	{
		BrushCharacter();
	}

	#region Brush
	protected void BrushCharacter()
	{
		m_ActivityFtuxContext.FairyGuide.PlayBrushCharacter(m_BrushAnimationLocation.position, true);
	}
	#endregion
}
