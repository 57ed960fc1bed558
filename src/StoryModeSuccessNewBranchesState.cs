using UnityEngine;
using TelraTia.Extensions;
using TelraTia.Voiceovers;

/// <summary>
/// PayoffState that transitions to Persimmon Point main menu and triggers branch 
/// reveals and branch unlock VO.
/// </summary>
public class StoryModeSuccessNewBranchesState : StoryModeSuccessPayoffState
{
    public const string NEW_BRANCH_REVEAL_VO = "NEW_BRANCH_REVEAL_VO";
    
    #region Fields

    /// <summary>
    /// Seconds the revealed branches stay on screen before the payoff moves on.
    /// </summary>
    private const float TIMER_TIME = 2.0f;
    
    private Timer m_Timer = new Timer(0f);
    
    #endregion
    #region PayoffState

    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin() 
    {
        base.OnBegin();
        
        m_PayoffContext.FadeFromWhite(OnFadeFromWhiteComplete);
    }
    
    /// <summary>
    /// Updates the payoff state.
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();
        
        // While paused the timer is not advanced, so the reveal delay stretches by the paused
        // time.
        if (PauseManager.Instance.IsPaused)
        {
            return;            
        }
        
        m_Timer.Update();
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
    #region Behaviors

    /// <summary>
    /// Callback triggered when the fade from white has completed, plays the branch reveal VO
    /// and shows the branches.
    /// </summary>
    private void OnFadeFromWhiteComplete()
    {
        // The reveal VO fires whatever the current view is.
        NotifyObservers(VoiceoverEventHandler.BuildParameters(NEW_BRANCH_REVEAL_VO));
        
        // Only TreetopView has branches to show. On any other view the state completes at once
        // with no delay.
        if (FlowManager.Instance.CurrentView is TreetopView)
        {
            (FlowManager.Instance.CurrentView as TreetopView).TreetopController.ShowBranches();
        
            // The callback is set before Start so it is in place when the timer ends.
            m_Timer.m_OnDone = OnTimerDone;
            m_Timer.Start(TIMER_TIME);
        }
        else
        {
            OnTimerDone();
        }
    }

    /// <summary>
    /// Handles setting is done to true when the timer is complete.
    /// </summary>
    private void OnTimerDone()
    {
        m_IsDone = true;
    }
    
    #endregion
}
