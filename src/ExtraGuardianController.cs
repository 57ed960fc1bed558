/*
 * Drives one companion rider that runs beside the player on a fixed lane. Initialize builds the
 * character from a prefab and hides it, and StartExtraGuardian shows it at the first path point
 * and puts its context into the catch-up state. The owner then calls UpdateSpeed and
 * UpdatePosition every frame. UpdatePosition finds the nearest path point and treats a sudden
 * change in path height as the start of a scripted fall. It then moves the rider along its lane at
 * the context speed and eases yaw, pitch and the ground shadow toward the new pose.
 * BreakAwayExtraGuardian hands control to the context's takeoff state, and the context calls
 * HideExtraGuardian to hide the rider.
 */
using System;
using TelraTia.Extensions;
using JalriZa.Extensions;
using UnityEngine;

public class ExtraGuardianController : MonoBehaviour
{
    [Header("Lane")]
    [SerializeField] private int m_TargetLaneIndex;

    [Header("Movement Anchors")]
    [SerializeField] private Transform m_MovementAnchor;
    [SerializeField] private Transform m_InclineAnchor;

    [Header("Character")]
    [SerializeField] private Transform m_CharacterAnchor;
    [SerializeField] private ExtraGuardianContext m_Context;

    [Header("Shadow")]
    [SerializeField] private Transform m_ShadowTransform;
    /// <summary>
    /// Raises the shadow above the lane surface by one to two times the height of the path offset.
    /// </summary>
    [SerializeField] [Range(1f, 2f)] private float m_HeightOffsetMultiplier;
    [SerializeField] private Renderer m_ShadowRenderer;
    [SerializeField] private MinMaxFloat m_ShadowScale;
    /// <summary>
    /// Alpha range for the shadow in each biome, looked up by the biome id that is current when
    /// Initialize runs.
    /// </summary>
    [SerializeField] private CustomSerializableDictionary.StringMinMaxFloatDictionary m_ShadowAlphaDict;
    /// <summary>
    /// Height above ground at which the shadow reaches its Max alpha and scale. Heights are divided
    /// by this value, and the Lerps clamp the ratio to 0..1.
    /// </summary>
    [SerializeField] private float m_HeightToRatioFactor;

    /// <summary>
    /// Distance along the lane to the point used for the heading and slope angles.
    /// </summary>
    [SerializeField] private float m_LookAheadDistance = 1.6f;
    /// <summary>
    /// Degrees of yaw change per second for each unit of context speed.
    /// </summary>
    [SerializeField] private float m_TurningSpeed = 1f;
    [Header("Rotation Speeds")]
    [SerializeField] private float m_InclineSpeed = 1f;

    private const string ROOT_TRANSFORM_NAME = "Root";

    private InGameCharacterBehaviour m_Behaviour;
    private Transform m_RootTransform;
    /// <summary>
    /// Alpha range used by UpdateShadow. It is opaque at both ends until a biome entry replaces it.
    /// </summary>
    private MinMaxFloat m_ShadowAlpha = new MinMaxFloat(1f, 1f);

    private float m_DepthChange;
    private float m_MaxDepthChange;
    private float m_PreviousWorldDepth;
    /// <summary>
    /// Keeps TriggerJumpLand from firing more than once per fall. It is cleared when a new fall
    /// starts.
    /// </summary>
    private bool m_IsLandingTriggered = false;

    // Fall Values
    private float m_StartHeight;
    /// <summary>
    /// Seconds since the current fall began. A value of -1 means the rider is not falling (see
    /// IsFalling).
    /// </summary>
    private float m_TotalFallTime = -1.0f;
    /// <summary>
    /// Used directly as the coefficient of t squared in the fall curve, so after 0.5 s the rider
    /// has dropped 15 units.
    /// </summary>
    private float m_FallingGravity = -60.0f;

    private float m_TargetInclineAngle, m_TargetTurningAngle;
    private Vector3 m_TargetInclineRotation = Vector3.zero;
    private Vector3 m_TargetTurningRotation = Vector3.zero;
    private float m_FrameForwardDistance;
    private Vector3 m_FrameForwardPos;
    private Vector3 m_ForwardPos, m_ForwardVector;

    /// <summary>
    /// Nearest path point, found at the start of UpdatePosition. CurrentHeightAboveGround and
    /// UpdateShadow both read it.
    /// </summary>
    private int m_CurrentPathIndex;
    private Rigidbody m_Rigibody;

    private bool IsFalling => m_TotalFallTime >= 0.0f;

    /// <summary>
    /// Height over the lane surface at the nearest path point. For example, rider y 3.5 over a
    /// point at y 2 with lane height 0.5 gives 1.0. The value is only meaningful after
    /// UpdatePosition has set the path index.
    /// </summary>
    public float CurrentHeightAboveGround => transform.position.y - (FrameUpdateVariables.PathPoints[m_CurrentPathIndex].y + FrameUpdateVariables.PathLaneHeights[m_CurrentPathIndex][m_TargetLaneIndex]);

    public bool IsInMatchingState
    {
        get
        {
            // Without a context the rider never counts as matching.
            if (m_Context != null)
            {
                return m_Context.IsInMatchingState;
            }

            return false;
        }
    }

    private void Awake()
    {
        // The search includes inactive children.
        m_Rigibody = GetComponentInChildren<Rigidbody>(true);
    }

    public void Initialize(eCharacterId characterId, CharacterData characterData)
    {
        // Re-initializing replaces the previous character: it is destroyed and cleared so that
        // BuildCharacter loads a fresh one.
        if (m_Behaviour != null)
        {
            Destroy(m_Behaviour.gameObject);
            m_Behaviour = null;
        }

        BuildCharacter(characterId, characterData);

        // The rider stays hidden and without collisions until StartExtraGuardian.
        ToggleGuardian(false);

        // If the current biome has no entry, m_ShadowAlpha keeps whatever it held before, which is
        // the opaque default on the first call.
        if (m_ShadowAlphaDict.ContainsKey(FrameUpdateVariables.CurrentBiomeId))
        {
            m_ShadowAlpha = m_ShadowAlphaDict[FrameUpdateVariables.CurrentBiomeId];
        }

        // HideExtraGuardian is given to the context as the callback that hides the rider.
        m_Context.Initialize(HideExtraGuardian);
    }

    public void StartExtraGuardian()
    {
        ToggleGuardian(true);
        // The rider always restarts at the first path point, wherever it was before.
        SetInitialPosition(FrameUpdateVariables.PathPoints[0]);
        StartContext();
    }

    public void UpdateSpeed()
    {
        // Both per-frame update methods do nothing until a character has been built.
        if (m_Behaviour == null)
        {
            return;
        }

        m_Context.UpdateContext();
    }

    public void UpdatePosition()
    {
        if (m_Behaviour == null)
        {
            return;
        }

        m_CurrentPathIndex = FrameUpdateVariables.FindClosestPathPointIndex(transform.position);

        // A height change counts as a fall only if it is steeper than the steepest allowed incline
        // over this frame's forward movement. With a tan limit of 0.5 and 2 units of forward
        // movement, a change of 1 or more starts a fall.
        m_MaxDepthChange = WorldElevationCache.MAX_TAN_INCLINE * FrameUpdateVariables.DeltaMovement.z;
        m_DepthChange = m_PreviousWorldDepth - FrameUpdateVariables.CenteredWorldElevation;
        m_PreviousWorldDepth = FrameUpdateVariables.CenteredWorldElevation;

        // Fall must run before GetPosition so that a fall started this frame already follows its
        // curve.
        Fall();

        // Advances along the lane by this rider's own context speed, not the player's speed.
        Vector3 forwardPos = FrameUpdateVariables.GetPointOnLaneAheadOfPosition(transform.position, m_Context.Speed * Time.deltaTime, m_TargetLaneIndex, true);

        transform.position = GetPosition(forwardPos);

        UpdateTurningAngle();
        UpdateYaw();
        UpdatePitch();

        // Pitch is applied to the incline anchor while yaw is applied to this transform, so the
        // two rotations live on separate transforms.
        m_InclineAnchor.localEulerAngles = m_TargetInclineRotation;

        if (m_Behaviour != null)
        {
            m_Behaviour.UpdateBehaviour(m_TargetLaneIndex, false, IsFalling);
        }

        // Runs last so the shadow follows the incline anchor's final position for this frame.
        UpdateShadow();
    }

    public void BreakAwayExtraGuardian()
    {
        m_Context.SetCurrentState(eExtraGuardianStateId.TAKEOFF_STATE);
    }

    private void BuildCharacter(eCharacterId characterId, CharacterData characterData)
    {
        if (m_Behaviour == null)
        {
            // The prefab loads from Prefabs/Characters/InGame/{name}InGame, where name is the
            // character id converted to an asset name.
            string characterName = characterId.ToString().EnumToAssetName();
            m_Behaviour = Instantiate(Resources.Load<InGameCharacterBehaviour>(string.Format("Prefabs/Characters/{0}/{1}{0}", "InGame", characterName)));

            if (m_Behaviour != null)
            {
                m_Behaviour.gameObject.name = characterName + "InGame";
                m_Behaviour.transform.parent = m_CharacterAnchor;
                m_Behaviour.transform.localPosition = Vector3.zero;
                m_Behaviour.Initialize(characterId, characterData);
                // Stores the found Root child in m_RootTransform. ToggleGuardian shows and hides
                // that child, not the whole character object.
                JalriZa.Extensions.TransformExtensions.FindTransformContainingName(ROOT_TRANSFORM_NAME, m_Behaviour.transform, ref m_RootTransform, false, false);
            }
        }
    }

    private void SetInitialPosition(Vector3 startPosition)
    {
        transform.position = startPosition + PlayerController.OFFSET_FROM_PATH;

        // Lanes are spaced 2.6 apart around lane 1: lane 0 sits at x -2.6, lane 1 at 0 and lane 2
        // at 2.6.
        int offset = m_TargetLaneIndex - 1;
        Vector3 movementAnchorPosition = m_MovementAnchor.transform.localPosition;
        movementAnchorPosition.x = offset * 2.6f;
        m_MovementAnchor.transform.localPosition = movementAnchorPosition;
    }

    private void ToggleGuardian(bool toggle)
    {
        if (m_RootTransform != null)
        {
            m_RootTransform.gameObject.SetActive(toggle);
        }

        if (m_Rigibody != null)
        {
            m_Rigibody.detectCollisions = toggle;
        }

        m_ShadowRenderer.enabled = toggle;
    }

    private void StartContext()
    {
        if (m_Context != null)
        {
            m_Context.SetCurrentState(eExtraGuardianStateId.CATCHUP_STATE);
        }
    }

    private void Fall()
    {
        bool didFallThisFrame = false;
        // DeltaMovement.y is compared by its magnitude, so a sharp rise in the path also starts a
        // fall.
        float changeAbs = Mathf.Abs(FrameUpdateVariables.DeltaMovement.y);
        if (changeAbs > 0.0f && changeAbs >= m_MaxDepthChange)
        {
            didFallThisFrame = true;
        }

        // A new fall starts only when no fall is in progress, so a drop detected mid-fall does not
        // restart the curve.
        if (!IsFalling && didFallThisFrame)
        {
            m_IsLandingTriggered = false;
            m_TotalFallTime = 0.0f; // Reset this as we register a new fall
            m_FallingGravity = -60.0f;
            // Stored without the path offset because GetPosition adds the offset back after
            // applying the curve.
            m_StartHeight = transform.position.y - PlayerController.OFFSET_FROM_PATH.y;
            m_Behaviour.TriggerFallStart();
        }
    }

    private Vector3 GetPosition(Vector3 position)
    {
        // Looks one frame ahead using the global FrameUpdateVariables.Speed rather than the
        // rider's context speed.
        m_FrameForwardDistance = FrameUpdateVariables.Speed * Time.deltaTime;
        m_FrameForwardPos = FrameUpdateVariables.GetPointOnLaneAheadOfPosition(position, m_FrameForwardDistance, m_TargetLaneIndex, true);

        // Check height of path under our Z in at least one frame time
        float pathFrameHeight = Mathf.Max(position.y, m_FrameForwardPos.y);

        if (IsFalling)
        {
            m_TotalFallTime += Time.deltaTime;
            // Height follows start + gravity·t². Starting at 5 with t = 0.2 gives 5 − 60·0.04 =
            // 2.6.
            float newHeight = (m_FallingGravity * m_TotalFallTime * m_TotalFallTime) + m_StartHeight;

            float totalTimeFutureFrame = m_TotalFallTime + Time.deltaTime;
            float newHeightFutureFrame = (m_FallingGravity * totalTimeFutureFrame * totalTimeFutureFrame) + m_StartHeight;

            // Landing is decided from next frame's height, so the fall ends before the rider would
            // sink below the higher of the two path samples. This frame still uses newHeight.
            if (newHeightFutureFrame <= pathFrameHeight)
            {
                m_TotalFallTime = -1;

                if(!m_IsLandingTriggered)
                {
                    m_Behaviour.TriggerJumpLand();
                    m_IsLandingTriggered = true;
                }
            }

            // While falling, the curve height replaces the lane point's height. Otherwise the lane
            // point's own height is kept.
            position.y = newHeight;
        }

        return position + PlayerController.OFFSET_FROM_PATH;
    }

    private void UpdateTurningAngle()
    {
        m_ForwardPos = FrameUpdateVariables.GetPointOnLaneAheadOfPosition(transform.position, m_LookAheadDistance, m_TargetLaneIndex, true);
        m_ForwardVector = m_ForwardPos + PlayerController.OFFSET_FROM_PATH - transform.position;

        // When the look-ahead point has a sideways offset but is not ahead in z, neither branch
        // runs and the previous target heading is kept.
        if (m_ForwardVector.x == 0)
        {
            m_TargetTurningAngle = 0;
        }
        else if (m_ForwardVector.z > 0)
        {
            // Heading comes from the lane direction: x 1 and z 1.6 give about 32 degrees of yaw.
            m_TargetTurningAngle = Mathf.Atan2(m_ForwardVector.x, m_ForwardVector.z) * Mathf.Rad2Deg;
        }

        if (m_ForwardVector.y == 0)
        {
            m_TargetInclineAngle = 0;
        }
        else
        {
            // Negated so that an upward path tilts the rider's nose up under Unity's X rotation. A
            // rise of 0.4 over 1.6 gives about -14 degrees.
            m_TargetInclineAngle = -Mathf.Atan2(m_ForwardVector.y, m_LookAheadDistance) * Mathf.Rad2Deg;
        }
    }

    private void UpdateYaw()
    {
        // The step per frame scales with the rider's speed, so a faster rider turns faster. The
        // whole local euler vector is written, which leaves x and z at zero on this transform.
        m_TargetTurningRotation.y = Mathf.MoveTowardsAngle(m_TargetTurningRotation.y, m_TargetTurningAngle, Time.deltaTime * m_TurningSpeed * m_Context.Speed);
        transform.localEulerAngles = m_TargetTurningRotation;
    }

    private void UpdatePitch()
    {
        // While falling, the pitch eases back to level instead of following the path slope.
        if (IsFalling)
        {
            m_TargetInclineRotation.x = Mathf.MoveTowardsAngle(m_TargetInclineRotation.x, 0f, Time.deltaTime * m_InclineSpeed * m_Context.Speed);
        }
        else
        {
            m_TargetInclineRotation.x = Mathf.MoveTowardsAngle(m_TargetInclineRotation.x, m_TargetInclineAngle, Time.deltaTime * m_InclineSpeed * m_Context.Speed);
        }
    }

    private void UpdateShadow()
    {
        if (m_ShadowTransform != null && m_ShadowRenderer != null)
        {
            Vector3 newShadowPosition = m_ShadowTransform.position;
            // The shadow follows the rider in x and z but stays on the lane surface in y.
            newShadowPosition.x = m_InclineAnchor.transform.position.x;
            newShadowPosition.y = FrameUpdateVariables.PathPoints[m_CurrentPathIndex].y + FrameUpdateVariables.PathLaneHeights[m_CurrentPathIndex][m_TargetLaneIndex] + (m_HeightOffsetMultiplier * PlayerController.OFFSET_FROM_PATH.y);
            newShadowPosition.z = m_InclineAnchor.transform.position.z;
            m_ShadowTransform.position = newShadowPosition;

            // Reading material gives this renderer its own material instance, so the colour change
            // affects only this shadow.
            Color shadowColor = m_ShadowRenderer.material.color;
            // Alpha and scale move from Min on the ground toward Max as the rider rises. With a
            // factor of 4, a height of 1 is a quarter of the way, and heights of 4 or more give
            // Max.
            shadowColor.a = Mathf.Lerp(m_ShadowAlpha.Min, m_ShadowAlpha.Max, CurrentHeightAboveGround / m_HeightToRatioFactor);
            m_ShadowRenderer.material.color = shadowColor;

            m_ShadowTransform.localScale = Vector3.Lerp(Vector3.one * m_ShadowScale.Min, Vector3.one * m_ShadowScale.Max, CurrentHeightAboveGround / m_HeightToRatioFactor);
        }
    }

    private void HideExtraGuardian()
    {
        ToggleGuardian(false);
    }
}
