/*
 * Drives the in-game runner character's Animator from gameplay state and turns hits with path
 * items into a callback. Initialize must run first: it builds m_AnimatorData, finds the spine and
 * jump-root bones, collects renderers and attaches the body collider. After that, the owner calls
 * UpdateBehaviour each frame with lane offset, slide and jump state, and LateUpdateBehaviour after
 * animation to correct the jump root while flying. The Trigger* methods set and reset Animator
 * triggers so that stale triggers from an earlier move do not fire. A hit calls TriggerCollision,
 * which plays a collision trigger and runs a one-second alpha flicker over the collected
 * renderers.
 */
using JalriZa.Extensions;
using TelraTia.Extensions;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extends CharacterBehaviour, which supplies m_Animator, m_CharacterHair and the base Initialize
/// and UpdateAnimatorSpeed used here.
/// </summary>
public class InGameCharacterBehaviour : CharacterBehaviour {
    /// <summary>
    /// Upper bound on Animator.speed in the run-speed branches of UpdateAnimatorSpeed.
    /// </summary>
    private const float MAX_ANIMATOR_SPEED = 1.25f;
    /// <summary>
    /// Seconds between alpha flips during Blink.
    /// </summary>
    private const float FLICKER_TRIGGER_TIME = 0.02f;

    private const string CHARACTER_TRANSFORM_NAME = "Bip001 Spine1";
    private const string BODY_COLLIDER_BONE_NAME = "Bip001 Spine1";
    private const string JUMP_ROOT_NAME = "Bip001";
    /// <summary>
    /// Used in LateUpdateBehaviour: this amount is taken off the jump-root height while flying, and
    /// the result is clamped at zero before NORMAL_BONE_OFFSET is added.
    /// </summary>
    private const float FLIGHT_BONE_OFFSET = 2.21f;
    private const float NORMAL_BONE_OFFSET = 1.12f;
    private static readonly Vector3 BODY_COLLIDER_CENTER = new Vector3(-0.4f, 0.00f, 0.00f);
    private static readonly Vector3 BODY_COLLIDER_SIZE = new Vector3(1.3f, 1.25f, 0.6f);

    public delegate void OnCollision(PathItem collisionItem);

    /// <summary>
    /// Applied to the BoxCollider that PlaceCollisionBoxOnSkeleton adds, in the space of the spine
    /// bone.
    /// </summary>
    [Header("Collider Values")]
    [SerializeField]
    private Vector3 m_ColliderCenter = BODY_COLLIDER_CENTER;
    [SerializeField]
    private Vector3 m_ColliderSize = BODY_COLLIDER_SIZE;
    [SerializeField]
    private bool m_IsColliderTrigger;

    private InGameAnimatorData m_AnimatorData;
    private bool m_IsChangingLanes;
    private bool m_IsJumping, m_IsSliding;
    private float m_CurrentFlightOffset;
    private float m_CurrentLaneOffset;
    private OnCollision m_OnCollisionEnter;
    private TelraTia.Extensions.StoppableCoroutine m_Blinking;
    private Transform m_CharacterTransform;
    private Transform m_JumpRootTransform;
    private List<Renderer> m_Renderers = new List<Renderer>();
    private Vector3 m_JumpRootPosition = Vector3.zero;

    public OnCollision OnCollisionEnterCallback {
        get {
            return m_OnCollisionEnter;
        }
        set {
            m_OnCollisionEnter = value;
        }
    }
    /// <summary>
    /// True when layer 0 is in a state tagged FLYING, or is in a transition whose user name is
    /// FLYING.
    /// </summary>
    public bool IsFlyingAnimPlaying {
        get {
            if ((!m_Animator.IsInTransition(0) && m_Animator.GetCurrentAnimatorStateInfo(0).IsTag("FLYING")) ||
                (m_Animator.IsInTransition(0) && m_Animator.GetAnimatorTransitionInfo(0).IsUserName("FLYING"))) {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Flight is judged only by a positive FlightOffset, not by the animation, so it can differ
    /// from IsFlyingAnimPlaying.
    /// </summary>
    public bool IsFlying {
        get {
            return m_CurrentFlightOffset > 0.0f;
        }
    }
    public float FlightOffset {
        get {
            return m_CurrentFlightOffset;
        }
        set {
            m_CurrentFlightOffset = value;
        }
    }
    public float CurrentLaneOffset {
        get {
            return m_CurrentLaneOffset;
        }
    }
    public bool IsChangingLanes {
        get {
            return m_IsChangingLanes;
        }
        set {
            m_IsChangingLanes = value;
        }
    }
    public float JumpTime {
        get {
            return m_AnimatorData.JumpingDuration;
        }
    }
    public float LaneChangeTime {
        get {
            return m_AnimatorData.LaneChangeDuration;
        }
    }
    public InGameAnimatorData AnimatorData {
        get {
            return m_AnimatorData;
        }
    }
    public Transform CharacterTransform {
        get {
            return m_CharacterTransform;
        }
    }

    /// <summary>
    /// Static, so it applies to every instance; it is pushed to the Animator only in Initialize.
    /// </summary>
    public static bool CAN_SLIDE_JUMP = false;

    #region Runner Overrides
    private void OnTriggerEnter(Collider collider) {
        // Only colliders tagged PathItem are considered, and only when a callback has been set.
        if (collider.CompareTag("PathItem") && m_OnCollisionEnter != null) {  // make sure path item exists
            PathItemCollision pathItem = collider.GetComponent<PathItemCollision>();
            if (pathItem != null && pathItem.PathItem != null) {  // collision callback from PathItem
                m_OnCollisionEnter(pathItem.PathItem);
            }
        }
    }

    protected override void OnDestroy() {
        // Opacity is reset to 1 in case a Blink was cut off while renderers were transparent.
        base.OnDestroy();
        m_Renderers.SetRendererAlpha(1f, true);
        GameEvents.Unregister(GameEvent.TriggerHeavyLanding, this);
    }
    #endregion
    #region Logic Functions
    public override void Initialize(eCharacterId characterId, CharacterData characterData) {
        // Sets the layer before base initialization so the whole hierarchy is on the Character
        // layer.
        this.gameObject.ChangeLayersRecursively("Character");

        base.Initialize(characterId, characterData);

        // Must be created before any hash below is read.
        m_AnimatorData = new InGameAnimatorData();

        m_Animator.SetBool(m_AnimatorData.CanSlideJumpHash, CAN_SLIDE_JUMP);
        SetFailedRun(false);
        // Paired with the Unregister in OnDestroy.
        GameEvents.Register(GameEvent.TriggerHeavyLanding, this);
        JalriZa.Extensions.TransformExtensions.FindTransformContainingName(CHARACTER_TRANSFORM_NAME, transform, ref m_CharacterTransform, true, false);
        JalriZa.Extensions.TransformExtensions.FindTransformContainingName(JUMP_ROOT_NAME, transform, ref m_JumpRootTransform, true, false);

        // The collider is added after the bones are found; it goes on the spine bone so that it
        // follows the animated skeleton.
        ParseAndCollectRenderers();
        PlaceCollisionBoxOnSkeleton();
    }

    public void UpdateBehaviour(float clampedLaneOffset, bool isSliding, bool isJumping) {
        m_CurrentLaneOffset = clampedLaneOffset;

        // Runs before m_IsSliding and m_IsJumping are updated, so the speed choice uses the
        // previous frame's slide and jump flags.
        UpdateAnimatorSpeed();

        if (m_CharacterHair != null) {
            m_CharacterHair.UpdateMovement();
        }

        m_IsSliding = isSliding;
        m_Animator.SetBool(m_AnimatorData.IsSlidingHash, m_IsSliding);

        m_IsJumping = isJumping;
    }

    public void LateUpdateBehaviour() {
        // Runs after the Animator has posed the skeleton, so it overrides the animated height.
        // Example: y 3.0 becomes max(0, 0.79) + 1.12 = 1.91. Any y of 2.21 or less becomes 1.12.
        if (m_JumpRootTransform != null && IsFlying) {
            m_JumpRootPosition = m_JumpRootTransform.localPosition;
            m_JumpRootPosition.y = Mathf.Max(0.0f, m_JumpRootPosition.y - FLIGHT_BONE_OFFSET) + NORMAL_BONE_OFFSET;
            m_JumpRootTransform.localPosition = m_JumpRootPosition;
        }
    }

    public void TriggerCollision() {
        m_Animator.SetTrigger(m_AnimatorData.CollisionHash);
        StartBlink();
    }

    public void StartBlink() {
        // Stops any running flicker so that two coroutines never fight over alpha.
        if(m_Blinking != null) {
            m_Blinking.Stop();
            m_Blinking = null;
        }
        m_Blinking = this.StartStoppableCoroutine(Blink(), true);
    }

    public void TriggerLaneChange(float direction) {
        m_Animator.SetFloat(m_AnimatorData.DirectionHash, direction);
        // The direction parameter is always updated, but the lane-change animation is not
        // triggered mid-jump. The jump flag is the one from the last UpdateBehaviour.
        if (!m_IsJumping) {
            m_Animator.SetTrigger(m_AnimatorData.LaneChangeHash);
        }
    }

    // used if char chooses to straight jump over hole - player holds down button on the spot of intentionality
    public void ClearJumpTrigger() {
        m_Animator.ResetTrigger(m_AnimatorData.JumpStartHash);
    }

    public void TriggerJumpStart() {
        // Clears any heavy-landing flag and any queued land trigger, so a new jump does not end at
        // once in an old landing.
        m_Animator.SetBool(m_AnimatorData.JumpHeavyLandHash, false);
        m_Animator.ResetTrigger(m_AnimatorData.JumpLandHash);
        m_Animator.SetTrigger(m_AnimatorData.JumpStartHash);
    }

    public void TriggerFallStart() {
        m_Animator.SetBool(m_AnimatorData.JumpHeavyLandHash, false);
        m_Animator.ResetTrigger(m_AnimatorData.JumpLandHash);
        m_Animator.SetTrigger(m_AnimatorData.FallStartHash);
    }

    public void TriggerJumpLand() {
        // Removes pending start and fall triggers so the landing is not followed by a fresh
        // takeoff.
        m_Animator.ResetTrigger(m_AnimatorData.JumpStartHash);
        m_Animator.ResetTrigger(m_AnimatorData.FallStartHash);
        m_Animator.SetTrigger(m_AnimatorData.JumpLandHash);
    }

    public Vector3 JumpAnchorPosition() {
        // Falls back to the object's own position when no jump-root bone was found.
        if(m_JumpRootTransform != null) {
            return m_JumpRootTransform.position;
        }
        return this.transform.position;
    }

    public void StartFlight() {
        m_Animator.SetTrigger(m_AnimatorData.FlyStartHash);
    }

    public void EndFlight() {
        m_Animator.ResetTrigger(m_AnimatorData.LaneChangeHash); // coming out of flight animation - invoking lane change anim will put him in a weird position
        m_Animator.SetTrigger(m_AnimatorData.FlyEndHash);
    }

    /// <summary>
    /// Sets the flag that TriggerJumpStart and TriggerFallStart clear again.
    /// </summary>
    private void TriggerHeavyLanding(object sender, params object[] args) {
        m_Animator.SetBool(m_AnimatorData.JumpHeavyLandHash, true);
    }

    // usually during tutorial to make him do a freestyle
    public void SetFailedRun(bool isFailedRun) {
        // Writes 2 for a failed run and -2 otherwise.
        m_Animator.SetFloat(m_AnimatorData.IsFailedRunHash, (isFailedRun ? 1f : -1f) * 2f);
    }

    protected override void UpdateAnimatorSpeed() {
        m_Animator.SetFloat(m_AnimatorData.SpeedHash, FrameUpdateVariables.Speed);
        // During a jump, lane change, slide or flight, speed handling is left to the base class.
        // Otherwise playback scales with run speed relative to the gait's neutral speed, capped at
        // 1.25. For example, a speed 1.5 times NeutralGallop gives 1.5, which is capped to 1.25.
        if (m_IsJumping || IsChangingLanes || m_IsSliding || IsFlying) {
            base.UpdateAnimatorSpeed();
        } else if (FrameUpdateVariables.Speed > m_AnimatorData.GallopingThreshold) {
            m_Animator.speed = Mathf.Min(FrameUpdateVariables.Speed / m_AnimatorData.NeutralGallop, MAX_ANIMATOR_SPEED);
        } else if (FrameUpdateVariables.Speed > m_AnimatorData.TrottingThreshold) {
            m_Animator.speed = Mathf.Min(FrameUpdateVariables.Speed / m_AnimatorData.NeutralTrot, MAX_ANIMATOR_SPEED);
        } else if (FrameUpdateVariables.Speed >= 0.2f) {
            m_Animator.speed = Mathf.Min(FrameUpdateVariables.Speed / m_AnimatorData.NeutralWalk, MAX_ANIMATOR_SPEED);
        } else {
            // Below 0.2, playback runs at normal rate instead of scaling toward zero.
            m_Animator.speed = 1.0f;
        }
    }
    #endregion

    /// <summary>
    /// Each call adds another BoxCollider, so this is meant to run once, from Initialize. Nothing
    /// is added when the bone is missing.
    /// </summary>
    private void PlaceCollisionBoxOnSkeleton() {
        Transform boneTransform = null;
        JalriZa.Extensions.TransformExtensions.FindTransformContainingName(BODY_COLLIDER_BONE_NAME, transform, ref boneTransform, true, false);
        if (boneTransform != null) {
            BoxCollider collider = boneTransform.gameObject.AddComponent<BoxCollider>();
            collider.isTrigger = m_IsColliderTrigger;
            collider.center = m_ColliderCenter;
            collider.size = m_ColliderSize;
        }
    }

    private System.Collections.IEnumerator Blink() {
        float alpha = 1f;
        float triggerTime = FLICKER_TRIGGER_TIME;
        // Runs for about one second of frame time. triggerTime starts at the threshold, so the
        // first frame flips at once: it writes alpha 1, then 0, 1 and so on, each 0.02 s apart or
        // once per frame if frames are slower.
        for (float time = 0; time <= 1f; time += Time.deltaTime) {
            triggerTime += Time.deltaTime;
            if (triggerTime >= FLICKER_TRIGGER_TIME) {
                triggerTime = 0;
                m_Renderers.SetRendererAlpha(alpha, true);
                alpha = 1f - alpha;
            }
            yield return null;
        }
        // Always ends fully opaque and clears the handle so StartBlink sees no running flicker.
        m_Renderers.SetRendererAlpha(1f, true);
        m_Blinking = null;
    }

    private void ParseAndCollectRenderers() {
        Renderer[] skinnedRenderers = GetComponentsInChildren<Renderer>();
        List<Material> materials = new List<Material>();
        for (int i = 0; i < skinnedRenderers.Length; ++i) {
            Renderer skinnedRenderer = skinnedRenderers[i];
            // A renderer is kept if any of its shared materials has not been seen. All of its
            // materials are then marked as seen, so a later renderer whose materials were all seen
            // before is skipped.
            for(int j = 0; j < skinnedRenderer.sharedMaterials.Length; ++j) {
                Material sharedMaterial = skinnedRenderer.sharedMaterials[j];
                if(!materials.Contains(sharedMaterial)) {
                    m_Renderers.Add(skinnedRenderer);
                    materials.AddRange(skinnedRenderer.sharedMaterials);
                    break;
                }
            }
        }
    }
}
