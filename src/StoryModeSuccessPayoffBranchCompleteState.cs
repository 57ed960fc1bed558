using UnityEngine;

/// <summary>
/// PayoffState that plays the branch complete payoff on the treetop view.
/// </summary>
public class StoryModeSuccessPayoffBranchCompleteState : StoryModeSuccessPayoffState
{
    #region Fields

    /// <summary>
    /// Seconds allowed for the branch complete payoff before moving on.
    /// </summary>
    private const float TIMER_TIME = 3.5f;
    
    private Timer m_Timer = new Timer(0f);

    #endregion
    #region PayoffState

    /// <summary>
    /// Updates the payoff state.
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();
        
        // Pausing freezes the timer, so the 3.5 s counts only unpaused time.
        if (PauseManager.Instance.IsPaused)
        {
            return;            
        }
        
        m_Timer.Update();
    }
    
    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
        
        // The timer starts even when the view is not TreetopView, so this state always waits 3.5
        // s.
        if (FlowManager.Instance.CurrentView is TreetopView)
        {
            (FlowManager.Instance.CurrentView as TreetopView).StartBranchCompletePayoff();
        }
        
        m_Timer.m_OnDone = OnTimerDone;
        m_Timer.Start(TIMER_TIME);
    }
    
    /// <summary>
    /// Gets the next state in the sequence.
    /// </summary>
    /// <returns>Id of the next state.</returns>
    public override string GetNextStateId()
    {
        return eStoryModeSuccessPayoffStateId.TRANSITION_TO_CAROUSEL_STATE;
    }

    #endregion
    #region Behavior

    /// <summary>
    /// Sets IsDone to true when the timer is complete.
    /// </summary>
    private void OnTimerDone()
    {
        m_IsDone = true;
    }

    #endregion
}
