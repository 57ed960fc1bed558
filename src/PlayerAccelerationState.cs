using UnityEngine;

/// <summary>
/// The rider runs: speeds up to the top speed and keeps it.
/// </summary>
public class PlayerAccelerationState : PlayerState
{
    public override ePlayerStateId Id { get { return ePlayerStateId.ACCELERATION_STATE; } }

    public override void UpdateState()
    {
        base.UpdateState();

        FrameUpdateVariables.SpeedUp(m_PlayerContext.Acceleration * Time.deltaTime);
    }
}
