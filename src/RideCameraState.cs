using UnityEngine;

/// <summary>
/// Ride camera state: a framing of the rider (distance, offsets, look-at point ahead on the lane)
/// that the camera blends into from the framing of the previous state. On its own it is the base
/// framing; the derived states add when to leave it.
/// </summary>
public class RideCameraState : State
{
    [Header("State")]
    [TypeSafeEnum(typeof(eCameraStateId))]
    [SerializeField] protected string m_CameraStateId;

    /// <summary>
    /// Signed distance along the direction from the look-at point to the rider: a negative value
    /// puts the camera behind the rider.
    /// </summary>
    [Header("Framing")]
    [SerializeField] protected float m_CameraDistance = -8f;
    [SerializeField] protected Vector3 m_CameraOffset = new Vector3(0f, 3f, 0f);
    [SerializeField] protected Vector3 m_GlobalOffset = Vector3.zero;
    [SerializeField] protected float m_LookAtDistance = 12f;
    [SerializeField] protected Vector3 m_LookAtOffset = Vector3.zero;

    /// <summary>
    /// How fast the framing values move to this state's values, per second.
    /// </summary>
    [Header("Blending")]
    [SerializeField] protected float m_TransitionSpeed = 2f;
    /// <summary>
    /// How fast the camera direction turns to the target direction, per second.
    /// </summary>
    [SerializeField] protected float m_CameraLerpWeight = 5f;

    protected RideCamera m_CameraContext;

    protected float m_CurrentCameraDistance;
    protected float m_CurrentLookAtDistance;
    protected Vector3 m_CurrentCameraOffset;
    protected Vector3 m_CurrentGlobalOffset;
    protected Vector3 m_CurrentLookAtOffset;

    protected Vector3 m_LookAtPosition;
    protected Vector3 m_CameraDirectionCurrent;
    protected Vector3 m_CameraDirectionTarget;

    /// <summary>
    /// The lane of the rider, 0 to 2 from left to right, fractional between lanes.
    /// </summary>
    protected float PlayerLaneIndex
    {
        get { return m_CameraContext.Player.LanePositionOffset / FrameUpdateVariables.LaneWidth + 1f; }
    }

    public override void AssignContext(Context context)
    {
        base.AssignContext(context);

        m_CameraContext = context as RideCamera;
        StateId = m_CameraStateId;
    }

    /// <summary>
    /// Jumps straight to this state's framing.
    /// </summary>
    public void SetInitialValues()
    {
        m_CurrentCameraDistance = m_CameraDistance;
        m_CurrentLookAtDistance = m_LookAtDistance;
        m_CurrentCameraOffset = m_CameraOffset;
        m_CurrentGlobalOffset = m_GlobalOffset;
        m_CurrentLookAtOffset = m_LookAtOffset;

        UpdateDirection();
        m_CameraDirectionCurrent = m_CameraDirectionTarget;
        UpdateTransform();
    }

    /// <summary>
    /// Takes over the current framing of the state the camera leaves.
    /// </summary>
    public void CopyFrom(RideCameraState other)
    {
        m_CurrentCameraDistance = other.m_CurrentCameraDistance;
        m_CurrentLookAtDistance = other.m_CurrentLookAtDistance;
        m_CurrentCameraOffset = other.m_CurrentCameraOffset;
        m_CurrentGlobalOffset = other.m_CurrentGlobalOffset;
        m_CurrentLookAtOffset = other.m_CurrentLookAtOffset;
        m_LookAtPosition = other.m_LookAtPosition;
        m_CameraDirectionCurrent = other.m_CameraDirectionCurrent;
        m_CameraDirectionTarget = other.m_CameraDirectionTarget;
    }

    /// <summary>
    /// Places the camera for this frame.
    /// </summary>
    public virtual void UpdateCamera()
    {
        UpdateValues();
        UpdateDirection();
        UpdateTransform();
    }

    /// <summary>
    /// A camera trigger obstacle asks for another state.
    /// </summary>
    public virtual void CameraTrigger(eCameraStateId cameraState)
    {
        if (cameraState != null)
        {
            m_CameraContext.SetCurrentState(cameraState);
        }
    }

    protected virtual void UpdateValues()
    {
        float t = Mathf.Clamp01(m_TransitionSpeed * Time.deltaTime);

        m_CurrentCameraDistance = Mathf.Lerp(m_CurrentCameraDistance, m_CameraDistance, t);
        m_CurrentLookAtDistance = Mathf.Lerp(m_CurrentLookAtDistance, m_LookAtDistance, t);
        m_CurrentCameraOffset = Vector3.Lerp(m_CurrentCameraOffset, m_CameraOffset, t);
        m_CurrentGlobalOffset = Vector3.Lerp(m_CurrentGlobalOffset, m_GlobalOffset, t);
        m_CurrentLookAtOffset = Vector3.Lerp(m_CurrentLookAtOffset, m_LookAtOffset, t);
    }

    protected virtual void UpdateDirection()
    {
        Vector3 playerPosition = m_CameraContext.Player.MovementAnchorPosition;

        m_LookAtPosition = FrameUpdateVariables.GetPointOnLaneAheadOfPosition(playerPosition, m_CurrentLookAtDistance, PlayerLaneIndex) + m_CurrentLookAtOffset;
        m_CameraDirectionCurrent = (m_CameraContext.transform.position - playerPosition - m_CurrentCameraOffset - m_CurrentGlobalOffset).normalized;
        m_CameraDirectionTarget = (playerPosition - m_LookAtPosition).normalized;
    }

    /// <summary>
    /// The global offset is added after the facing is set, so it moves the camera without
    /// changing where it looks.
    /// </summary>
    protected virtual void UpdateTransform()
    {
        Vector3 playerPosition = m_CameraContext.Player.MovementAnchorPosition;
        Vector3 direction = Vector3.Slerp(m_CameraDirectionCurrent, m_CameraDirectionTarget, Mathf.Clamp01(m_CameraLerpWeight * Time.deltaTime));

        m_CameraContext.transform.position = playerPosition - (m_CurrentCameraDistance * direction) + m_CurrentCameraOffset;
        m_CameraContext.transform.forward = (playerPosition - m_CameraContext.transform.position).normalized;
        m_CameraContext.transform.position += m_CurrentGlobalOffset;
    }
}
