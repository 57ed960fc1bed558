/*
 * Camera state used during respawn. It brakes from the current speed to zero, then asks RideCamera
 * to fade in the black screen. UpdateCamera lowers the speed and moves an expected player position
 * toward the stored target. The overridden UpdateDirection and UpdateTransform frame the camera
 * around that position instead of the live player.
 */
using UnityEngine;

public class RideCameraSlowdownState : RideCameraState
{
    private const float HEIGHT_OFFSET = 0.5f;

    [Header("Slowdown Values")]
    [SerializeField] private float m_SlowdownSpeed = 30f;

    private float m_AdjustedSlowdownSpeed = 30;

    private float m_CurrentSpeed;
    private float m_LaneIndex;

    private Vector3 m_TargetPlayerPosition = Vector3.zero;
    private Vector3 m_ExpectedPlayerPosition = Vector3.zero; //Because the pathpoint is a couple units behind the player, the player position wont be exact

    public override void OnBegin()
    {
        base.OnBegin();
        m_CurrentSpeed = FrameUpdateVariables.Speed;
        // Deceleration is proportional to the entry speed, so the stop always takes BaseMaxSpeed /
        // m_SlowdownSpeed seconds of scaled time. With both set to 30 it takes one second.
        m_AdjustedSlowdownSpeed = m_SlowdownSpeed * FrameUpdateVariables.Speed / m_CameraContext.Player.Context.BaseMaxSpeed;
        m_ExpectedPlayerPosition = m_CameraContext.Player.MovementAnchorPosition;
        m_TargetPlayerPosition = m_CameraContext.SlowDownPlayerPosition;
        m_LaneIndex = m_CameraContext.Player.LanePositionOffset;
        // The target is shifted on x by the player's lane offset, so the camera stops on the
        // player's own lane.
        m_TargetPlayerPosition.x += m_LaneIndex;
        m_LaneIndex = (m_LaneIndex / 2.6f) + 1;
    }

    public override void UpdateCamera()
    {
        if (m_CurrentSpeed > 0f)
        {
            m_CurrentSpeed -= Time.deltaTime * m_AdjustedSlowdownSpeed;
            // Fires the fade once, when the speed first reaches zero. After that the guard above
            // skips all camera updates, so the view freezes.
            if (m_CurrentSpeed <= 0f)
            {
                m_CurrentSpeed = 0f;
                m_CameraContext.FadeInBlackScreen();
            }

            m_ExpectedPlayerPosition = Vector3.MoveTowards(m_ExpectedPlayerPosition, m_TargetPlayerPosition,
                m_CurrentSpeed * Time.deltaTime);
            base.UpdateCamera();
        }
    }

    protected override void UpdateDirection()
    {
        m_LookAtPosition = FrameUpdateVariables.GetPointOnLaneAheadOfPosition(m_ExpectedPlayerPosition, m_CurrentLookAtDistance, m_LaneIndex) + m_CurrentLookAtOffset;
        m_CameraDirectionCurrent = (m_CameraContext.transform.position - m_ExpectedPlayerPosition - m_CurrentCameraOffset - m_CurrentGlobalOffset).normalized;
        m_CameraDirectionTarget = (m_ExpectedPlayerPosition - m_LookAtPosition).normalized;
    }

    protected override void UpdateTransform()
    {
        m_CameraContext.transform.position = m_ExpectedPlayerPosition - (m_CurrentCameraDistance * Vector3.Slerp(m_CameraDirectionCurrent, m_CameraDirectionTarget, m_CameraLerpWeight * Time.deltaTime)) + m_CurrentCameraOffset;
        m_CameraContext.transform.forward = (m_ExpectedPlayerPosition - m_CameraContext.transform.position).normalized;
        m_CameraContext.transform.position += m_CurrentGlobalOffset;
    }
}
