/*
 * Drops one star from a random point high above the player onto a lane of the path ahead, then
 * plays an impact and destroys itself. Initialize stores the owner, petal generator and completion
 * callback and places the star. StartMoving picks the landing point and subscribes to movement
 * updates, and each update steps the star toward that point. StartImpactAnimation then snaps the
 * star onto the point, spawns a super petal and starts the tweens. When the ring tween ends,
 * OnImpactDone passes the star to the callback before destroying it, so the caller can reclaim the
 * attached particle systems.
 */
using TelraTia.Extensions;
using JalriZa.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A temporary spawnable that moves towards the path with set parameters then when it reaches its purpose, will get destroyed.
/// </summary>
public class FallingStar : Projectile {
#region Serialized Variables
    [SerializeField] Vector3 m_StartingPosition = new Vector3(0f, 100f, 500f);
    [SerializeField] float m_MaxHorizontalOffset = 100f;
    [Header("Star Components")]
    [SerializeField] GameObject m_Star;
    [SerializeField] GameObject m_Ring;
#endregion

#region Private Variables
    PetalGenerator m_PetalGenerator = null;

    ParticleSystem m_Trail = null;
    ParticleSystem m_Explosion = null;
    Vector3 m_TargetPosition = Vector3.zero;
    bool m_HasReachedTarget = false;

    System.Action<FallingStar> m_OnImpactDone;

    static readonly Vector3 START_EXPLOSTION_SCALE = new Vector3(12f, 0f, 12f);

    const float FADE_IN_TIME = 0.4f;
    const float IMPACT_ANIM_TIME = 1.4f;
    List<Renderer> m_Renderers;
#endregion

#region Properties/Accessors
    /// <summary>
    /// Straight-line distance to the player divided by Speed, which reads the owner, so this is
    /// only meaningful after Initialize. Example: about 510 units at an effective speed of 60 gives
    /// 8.5 seconds.
    /// </summary>
    public float ApproximateFallTime { get { return (transform.position - FrameUpdateVariables.CenteredPosition).magnitude / Speed; } }

    /// <summary>
    /// Filled once, inactive children included, on first use in StartMoving. By then the trail and
    /// explosion are parented here, so their particle renderers fade along with the star, which is
    /// why the effect setters reset alpha on reuse.
    /// </summary>
    List<Renderer> Renderers {
        get {
            if (m_Renderers == null) {
                m_Renderers = new List<Renderer>(GetComponentsInChildren<Renderer>(true));
            }
            return m_Renderers;
        }
    }

    #region ParticleSystems
    public ParticleSystem TrailEffect {
        get { return m_Trail; }
        set {
            m_Trail = value;
            if (m_Trail != null) {
                m_Trail.transform.parent = transform;
                m_Trail.transform.localPosition = Vector3.zero;

                // Resetting color's alpha which might have fully faded before being re-used
                var renderer = m_Trail.GetComponent<Renderer>();
                if (renderer != null) {
                    Color color = renderer.material.color;
                    color.a = 1f;
                    renderer.material.color = color;
                }
            }
        }
    }

    public ParticleSystem ExplosionEffect {
        get { return m_Explosion; }
        set {
            m_Explosion = value;
            if (m_Explosion != null) {
                m_Explosion.transform.parent = transform;
                m_Explosion.transform.localPosition = Vector3.zero;

                // Resetting color's alpha which might have fully faded before being re-used
                var renderer = m_Explosion.GetComponent<Renderer>();
                if (renderer != null) {
                    Color color = renderer.material.color;
                    color.a = 1f;
                    renderer.material.color = color;
                }
            }
        }
    }
    #endregion
#endregion

#region Base Class Overrides
	protected override void OnDestroy() {
        base.OnDestroy();
        if (m_Star != null) { iTween.Stop(m_Star); }
        if (m_Ring != null) { iTween.Stop(m_Ring); }
    }
#endregion

#region Public Methods
    /// <summary>
    /// Must precede StartMoving, because Speed needs the owner and the fall-time estimate reads the
    /// position set here.
    /// </summary>
    public void Initialize(PlayerContext owner, PetalGenerator petalGenerator, System.Action<FallingStar> onImpactDone) {
        base.Initialize(owner);
        m_PetalGenerator = petalGenerator;
        m_OnImpactDone = onImpactDone;

        transform.position = FrameUpdateVariables.CenteredPosition + m_StartingPosition + new Vector3(Random.Range(-m_MaxHorizontalOffset, m_MaxHorizontalOffset), 0f, 0f);
    }

    public void StartMoving(Vector3 startPosition, float startOffset) {
        // Setting up target on the path
        m_LaneOffset = 2.6f * Random.Range(-1, 2); // Targets one of the three lanes
        m_TargetPosition = GetPosition(FrameUpdateVariables.PathPointIndexAheadOf(startPosition, ref startOffset, 0f));

        // Make sure the Ring is off when it starts moving
        m_Ring.SetActive(false);

        // Starting move
        StartMoving();

        // Render Trail
        if (m_Trail != null) {
            m_Trail.Play();
        }

        // Fade In Effect
        this.StartStoppableCoroutine(FadeExtensions.FadeInRenderer(Renderers, FADE_IN_TIME, null), true);
    }

    protected override void OnMovementUpdated(Vector3 displacement) {
        base.OnMovementUpdated(displacement);

        // Movement
        if (!m_HasReachedTarget) {
            MoveToTarget();
        }
    }
#endregion

#region Private Methods
    void MoveToTarget() {
        // Snaps once the remaining distance fits within one frame's step, so the star cannot
        // overshoot and oscillate. Example: an effective speed of 60 with a 0.016 s frame gives a
        // 0.96 step, so any distance up to 0.96 triggers the impact.
        if (Vector3.Distance(m_TargetPosition, transform.position) <= Speed * Time.deltaTime) {
            StartImpactAnimation();
        } else {
            Vector3 direction = (m_TargetPosition - transform.position).normalized;
            transform.position += direction * Speed * Time.deltaTime;
        }
    }

    void StartImpactAnimation() {
        // Make sure it's all the way down
        transform.position = m_TargetPosition;
        m_HasReachedTarget = true;

        // Generate Power Petal
        if (m_PetalGenerator != null) {
            m_PetalGenerator.SpawnPetal(m_TargetPosition, SegmentLaneCell.eType.PETAL_SUPER);
        }

        // Attached Particles
        if (m_Trail != null) {
            m_Trail.Stop();
        }

        if (m_Explosion != null) {
            m_Explosion.Play();
        }

        // Fade Out
        this.StartStoppableCoroutine(FadeExtensions.FadeRenderer(Renderers, 0f, 0.84f, null), true);

        // Start Ring effect
        Hashtable args = new Hashtable();
        // Star
        args.Add("scale", Vector3.zero);
        args.Add("islocal", true);
        args.Add("time", 0.28f);
        args.Add("easetype", iTween.EaseType.easeOutCubic);
        args.Add("yieldatstart", false);
        iTween.ScaleTo(m_Star, args);

        // Explosion
        args["scale"] = START_EXPLOSTION_SCALE;
        args["time"] = IMPACT_ANIM_TIME;
        args["easetype"] = iTween.EaseType.easeOutQuint;
        // The same Hashtable is reused for the ring, so the ring tween also keeps islocal and
        // yieldatstart. The oncomplete entries make iTween call OnImpactDone on this object when
        // the ring finishes.
        args.Add("oncomplete", "OnImpactDone");
        args.Add("oncompletetarget", gameObject);
        m_Ring.SetActive(true);
        iTween.ScaleTo(m_Ring, args);
    }

    /// <summary>
    /// The callback runs before destruction so the pool owner can reparent the trail and explosion
    /// away from this object first; otherwise they would be destroyed with it.
    /// </summary>
    void OnImpactDone() {
        if (m_OnImpactDone != null) {
            m_OnImpactDone.Invoke(this);
        }
        DestroyProjectile(true);
    }
#endregion
}
