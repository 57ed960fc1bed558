/// <summary>
/// PayoffState that lets the player collect the daily bonus opened over the treetop; it is done
/// once the bonus popup has closed.
/// </summary>
public class StoryModeSuccessDailyBonusState : StoryModeSuccessPayoffState
{
    #region PayoffState

    /// <summary>
    /// The treetop turned touches off for the payoff; the bonus is collected by a tap.
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();

        TouchManager.Instance.IsHandlingTouches = true;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (FlowManager.Instance.CurrentView is TreetopView)
        {
            m_IsDone = true;
        }
    }

    public override void OnEnd()
    {
        base.OnEnd();

        TouchManager.Instance.IsHandlingTouches = false;
    }

    public override string GetNextStateId()
    {
        return eStoryModeSuccessPayoffStateId.TRANSITION_TO_CAROUSEL_STATE;
    }

    #endregion
}
