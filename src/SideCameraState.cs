using UnityEngine;

/// <summary>
/// Ride camera state that films the rider from the side (side scrolling stretches). While it
/// lasts the ride is side scrolling and the rider keeps to the middle lane.
/// </summary>
public class SideCameraState : RideCameraState
{
    [Header("Side")]
    [SerializeField] private bool m_FromTheRight = true;

    public override void OnBegin()
    {
        base.OnBegin();

        FrameUpdateVariables.IsSideScrolling = true;
        m_CameraContext.Player.IsSideMode = true;
    }

    public override void OnEnd()
    {
        base.OnEnd();

        FrameUpdateVariables.IsSideScrolling = false;
        m_CameraContext.Player.IsSideMode = false;
    }

    /// <summary>
    /// The camera direction is across the path instead of along it; the camera looks at the rider.
    /// </summary>
    protected override void UpdateDirection()
    {
        Vector3 playerPosition = m_CameraContext.Player.MovementAnchorPosition;

        m_LookAtPosition = FrameUpdateVariables.GetPointOnLaneAheadOfPosition(playerPosition, m_CurrentLookAtDistance, PlayerLaneIndex) + m_CurrentLookAtOffset;

        Vector3 pathForward = m_LookAtPosition - playerPosition;
        pathForward.y = 0f;
        Vector3 across = Vector3.Cross(Vector3.up, pathForward).normalized;

        m_CameraDirectionCurrent = (m_CameraContext.transform.position - playerPosition - m_CurrentCameraOffset - m_CurrentGlobalOffset).normalized;
        m_CameraDirectionTarget = m_FromTheRight ? across : -across;
    }
}
