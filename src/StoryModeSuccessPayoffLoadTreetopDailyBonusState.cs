using UnityEngine;

/// <summary>
/// PayoffState used to send users to the daily bonus or after daily bonus flows.
/// </summary>
public class StoryModeSuccessPayoffLoadTreetopDailyBonusState : StoryModeSuccessPayoffState
{
    #region Fields

    private const string GO_TO_DAILY_BONUS = "GO_TO_DAILY_BONUS";
    
    #endregion
    #region Payoff State

    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
       
        // Closing the bud bloom lets TreetopView become current, which UpdateState waits for.
        if (FlowManager.Instance.CurrentView is BudBloomView)
        {
            FlowManager.Instance.TriggerAction("CLOSE");
        }
    }
    
    /// <summary>
    /// Update method for this state.
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();
        
        // This is checked every update, so the action fires again each frame while TreetopView is
        // still current.
        if (FlowManager.Instance.CurrentView is TreetopView)
        {
            FlowManager.Instance.TriggerAction(GO_TO_DAILY_BONUS);
        }
        else if (FlowManager.Instance.CurrentView is DailyBonusPopupView)
        {
            // The state is done only once the daily bonus popup is actually showing.
            m_IsDone = true;
        }
    }
    
    /// <summary>
    /// Gets the next state in the sequence.
    /// </summary>
    /// <returns>Id of the next state.</returns>
    public override string GetNextStateId()
    {
        return eStoryModeSuccessPayoffStateId.DAILY_BONUS_STATE;
    }

    #endregion
}
