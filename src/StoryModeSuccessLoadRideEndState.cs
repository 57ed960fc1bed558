/// <summary>
/// PayoffState that leaves the ride for the ride end screen behind a fade to white, then plays the
/// victory pose there. It is done once the ride end has shown the rewards.
/// </summary>
public class StoryModeSuccessLoadRideEndState : StoryModeSuccessPayoffState
{
    #region Fields

    private const string GO_TO_RIDE_END_ACTION = "GO_TO_RIDE_END";

    /// <summary>
    /// The ride end resumes the payoff twice: once loaded, and once its rewards are shown.
    /// </summary>
    private int m_ResumeIndex = 0;

    #endregion
    #region PayoffState

    /// <summary>
    /// Fades to white, then opens the ride end.
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();

        m_ResumeIndex = 0;
        m_PayoffContext.FadeToWhite(OnFadeToWhiteComplete);
    }

    /// <summary>
    /// Called by the ride end when it is loaded, then when it has shown the rewards.
    /// </summary>
    public override void ResumeState()
    {
        base.ResumeState();

        m_ResumeIndex += 1;

        if (m_ResumeIndex == 1)
        {
            m_PayoffContext.FadeFromWhite(OnFadeFromWhiteComplete);
        }
        else
        {
            m_IsDone = true;
        }
    }

    /// <summary>
    /// The treetop payoff follows when the run completed an achievement.
    /// </summary>
    public override string GetNextStateId()
    {
        if (m_PayoffContext.Achievement != null)
        {
            return eStoryModeSuccessPayoffStateId.LOAD_TREETOP_STATE;
        }

        return eStoryModeSuccessPayoffStateId.LOAD_MAIN_MENU_STATE;
    }

    #endregion
    #region Behaviors

    private void OnFadeToWhiteComplete()
    {
        FlowManager.Instance.TriggerAction(GO_TO_RIDE_END_ACTION);
    }

    private void OnFadeFromWhiteComplete()
    {
        if (FlowManager.Instance.CurrentView is RideEndView)
        {
            (FlowManager.Instance.CurrentView as RideEndView).StartVictoryPoseSequence();
        }
    }

    #endregion
}
