/*
 * Controls one character model on the main-menu selection screen. It keeps the model lined up with
 * a scene anchor and animates it between a start spot and a forward spot. Initialize must run
 * before anything else: it records the anchor and its start position and finds the "Root" bone.
 * MoveForward and MoveBackward tween the anchor with iTween, and LateUpdate copies the anchor's
 * position onto the model. When the character arrives forward and idle, a timer with a random
 * delay fires the ChooseMe animation trigger.
 */
using TelraTia.Extensions;
using System.Collections;
using UnityEngine;

public class MainMenuCharacterBehaviour : CharacterBehaviour {
    private const float TIME_FOR_FULL_MOVE = 0.5f;
    /// <summary>
    /// The anchor's x is divided by this to get the model's world x.
    /// </summary>
    private const float DEFAULT_CAMERA_SCALE_FACTOR = 170f;
    private static readonly Vector3 ROTATION = new Vector3(5f, 180, 0f);

    private const string MOVE_FORWARD_SFX_FORMAT = "EvR_MM_HorseForward_{0}";

    [Header("Animation")]
    [SerializeField]
    private Vector2 m_UniqueAnimationDelay;
    private MainMenuAnimatorData m_AnimatorData;

    [Header("Movement")]
    private Vector3 m_StartPosition;
    [SerializeField]
    private Vector3 m_ForwardPosition;
    private Transform m_CharacterAnchor;
    private bool m_IsForward;
    private bool m_IsMoving;

    private Timer m_UniqueAnimationTimer = new Timer(0f);
    [SerializeField]
    private float m_CameraDependentScaleFactor = DEFAULT_CAMERA_SCALE_FACTOR;
    private Transform m_CharacterRoot;
    private bool m_FollowAnchor = true;
    private Vector3 m_Position = Vector3.zero;

    /// <summary>
    /// Is this character at the front?
    /// </summary>
    public bool IsReady {
        get {
            return m_IsForward;
        }
    }

    public float CameraDependentScaleFactor {
        get {
            return m_CameraDependentScaleFactor;
        }
        set {
            m_CameraDependentScaleFactor = value;
        }
    }
    public bool FollowAnchor {
        get {
            return m_FollowAnchor;
        }
        set {
            m_FollowAnchor = value;
        }
    }

    #region Runner Overrides
    override protected void Awake() {
        base.Awake();
        m_Animator = GetComponentInChildren<Animator>();
        m_AnimatorData = new MainMenuAnimatorData();
        // When the timer finishes it plays ChooseMe once. OnMoveDone restarts it after each
        // forward arrival.
        m_UniqueAnimationTimer.m_OnDone = () => {
            if(m_Animator != null && m_AnimatorData != null) {
                m_Animator.SetTrigger(m_AnimatorData.ChooseMeHash);
            }
        };
    }

    void Update() {
        if(PauseManager.Instance.IsPaused) {
            return;
        }
        // The timer only advances while the game is not paused and the character is forward and
        // standing still.
        if (!m_IsMoving && m_IsForward) {
            m_UniqueAnimationTimer.Update();
        }
    }

    private void LateUpdate() {
        if (m_CharacterAnchor != null && m_FollowAnchor) {
            UpdateTranformPositions();
        }
    }
    #endregion
    #region Public Functions
    public void Initialize(GameObject characterAnchor, eCharacterId characterId, CharacterData characterData) {
        m_CharacterAnchor = characterAnchor.transform;

        // Falls back to this object's own transform when no "Root" bone exists.
        JalriZa.Extensions.TransformExtensions.FindTransformContainingName("Root", transform, ref m_CharacterRoot, true, false);
        if(m_CharacterRoot == null) {
            m_CharacterRoot = transform;
        }

        transform.eulerAngles = ROTATION;
        // The anchor's local position at setup becomes the backward resting spot.
        m_StartPosition = characterAnchor.transform.localPosition;
        UpdateTranformPositions();
        base.Initialize(characterId, characterData);
    }

    public void MoveForward(bool immediate = false) {
        // Repeat calls while already forward do nothing.
        if (!m_IsForward) {
            m_IsForward = true;
            if (immediate) {
                // An immediate move skips the tween, animation, sound and OnMoveDone, so the
                // ChooseMe timer is not started.
                m_CharacterAnchor.localPosition = m_ForwardPosition;
            } else {
                if (m_Animator != null && m_AnimatorData != null) {
                    m_Animator.SetFloat(m_AnimatorData.SpeedHash, m_AnimatorData.NeutralWalk);
                }
                MoveToTransform(m_ForwardPosition);
                AudioManager.Instance.PlaySFX(string.Format(MOVE_FORWARD_SFX_FORMAT, m_CharacterId.ToString().EnumToAssetName()), false, 0f, 1f);
            }
        }
    }

    public void MoveBackward(bool immediate = false) {
        if (m_IsForward) {
            m_IsForward = false;
            if (immediate) {
                m_CharacterAnchor.localPosition = m_StartPosition;
            } else {
                if (m_Animator != null && m_AnimatorData != null) {
                    // A negative speed parameter is used for the backward walk.
                    m_Animator.SetFloat(m_AnimatorData.SpeedHash, -m_AnimatorData.NeutralWalk);
                }
                MoveToTransform(m_StartPosition);
            }
        }
    }

    public void PlayChooseMe() {
        if (m_Animator != null && m_AnimatorData != null) {
            m_Animator.SetTrigger(m_AnimatorData.ChooseMeHash);
        }
    }

    public void SetAnimatorSpeed(float speed) {
        if (m_Animator != null) {
            m_Animator.speed = speed;
        }
    }

    public void Refresh() {
        for (int i = 0; i < CharacterComponents.Count; i++) {
            CharacterComponents[i].Refresh();
        }
    }

    public void ToggleAnimations(bool isActive) {
        m_Animator.enabled = isActive;
    }
    #endregion
    #region Private Functions
    private void MoveToTransform(Vector3 position) {
        float timeDelay = 0f;

        // Tween time is scaled by the distance left so a reversal midway is not slower than
        // needed. Example: full path 2 with the anchor 0.5 from start: forward takes (1 - 0.25) *
        // 0.5 = 0.375 s, backward takes 0.25 * 0.5 = 0.125 s.
        if (m_IsForward) {
            timeDelay = (1f - (Vector3.Distance(m_CharacterAnchor.localPosition, m_StartPosition) / Vector3.Distance(m_StartPosition, m_ForwardPosition))) * TIME_FOR_FULL_MOVE;
        } else {
            timeDelay = (Vector3.Distance(m_CharacterAnchor.localPosition, m_StartPosition) / Vector3.Distance(m_StartPosition, m_ForwardPosition)) * TIME_FOR_FULL_MOVE;
        }

        Hashtable table = new Hashtable();
        table.Add("position", position);
        table.Add("time", timeDelay);
        table.Add("easetype", iTween.EaseType.easeInQuad);
        table.Add("islocal", true);
        // iTween calls OnMoveDone by name on this gameObject when the tween ends.
        table.Add("oncomplete", nameof(OnMoveDone));
        table.Add("oncompletetarget", gameObject);

        iTween.MoveTo(m_CharacterAnchor.gameObject, table);
        m_IsMoving = true;
    }

    private void OnMoveDone() {
        m_IsMoving = false;
        if (m_Animator != null && m_AnimatorData != null) {
            m_Animator.SetFloat(m_AnimatorData.SpeedHash, 0f);
        }
        if (m_IsForward) {
            // Starts the idle ChooseMe countdown only after the character has arrived at the
            // forward spot.
            m_UniqueAnimationTimer.Start(Random.Range(m_UniqueAnimationDelay.x, m_UniqueAnimationDelay.y));
        }
    }

    private void UpdateTranformPositions() {
        m_Position = m_CharacterAnchor.position;
        // Example: anchor x 340 with factor 170 gives x 2.
        m_Position.x /= m_CameraDependentScaleFactor;
        // This object takes its parent's z (or 0 with no parent), while the root bone takes the
        // anchor's z. When the root fell back to this same transform, the second write wins.
        m_Position.z = transform.parent == null ? 0f : transform.parent.position.z;
        transform.position = m_Position;
        m_Position.z = m_CharacterAnchor.position.z;
        m_CharacterRoot.position = m_Position;
    }

    public override void LowEndOptimization() {
        base.LowEndOptimization();

        // Turns hair movement off after the base low-end settings are applied.
        m_EnableHairMovement = false;
    }
    #endregion
}
