/*
 * Waits for the player to fly, jump or fall, then picks the next camera state to match.
 */
using UnityEngine;

public class RideCameraJumpCheckState : RideCameraState
{
    [Header("Jump Check")]
    [TypeSafeEnum(typeof(eCameraStateId))]
    [SerializeField] private string m_StateIfJump;
    [TypeSafeEnum(typeof(eCameraStateId))]
    [SerializeField] private string m_StateIfFall;

    public override void UpdateState()
    {
        base.UpdateState();

        // Flying is checked first and always returns to the base state, so a player who is both
        // flying and jumping never takes m_StateIfJump.
        if (m_CameraContext.Player.IsFlying)
        {
            m_NextStateID = eCameraStateId.BASE_STATE;
            m_IsDone = true;
        }
        else if (m_CameraContext.Player.IsJumping)
        {
            m_NextStateID = m_StateIfJump;
            m_IsDone = true;
        }
        else if (m_CameraContext.Player.IsFalling)
        {
            m_NextStateID = m_StateIfFall;
            m_IsDone = true;
        }
    }
}
