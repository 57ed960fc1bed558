using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// PayoffState that plays the final payoff once the whole game has been completed.
/// </summary>
public class StoryModeSuccessPayoffGameCompleteState : StoryModeSuccessPayoffState
{
    #region Fields

    public const string EVENT_GAME_COMPLETE = "EventGameComplete";
    
    #endregion
    #region PayoffState
    
    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
        
        // The final payoff visuals play only on TreetopView.
        if (FlowManager.Instance.CurrentView is TreetopView)
        {
            (FlowManager.Instance.CurrentView as TreetopView).StartFinalPayoff();
        }
            
        // The completion callback casts CurrentView to TreetopView without checking, so that view
        // must still be current when the VO ends.
        NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_GAME_COMPLETE, null, null, resource => OnPayoffVOComplete()));
        
        // Touches stay off until the VO callback turns them back on.
        TouchManager.Instance.IsHandlingTouches = false;
    }
    
    /// <summary>
    /// Called when the payoff state is resumed after an anchored state.
    /// </summary>
    public override void ResumeState()
    {
        base.ResumeState();
        
        m_IsDone = true;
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
    /// Callback for when the message has been played.
    /// </summary>
    private void OnPayoffVOComplete()
    {
        TouchManager.Instance.IsHandlingTouches = true;
        
        ((TreetopView)FlowManager.Instance.CurrentView).StartBranchCompletePayoff();
        ((TreetopView)FlowManager.Instance.CurrentView).MoveFairyBackOnScreen();
        
        AudioManager.Instance.PlayMainMenuMusic();
    }
    
    #endregion
}
