/*
 * Waits until the player slides, flies or jumps, then moves to the matching serialized state id.
 */
using UnityEngine;

public class RideCameraSlidingCheckState : RideCameraState
{
    [Header("Available States")]
    [SerializeField] [TypeSafeEnum(typeof(eCameraStateId))] protected string m_SlidingStateId;
    [SerializeField] [TypeSafeEnum(typeof(eCameraStateId))] protected string m_FlyingStateId;
    
    public override void UpdateState()
    {
        base.UpdateState();

        // Sliding wins over flying or jumping when both are true.
        if (m_CameraContext.Player.IsSliding)
        {
            m_NextStateID = m_SlidingStateId;
            m_IsDone = true;
        }
        else if (m_CameraContext.Player.IsFlying || m_CameraContext.Player.IsJumping)
        {
            m_NextStateID = m_FlyingStateId;
            m_IsDone = true;
        }
    }
}
