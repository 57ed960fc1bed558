/// <summary>
/// PayoffState used to send users that finished the game back to main menu.
/// </summary>
public class StoryModeSuccessLoadMainMenuState : StoryModeSuccessPayoffState
{
    #region Fields

    private const string GO_TO_MAIN_MENU_ACTION = "GO_TO_MAIN_MENU";
    
    #endregion
    #region Payoff State

    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
        
        // The menu switch waits for the fade to white to finish, so it happens behind a white
        // screen.
        m_PayoffContext.FadeToWhite(OnFadeToWhiteComplete);
    }
    
    /// <summary>
    /// Called when the payoff state is resumed after an anchored state.
    /// </summary>
    public override void ResumeState()
    {
        base.ResumeState();
        
        // This state completes only after the fade back from white finishes, so the scoreboard
        // never begins while the screen is white.
        m_PayoffContext.FadeFromWhite(OnFadeFromWhiteComplete);
    }
    
    /// <summary>
    /// Gets the next state in the sequence.
    /// </summary>
    /// <returns>Id of the next state.</returns>
    public override string GetNextStateId()
    {
        return eStoryModeSuccessPayoffStateId.SCOREBOARD_STATE;
    }

    #endregion
    #region Behaviors
    
    /// <summary>
    /// Callback triggered when the fade to white has completed, triggers the go to main menu action.
    /// </summary>
    private void OnFadeToWhiteComplete()
    {
        FlowManager.Instance.TriggerAction(GO_TO_MAIN_MENU_ACTION);
    }
    
    /// <summary>
    /// Callback triggered when the fade from white has completed, set IsDone to true.
    /// </summary>
    private void OnFadeFromWhiteComplete()
    {
        m_IsDone = true;
    }
    
        #endregion
}
