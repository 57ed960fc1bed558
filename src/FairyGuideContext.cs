using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the fairy guide: flies her at her flight speed to a position, over an arc or along a
/// path, then puts her in the state asked for (idle, tap-me pointing, giggling, wheel, look-at,
/// brush) and calls back.
/// </summary>
public class FairyGuideContext : Context, IPausable
{
    public enum ePointDirection
    {
        LEFT,
        RIGHT
    }

    private const float GIGGLE_DURATION = 1.5f;
    private const float MIN_FLIGHT_SPEED = 0.01f;
    private const string MOVEMENT_COMPLETE_MESSAGE = "OnMovementComplete";

    /// <summary>
    /// A state that plays one of the fairy's animations, and after Duration seconds (when above
    /// zero) reports that it is done.
    /// </summary>
    private class AnimationState : State
    {
        public Action<FairyGuide> PlayAnimation;
        public float Duration;
        public Action OnAnimationDone;

        private float m_Elapsed;

        public override void OnBegin()
        {
            base.OnBegin();
            m_Elapsed = 0f;

            FairyGuide fairy = ((FairyGuideContext)m_CurrentContext).FairyGuide;

            if (fairy != null)
            {
                PlayAnimation(fairy);
            }
        }

        public override void UpdateState()
        {
            base.UpdateState();

            if (m_IsRunning && Duration > 0f)
            {
                FairyGuideContext context = (FairyGuideContext)m_CurrentContext;

                if (context.IsHeldByPause)
                {
                    return;
                }

                m_Elapsed += context.IsHandlingPauseManager ? Time.deltaTime : Time.unscaledDeltaTime;

                if (m_Elapsed >= Duration)
                {
                    m_IsRunning = false;
                    OnAnimationDone();
                }
            }
        }
    }

    [SerializeField] private FairyGuide m_FairyGuide;
    [SerializeField] private float m_FlightSpeed = 500f;
    [SerializeField] private ePointDirection m_PointDirection = ePointDirection.RIGHT;

    private string m_ArrivalStateId;
    private Action m_OnMovementDone;
    private string m_GiggleNextStateId;
    private Action m_OnGiggleDone;
    private Transform m_LookAtTarget;
    private Transform m_OrientationTransform;
    private bool m_IsPaused;
    private bool m_IsHandlingPauseManager = true;

    public FairyGuide FairyGuide
    {
        get { return m_FairyGuide; }
    }

    /// <summary>
    /// Units per second.
    /// </summary>
    public float FlightSpeed
    {
        get { return m_FlightSpeed; }
        set { m_FlightSpeed = value; }
    }

    /// <summary>
    /// The side the fairy points to in the tap-me state.
    /// </summary>
    public ePointDirection PointDirection
    {
        get { return m_PointDirection; }
        set { m_PointDirection = value; }
    }

    /// <summary>
    /// When set, the fairy's flights and timed animations stand still while the game is paused and
    /// run on game time; otherwise they go on, on real time (a hint in a popup shown during the
    /// pause).
    /// </summary>
    public bool IsHandlingPauseManager
    {
        get { return m_IsHandlingPauseManager; }
        set
        {
            m_IsHandlingPauseManager = value;
            HoldMovement(IsHeldByPause);
        }
    }

    public Transform LookAtTarget
    {
        get { return m_LookAtTarget; }
    }

    /// <summary>
    /// Whether the fairy flies (rather than idles) while in the look-at state.
    /// </summary>
    public bool IsLookAtFlying { get; private set; }

    /// <summary>
    /// True while the game is paused and the fairy stands still with it.
    /// </summary>
    private bool IsHeldByPause
    {
        get { return m_IsPaused && m_IsHandlingPauseManager; }
    }

    protected override void Awake()
    {
        AddAnimationState(eFairyGuideStateId.IDLE_STATE, fairy => fairy.PlayIdleAnimation());
        AddAnimationState(eFairyGuideStateId.TAP_ME_STATE, PlayPointAnimation);
        AddAnimationState(eFairyGuideStateId.FLYING_STATE, fairy => fairy.PlayFlightAnimation());
        AddAnimationState(eFairyGuideStateId.WHEEL_STATE, fairy => fairy.PlayWheelAnimation());
        AnimationState giggling = AddAnimationState(eFairyGuideStateId.GIGGLING_STATE, fairy => fairy.PlayGigglingAnimation());

        if (giggling != null)
        {
            giggling.Duration = GIGGLE_DURATION;
            giggling.OnAnimationDone = OnGiggleDone;
        }

        AddState<FairyGuideLookAtState>(eFairyGuideStateId.LOOK_AT_STATE);
        FairyGuideBrushState brush = AddState<FairyGuideBrushState>(eFairyGuideStateId.BRUSH_STATE);

        if (brush != null)
        {
            brush.NextStateID = eFairyGuideStateId.IDLE_STATE;
        }

        base.Awake();
        PauseManager.Instance.Register(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (!PauseManager.IsInstanceNull)
        {
            PauseManager.Instance.Unregister(this);
        }
    }

    public void OnPause()
    {
        m_IsPaused = true;
        HoldMovement(IsHeldByPause);
    }

    public void OnResume()
    {
        m_IsPaused = false;
        HoldMovement(false);
    }

    #region Movement

    public void MoveToPosition(Vector3 position, string stateId, Action onDone = null, Space space = Space.World)
    {
        StartMovement(iTween.Hash("position", position, "islocal", space == Space.Self, "easetype", iTween.EaseType.easeInOutQuad), stateId, onDone);
    }

    /// <summary>
    /// Flies over an arc whose middle rises apexHeight above the straight line.
    /// </summary>
    public void MoveToPosition(Vector3 position, float apexHeight, string stateId, Action onDone = null, Space space = Space.World)
    {
        Vector3 start = space == Space.Self ? m_FairyGuide.transform.localPosition : m_FairyGuide.transform.position;
        Vector3 apex = (start + position) * 0.5f + Vector3.up * apexHeight;
        StartMovement(iTween.Hash("path", new Vector3[] { start, apex, position }, "islocal", space == Space.Self, "easetype", iTween.EaseType.easeInOutQuad), stateId, onDone);
    }

    public void FollowPath(BezierPath path, string stateId, Action onDone = null)
    {
        Vector3[] points = path.PathWorldPoints.ToArray();

        if (points.Length < 2)
        {
            MoveToPosition(points.Length == 1 ? points[0] : m_FairyGuide.transform.position, stateId, onDone);
            return;
        }

        ApplyOrientation();
        StartMovement(iTween.Hash("path", points, "easetype", iTween.EaseType.linear), stateId, onDone);
    }

    /// <summary>
    /// Snaps the fairy to the position and idles there, or flies there first.
    /// </summary>
    public void IdleAt(Vector3 position, bool snapToPosition = false)
    {
        if (snapToPosition)
        {
            PlaceAt(position);
            SetIdleState();
        }
        else
        {
            MoveToPosition(position, eFairyGuideStateId.IDLE_STATE);
        }
    }

    /// <summary>
    /// Snaps or flies the fairy to the position, where she points in the given direction.
    /// </summary>
    public void TapMeAt(Vector3 position, bool snapToPosition, ePointDirection direction, Action onDone = null)
    {
        PointDirection = direction;

        if (snapToPosition)
        {
            PlaceAt(position);
            SetTapMeState(direction);

            if (onDone != null)
            {
                onDone();
            }
        }
        else
        {
            MoveToPosition(position, eFairyGuideStateId.TAP_ME_STATE, onDone);
        }
    }

    /// <summary>
    /// Stops the flight where the fairy is; her arrival callback is kept until ClearCallbacks.
    /// </summary>
    public void CancelMovement()
    {
        if (m_FairyGuide != null)
        {
            iTween.Stop(m_FairyGuide.gameObject, "move");
        }
    }

    /// <summary>
    /// Drops the pending arrival and giggle callbacks.
    /// </summary>
    public void ClearCallbacks()
    {
        m_OnMovementDone = null;
        m_OnGiggleDone = null;
    }

    private void StartMovement(Hashtable args, string stateId, Action onDone)
    {
        CancelMovement();
        m_ArrivalStateId = stateId;
        m_OnMovementDone = onDone;

        args["speed"] = Mathf.Max(m_FlightSpeed, MIN_FLIGHT_SPEED);
        args["ignoretimescale"] = !IsHandlingPauseManager;
        args["oncomplete"] = MOVEMENT_COMPLETE_MESSAGE;
        args["oncompletetarget"] = gameObject;

        EnterState(eFairyGuideStateId.FLYING_STATE);
        iTween.MoveTo(m_FairyGuide.gameObject, args);
        HoldMovement(IsHeldByPause);
    }

    private void OnMovementComplete()
    {
        Action onDone = m_OnMovementDone;
        m_OnMovementDone = null;
        EnterState(m_ArrivalStateId);

        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Stops or lets go on the fairy's tweens.
    /// </summary>
    private void HoldMovement(bool hold)
    {
        if (m_FairyGuide != null)
        {
            foreach (iTween tween in m_FairyGuide.GetComponents<iTween>())
            {
                tween.enabled = !hold;
            }
        }
    }

    private void PlaceAt(Vector3 position)
    {
        CancelMovement();
        m_FairyGuide.transform.position = position;
    }

    #endregion

    #region States

    public void SetIdleState()
    {
        EnterState(eFairyGuideStateId.IDLE_STATE);
    }

    public void SetTapMeState(ePointDirection direction)
    {
        PointDirection = direction;
        EnterState(eFairyGuideStateId.TAP_ME_STATE);
    }

    /// <summary>
    /// Giggles, then goes to the next state and calls back.
    /// </summary>
    public void SetGigglingState(string nextStateId, Action onDone)
    {
        m_GiggleNextStateId = nextStateId;
        m_OnGiggleDone = onDone;
        EnterState(eFairyGuideStateId.GIGGLING_STATE);
    }

    /// <summary>
    /// Plays the carnival wheel gesture where the fairy is.
    /// </summary>
    public void ScrollWheelAt()
    {
        EnterState(eFairyGuideStateId.WHEEL_STATE);
    }

    public void SetBrushState()
    {
        EnterState(eFairyGuideStateId.BRUSH_STATE);
    }

    public void SetLookAt(Transform target)
    {
        m_LookAtTarget = target;
    }

    public void RemoveLookAt()
    {
        m_LookAtTarget = null;
    }

    /// <summary>
    /// Faces the look-at target, flying or idling.
    /// </summary>
    public void SetLookAtState(bool isFlying)
    {
        IsLookAtFlying = isFlying;
        EnterState(eFairyGuideStateId.LOOK_AT_STATE);
    }

    /// <summary>
    /// Turns the fairy as the transform is turned, for paths drawn in a rotated frame.
    /// </summary>
    public void SetOrientationTransform(Transform orientationTransform)
    {
        m_OrientationTransform = orientationTransform;
        ApplyOrientation();
    }

    public void ClearOrientation(bool resetRotation = true)
    {
        m_OrientationTransform = null;

        if (resetRotation && m_FairyGuide != null)
        {
            m_FairyGuide.transform.localRotation = Quaternion.identity;
        }
    }

    private void ApplyOrientation()
    {
        if (m_OrientationTransform != null && m_FairyGuide != null)
        {
            m_FairyGuide.transform.rotation = m_OrientationTransform.rotation;
        }
    }

    private void OnGiggleDone()
    {
        Action onDone = m_OnGiggleDone;
        m_OnGiggleDone = null;
        EnterState(string.IsNullOrEmpty(m_GiggleNextStateId) ? (string)eFairyGuideStateId.IDLE_STATE : m_GiggleNextStateId);

        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Asking for the state the fairy is in plays it again (a new point direction, for example).
    /// </summary>
    private void EnterState(string stateId)
    {
        if (m_CurrentState != null && m_CurrentState.StateId == stateId)
        {
            m_CurrentState.OnBegin();
        }
        else
        {
            SetCurrentState(stateId);
        }
    }

    private void PlayPointAnimation(FairyGuide fairy)
    {
        if (m_PointDirection == ePointDirection.LEFT)
        {
            fairy.PlayPointLeftAnimation();
        }
        else
        {
            fairy.PlayPointRightAnimation();
        }
    }

    #endregion

    #region Body

    public void ResizeFairyGuide(Vector3 scale)
    {
        m_FairyGuide.Resize(scale);
    }

    public void EnableFairyBody(bool enable)
    {
        m_FairyGuide.EnableBody(enable);
    }

    #endregion

    /// <summary>
    /// Adds a state of that id unless the context already holds one (from its prefab).
    /// </summary>
    private T AddState<T>(string stateId) where T : State
    {
        if (m_States == null)
        {
            m_States = new List<State>();
        }

        if (m_States.Exists(state => state != null && state.StateId == stateId))
        {
            return null;
        }

        T added = gameObject.AddComponent<T>();
        added.StateId = stateId;
        added.AssignContext(this);
        m_States.Add(added);
        return added;
    }

    private AnimationState AddAnimationState(string stateId, Action<FairyGuide> playAnimation)
    {
        AnimationState state = AddState<AnimationState>(stateId);

        if (state != null)
        {
            state.PlayAnimation = playAnimation;
        }

        return state;
    }
}
