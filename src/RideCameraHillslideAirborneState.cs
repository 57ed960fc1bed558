/*
 * Camera state that waits until the player is neither jumping nor flying, then moves to the
 * hillslide check state.
 */
using UnityEngine;

public class RideCameraHillslideAirborneState : RideCameraState
{
    public override void UpdateState()
    {
        base.UpdateState();

        if (!m_CameraContext.Player.IsJumping && !m_CameraContext.Player.IsFlying)
        {
            m_NextStateID = eCameraStateId.HILLSLIDE_CHECK_STATE;
            m_IsDone = true;
        }
    }
}
