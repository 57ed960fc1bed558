/// <summary>
/// PayoffState that plays the payoff of the run's character on the main menu carousel: its vine
/// flower, its high score, and the endless mode unlock once its last achievement is earned.
/// </summary>
public class StoryModeSuccessScoreboardState : StoryModeSuccessPayoffState
{
    #region PayoffState

    public override void OnBegin()
    {
        base.OnBegin();

        if (FlowManager.Instance.CurrentView is MainMenuView)
        {
            (FlowManager.Instance.CurrentView as MainMenuView).StartPayoff();
        }
        else
        {
            m_IsDone = true;
        }
    }

    /// <summary>
    /// Called by the character's carousel entry once its payoff has played.
    /// </summary>
    public override void ResumeState()
    {
        base.ResumeState();

        m_IsDone = true;
    }

    public override string GetNextStateId()
    {
        return eStoryModeSuccessPayoffStateId.END_STATE;
    }

    #endregion
}
