/// <summary>
/// PayoffState that leaves the treetop for the main menu carousel through the treetop's own
/// transition (its evolution first, when it has one). A daily bonus that is ready is given first.
/// </summary>
public class StoryModeSuccessTransitionToCarouselState : StoryModeSuccessPayoffState
{
    #region PayoffState

    public override void OnBegin()
    {
        base.OnBegin();

        m_NextStateID = eStoryModeSuccessPayoffStateId.SCOREBOARD_STATE;

        TreetopView treetopView = FlowManager.Instance.CurrentView as TreetopView;

        if (treetopView == null)
        {
            m_IsDone = true;
        }
        // Right after the bonus the treetop's lock still reads open until it hears the time again,
        // so the bonus is not offered twice.
        else if (m_PayoffContext.PreviousStateId != eStoryModeSuccessPayoffStateId.DAILY_BONUS_STATE
                 && SaveManager.Instance.HasCompletedNewFtux && treetopView.IsRewardReady)
        {
            m_NextStateID = eStoryModeSuccessPayoffStateId.LOAD_TREETOP_DAILY_BONUS_STATE;
            m_IsDone = true;
        }
        else
        {
            treetopView.TriggerEvolution();
        }
    }

    /// <summary>
    /// Called by the main menu once it is open.
    /// </summary>
    public override void ResumeState()
    {
        base.ResumeState();

        m_IsDone = true;
    }

    public override string GetNextStateId()
    {
        return m_NextStateID;
    }

    #endregion
}
