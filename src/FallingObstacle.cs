/*
 * Timed obstacle that, when triggered, either only shakes or shakes and then falls, picked at
 * random on every reposition. Reposition picks the state, moves the position anchor sideways to
 * match, resets the rotation anchor, runs the base placement and then looks up the fall clip for
 * this side. On trigger a random shake sound plays, followed by the shake clip or the fall clip.
 * For a fall, a timer ticked by player displacement fires the impact event, sound and particles
 * shortly before the clip ends.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Obstacle that needs to get to close before falling (timer)
/// </summary>
public class FallingObstacle : TimeToReachObstacle
{
    private const string SHAKE_ANIM = "Shake";
    /// <summary>
    /// Filled with m_SideIdentifier, so a side of Left looks up the clip ShakeAndFallLeft.
    /// </summary>
    private const string FALL_ANIM_FORMAT = "ShakeAndFall{0}";
    /// <summary>
    /// Makes the fall timer end 0.2 before the fall clip does: a clip of length 1.5 gives a timer
    /// of 1.3.
    /// </summary>
    private const float FALL_TIMER_ADJUSTMENT = -0.2f;

    private enum eFallingType
    {
        FALL,
        SHAKE,
    };

    [Header("Falling")]
    [SerializeField]
    private Animation m_Animation = null;
    [SerializeField]
    private ParticleSystem m_FallParticles = null;
    [SerializeField]
    private Transform m_Parent = null;
    [SerializeField]
    private string m_SideIdentifier;
    [SerializeField]
    private float m_FallingOffset = 1;

    [Header("Position")]
    [SerializeField]
    private Transform m_PositionAnchor = null;
    [SerializeField]
    private float m_NoMoveOffset = 0;

    [Header("Rotation")]
    [SerializeField]
    private Transform m_RotationAnchor = null;
    [SerializeField]
    private Vector3 m_StartRotation = Vector3.zero;

    [Header("SFX")]
    [SerializeField]
    private List<AudioClip> m_ShakeSFXs = new List<AudioClip>();
    [SerializeField]
    private AudioClip m_ImpactSFX = null;

    private eFallingType m_State = eFallingType.FALL;
    private AnimationClip m_FallClip = null;
    /// <summary>
    /// Ticked only from OnPlayerDisplacement.
    /// </summary>
    private Timer m_FallTimer = new Timer(0);

    public override void Initialize()
    {
        base.Initialize();
        m_FallTimer.IsHandlingPauseManager = true;
    }

    public override void Reposition(Vector3 worldPosition, Vector3 lookAt, Vector3 laneOffset)
    {
        // The state must be chosen first because SetPosition reads it.
        SetFallingState();

        SetPosition();
        SetRotation();

        base.Reposition(worldPosition, lookAt, laneOffset);
        SetFallAnimation();
    }

    protected override void LoadSkin(Transform parent)
    {
        // Ignores the given parent and builds the skin under m_Parent instead.
        base.LoadSkin(m_Parent);

        // Falling Skin
        LethalObstacleSkin skin = m_Skin;
        if (skin != null)
        {
            FallingObstacleSkin fallingSkin = skin as FallingObstacleSkin;
            // Fall particles from a falling skin replace the serialized ones; a plain lethal skin
            // leaves the serialized value in place.
            if (fallingSkin != null && fallingSkin.FallParticles != null)
            {
                m_FallParticles = fallingSkin.FallParticles;
            }
        }
    }

    protected override void OnPlayerDisplacement(Vector3 movementVector)
    {
        base.OnPlayerDisplacement(movementVector);

        m_FallTimer.Update();
    }

    protected override void UpdateTimeValues()
    {
        base.UpdateTimeValues();

        if (m_FallClip != null)
        {
            // When a fall clip exists, the trigger threshold becomes its length, replacing the
            // value the base computed.
            m_TimeThreshold = m_FallClip.length;
        }
    }

    protected override void TriggerObstacle()
    {
        base.TriggerObstacle();

        // The shake sound plays in both states, even when the animation or the clip is missing.
        AudioManager.Instance.PlayRandomSFX(m_ShakeSFXs.ToArray());
        if (m_Animation != null && m_FallClip != null)
        {
            // A shake-only trigger starts no timer, so OnObstacleFallen does not run for it.
            if (m_State == eFallingType.SHAKE)
            {
                m_Animation.Play(SHAKE_ANIM);
            }
            else
            {
                m_Animation.Play(m_FallClip.name);

                // Assigned rather than added, so repeated triggers keep a single callback.
                m_FallTimer.m_OnDone = OnObstacleFallen;
                m_FallTimer.Start(m_FallClip.length + FALL_TIMER_ADJUSTMENT);
            }
        }
    }

    private void SetFallingState()
    {
        List<eFallingType> states = new List<eFallingType>((eFallingType[])System.Enum.GetValues(typeof(eFallingType)));

        if (states.Count > 0)
        {
            // Both enum values are equally likely, because the int overload of Random.Range
            // excludes its upper bound.
            m_State = states[Random.Range(0, states.Count)];
        }
    }

    private void SetPosition()
    {
        if (m_PositionAnchor != null)
        {
            Vector3 localPosition = m_PositionAnchor.transform.localPosition;

            if (m_State == eFallingType.FALL)
            {
                localPosition.x = m_FallingOffset;
            }
            else
            {
                localPosition.x = m_NoMoveOffset;
            }

            m_PositionAnchor.transform.localPosition = localPosition;
        }
    }

    private void SetRotation()
    {
        if (m_RotationAnchor != null)
        {
            m_RotationAnchor.transform.eulerAngles = m_StartRotation;
        }
    }

    private void SetFallAnimation()
    {
        string FALL_ANIM = string.Format(FALL_ANIM_FORMAT, m_SideIdentifier);
        // When the clip is not found, m_FallClip keeps its previous value, which may still be
        // null.
        if (m_Animation.GetClip(FALL_ANIM) != null)
        {
            m_FallClip = m_Animation.GetClip(FALL_ANIM);
        }
    }

    private void OnObstacleFallen()
    {
        GameEvents.Fire(GameEvent.OnDynamicObstacleTriggered, this);
        AudioManager.Instance.PlaySFX(m_ImpactSFX);
        if (m_FallParticles != null)
        {
            m_FallParticles.Play();
        }
    }
}
