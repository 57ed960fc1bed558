using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State machine: holds its states, runs the current one every frame and moves on to the id the
/// state names once it is done. An id that matches no state leaves the context without a state.
/// </summary>
public class Context : SubjectObserver
{
    [SerializeField]
    protected List<State> m_States = new List<State>();

    protected State m_CurrentState;
    protected string m_PreviousStateId;

    public State CurrentState
    {
        get { return m_CurrentState; }
    }

    public string PreviousStateId
    {
        get { return m_PreviousStateId; }
    }

    protected override void Awake()
    {
        base.Awake();

        // States not listed in the inspector are the ones placed under this context (and not
        // under a nested context).
        if (m_States.Count == 0)
        {
            foreach (State state in GetComponentsInChildren<State>(true))
            {
                if (state.GetComponentInParent<Context>() == this)
                {
                    m_States.Add(state);
                }
            }
        }

        foreach (State state in m_States)
        {
            if (state != null)
            {
                state.AssignContext(this);
            }
        }
    }

    protected virtual void Update()
    {
        UpdateCurrentState();
    }

    protected virtual void LateUpdate()
    {
        if (m_CurrentState != null)
        {
            m_CurrentState.LateUpdateState();
        }
    }

    /// <summary>
    /// Ends the current state and begins the one with the given id (none when no state has it).
    /// </summary>
    public virtual void SetCurrentState(string stateId)
    {
        if (m_CurrentState != null)
        {
            State previous = m_CurrentState;
            m_PreviousStateId = previous.StateId;
            m_CurrentState = null;
            previous.OnEnd();
        }

        State next = GetState(stateId);
        m_CurrentState = next;

        if (next != null)
        {
            next.OnBegin();
        }
    }

    protected State GetState(string stateId)
    {
        if (string.IsNullOrEmpty(stateId))
        {
            return null;
        }

        for (int i = 0; i < m_States.Count; i++)
        {
            if (m_States[i] != null && m_States[i].StateId == stateId)
            {
                return m_States[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Runs the current state for one frame, then goes on to its next state if it is done.
    /// </summary>
    protected void UpdateCurrentState()
    {
        State state = m_CurrentState;

        if (state == null)
        {
            return;
        }

        state.UpdateState();

        // The update may already have switched states; only the state that ran is moved on.
        if (state == m_CurrentState && state.IsDone)
        {
            SetCurrentState(state.GetNextStateId());
        }
    }
}
