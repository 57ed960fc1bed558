using UnityEngine;

/// <summary>
/// The run is lost: the rider stops, then the run ends (results recorded, failed run payoff).
/// </summary>
public class PlayerFailedRunState : PlayerState
{
    public override ePlayerStateId Id { get { return ePlayerStateId.FAILEDRUN_STATE; } }

    public override void OnBegin()
    {
        base.OnBegin();

        m_PlayerContext.EnableInput(false);
        m_PlayerContext.StopPowerup();
        m_PlayerContext.CharacterBehaviour.SetFailedRun(true);
    }

    public override void UpdateState()
    {
        base.UpdateState();

        m_PlayerContext.Decelerate(PlayerContext.STOPPING_DECELERATION * Time.deltaTime);

        if (FrameUpdateVariables.Speed <= 0f)
        {
            m_IsDone = true;
        }
    }

    public override string GetNextStateId()
    {
        return ePlayerStateId.GAME_OVER_STATE;
    }
}
