/*
 * Holds the state machine for one activity tutorial under the stable tutorial context; Initialize
 * attaches it, enters the configured beginning state and marks it active. State changes take two
 * steps: SetCurrentState records the target and asks the running state to play its ending
 * sequence, and only that sequence's completion callback, OnStateDone, looks up and begins the
 * next state.
 */
using System;

using TelraTia.Voiceovers.VoiceoverResources;

using UnityEngine;

public class ActivityFtuxContext : StableFairyGuideContext
{
	[TypeSafeEnum(typeof(eStableFtuxStateId))]
	public string	m_BeginningFtuxStateId;

	protected StableFtuxContext m_FtuxContext;
	protected eStableFtuxStateId m_CurrentGameState;
	protected bool m_isActive;
	protected string m_NextState;


	public StableFtuxContext StableFtuxContext
	{
		get
		{
			return m_FtuxContext;
		}
	}

	public eStableFtuxStateId CurrentGameState
	{
		get
		{
			return m_CurrentGameState;
		}
	}

	public bool isActive
	{
		get
		{
			return m_isActive;
		}
		set
		{
			m_isActive = value;
		}
	}

	public void Initialize ( StableFtuxContext context)
	{
		m_FtuxContext = context;
		SetCurrentState ( m_BeginningFtuxStateId);
		m_isActive = true;
		Telemetry.StableFTUX_Started(name.Replace("Context", string.Empty));
	}

	public override void SetCurrentState(string stateId)
	{
		// Asking for the state already running does nothing; a request made while no state runs
		// always goes through.
		if (m_CurrentState != null && stateId == m_CurrentState.StateId)
		{
			return;
		}

		m_NextState = stateId;

		if (m_CurrentState != null)
		{
			m_PreviousStateId = m_CurrentState.StateId;
			(m_CurrentState as ActivityFtuxState).StartEndingSequence(OnStateDone);

		}
		else
		{
			// With no running state there is nothing to fade out, so the target begins at once.
			OnStateDone();
		}
	}

	public void Reset()
	{
		for (int state = 0; state < m_States.Count; state ++)
		{
            (m_States[state] as ActivityFtuxState).Reset();
		}
	}

	/* - On Event - */
	void OnStateDone()
	{
		// Passing null here is how callers end the activity; if GetState returns nothing, no state
		// begins.
		m_CurrentState = GetState(m_NextState);


		if (m_CurrentState != null)
		{
			m_CurrentState.OnBegin();
		}
	}
}
