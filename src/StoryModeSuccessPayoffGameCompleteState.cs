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
            
        // The completion callback drives TreetopView only if that view is still current
        // when the VO ends.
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
        
        TreetopView treetopView = FlowManager.Instance.CurrentView as TreetopView;
        if (treetopView != null)
        {
            treetopView.StartBranchCompletePayoff();
            treetopView.MoveFairyBackOnScreen();
        }
        
        AudioManager.Instance.PlayMainMenuMusic();
    }
    
    #endregion
}
