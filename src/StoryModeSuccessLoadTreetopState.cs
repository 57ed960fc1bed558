/// <summary>
/// PayoffState that takes the player from the ride end to the treetop behind a fade to white. It
/// is done once the treetop is open and has taken its blurred screenshot.
/// </summary>
public class StoryModeSuccessLoadTreetopState : StoryModeSuccessPayoffState
{
    #region Fields

    private const string GO_TO_TREETOP_ACTION = "GO_TO_TREETOP";

    #endregion
    #region PayoffState

    public override void OnBegin()
    {
        base.OnBegin();

        m_PayoffContext.FadeToWhite(OnFadeToWhiteComplete);
    }

    /// <summary>
    /// Called by the treetop once it is open.
    /// </summary>
    public override void ResumeState()
    {
        base.ResumeState();

        m_IsDone = true;
    }

    /// <summary>
    /// The first ride reveals the treetop's branches; any other run blooms its bud.
    /// </summary>
    public override string GetNextStateId()
    {
        if (m_PayoffContext.IsFtuxPayoff)
        {
            return eStoryModeSuccessPayoffStateId.NEW_BRANCHES_STATE;
        }

        return eStoryModeSuccessPayoffStateId.BUD_BLOOM_STATE;
    }

    #endregion
    #region Behaviors

    private void OnFadeToWhiteComplete()
    {
        FlowManager.Instance.TriggerAction(GO_TO_TREETOP_ACTION);
    }

    #endregion
}
