using UnityEngine;

/// <summary>
/// The petal goal is reached: the run ends (results recorded) and the successful run payoff
/// starts, while the rider breaks away at top speed.
/// </summary>
public class PlayerSuccessfulRunState : PlayerState
{
    public override ePlayerStateId Id { get { return ePlayerStateId.SUCCESSFULRUN_STATE; } }

    public override void OnBegin()
    {
        base.OnBegin();

        m_PlayerContext.EnableInput(false);
        m_PlayerContext.StopPowerup();
        m_PlayerContext.EndRun(true);
    }

    public override void UpdateState()
    {
        base.UpdateState();

        FrameUpdateVariables.SpeedUp(m_PlayerContext.Acceleration * Time.deltaTime);
    }
}
