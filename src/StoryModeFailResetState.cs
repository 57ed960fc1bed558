using System.Collections.Generic;

/// <summary>
/// Payoff state of a failed run that restarts the ride with the same character; the payoff ends
/// once the new ride scene hands control back.
/// </summary>
public class StoryModeFailResetState : StoryModeFailPayoffState
{
    private const string RESET_GAME_SCENE_ACTION = "RESET_GAME_SCENE";

    public override void OnBegin()
    {
        base.OnBegin();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(GameSceneView.PARAM_KEY_RIDE_DEFINITION, RideDefinition.CreateRide(m_PayoffContext.CurrentRide, true));

        FlowManager.Instance.TriggerAction(RESET_GAME_SCENE_ACTION, parameters);
    }

    /// <summary>
    /// The new ride scene resumes the payoff when it loads.
    /// </summary>
    public override void ResumeState()
    {
        base.ResumeState();

        m_IsDone = true;
    }

    public override string GetNextStateId()
    {
        return eStoryModeFailPayoffStateId.END_STATE;
    }
}
