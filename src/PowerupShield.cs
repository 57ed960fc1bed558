using TelraTia.Extensions;
using System.Collections;
using UnityEngine;

/// <summary>
/// PowerupShield will block obstacles from hitting the player.
/// </summary>
public class PowerupShield : MonoBehaviour {
    protected ParticleSystem SpeedLines { get { return m_SpeedLines; } }
    protected ParticleSystem GlowEffect { get { return m_GlowEffect; } }
    /// <summary>
    /// A fade is in progress while its coroutine handle is set. The handle is cleared at the end of
    /// FadeShieldRenderer.
    /// </summary>
    public bool IsFading { get { return m_ShieldFadingRoutine != null; } }
    protected Transform Shield { get { return m_Shield.transform; } }

    private const int MAX_PARTICLE_COUNT = 200;

    #region Serialized Variables
    [Header("Position Offset")]
    [SerializeField] private Vector3 m_OffsetFromPlayer = Vector3.zero; // Useful to adapt the position to different models/animations
    [Header("Collision Detection")]
    [SerializeField] private BoxCollider m_Collider;
    [Header("Visuals")]
    [SerializeField] private Renderer m_Shield;
    [SerializeField] private ParticleSystem m_SpeedLines;
    [SerializeField] private ParticleSystem m_GlowEffect;
    #endregion

    #region Private Variables
    private StoppableCoroutine m_ShieldFadingRoutine = null;
    private PlayerContext m_PlayerContext = null;
    private float m_OriginalAlpha = 1f;
    #endregion

    #region MonoBehaviour Methods
    private void OnTriggerEnter(Collider collider) {
        if (m_PlayerContext != null && collider.CompareTag("PathItem")) {
            var pathDetection = collider.GetComponent<PathItemCollision>();
            if (pathDetection != null && pathDetection.PathItem != null && pathDetection.PathItem is LethalObstacle) {
                // Lethal obstacles that touch the shield are sent to the player's own collision
                // handling. Anything else passes through untouched.
                m_PlayerContext.OnPathItemCollision(pathDetection.PathItem);
            }
        }
    }

    private void OnDestroy() {
        // The material is a per-instance copy made in Initialize, so it is destroyed here with the
        // shield.
        Destroy(m_Shield.sharedMaterial);
        m_Shield.sharedMaterial = null;
    }
    #endregion

    #region Public Methods
    public virtual void Initialize(PlayerContext playerContext) {
        m_PlayerContext = playerContext;

        // With the anchor, x and z go on the anchor and only y on this transform. Without it, the
        // whole offset is applied under the player.
        Transform anchor = m_PlayerContext.transform.Find(ANCHOR_NAME);
        if (anchor != null) {
            // The Anchor Y position is never adjusted to stay within the same plane that mesh transitions use to fade. However we can't just parent this to the player
            anchor.localPosition = new Vector3(m_OffsetFromPlayer.x, 0f, m_OffsetFromPlayer.z);
            transform.parent = anchor;
            transform.localPosition = new Vector3(0f, m_OffsetFromPlayer.y, 0f);
        } else {
            transform.parent = m_PlayerContext.transform;
            transform.localPosition = m_OffsetFromPlayer;
        }

        // Instantiate the Shield's material to change the Alpha to have the Shield fade in and out when needed
        m_Shield.sharedMaterial = Instantiate(m_Shield.sharedMaterial);
        m_OriginalAlpha = m_Shield.sharedMaterial.color.a;

        // Disable Collider and VFX on Initialize to make sure they won't be activated through Awake
        EnableComponents(false);
    }

    public void Activate() { EnableComponents(true); }

    public virtual void UpdateShield() {
        EnableSpeedLines(true);
    }

    /// <summary>Fades out the Shield and once the material's alpha is restored (disabled) will turn off any running FXs</summary>
    /// <param name="onDisabled">Callback fired once the Shield has been fully disabled</param>
    public void FadeOutAndDisable(System.Action onDisabled) {
        // A running fade is stopped first so two fades never write the alpha at once.
        if (m_ShieldFadingRoutine != null) { m_ShieldFadingRoutine.Stop(); }
        m_ShieldFadingRoutine = this.StartStoppableCoroutine(FadeShieldRenderer(false, onDisabled), true);
    }

    public void Disable() { EnableComponents(false); }
    #endregion

    #region Protected/Private Methods
    private void EnableComponents(bool enable) {
        // Colliders
        m_Collider.enabled = enable;

        // Shield
        Color color = m_Shield.sharedMaterial.color;
        // Disabling sets alpha to 0 as well as turning the renderer off, so a later fade starts
        // from transparent.
        color.a = enable ? m_OriginalAlpha : 0f;
        m_Shield.sharedMaterial.color = color;
        m_Shield.enabled = enable;

        // FXs
        EnableSpeedLines(enable);
        if (m_GlowEffect != null) {
            if (enable) m_GlowEffect.Play();
            else m_GlowEffect.Stop();
        }
    }

    private void EnableSpeedLines(bool play) {
        if (m_SpeedLines != null) {
            // Speed lines play only at exactly max speed and stop below it. UpdateShield re-checks
            // this every frame.
            if (play && FrameUpdateVariables.Speed == FrameUpdateVariables.MaxSpeed) {
                if (!m_SpeedLines.isPlaying) m_SpeedLines.Play();
            } else if (m_SpeedLines.isPlaying) {
                m_SpeedLines.Stop();
            }
        }
    }

    IEnumerator FadeShieldRenderer(bool enable, System.Action onFadeDone) {
        // When the renderer is already in the target state, the fade is skipped and only the
        // callback and final state run.
        if (m_Shield.enabled != enable) {
            m_Shield.enabled = true; // Make sure it's enabled

            // Quick Fade to have an orb form around the Player
            var color = m_Shield.sharedMaterial.color;
            // At the 0.4 second fade time and 60 fps, i grows by about 0.042 per frame, so the
            // fade takes about 24 frames. The value is set exactly after the loop to avoid
            // stopping short.
            for (float i = 0f; i < 1f; i += Time.deltaTime / FADE_SHIELD_TIME) {
                color.a = m_OriginalAlpha * (enable ? i : (1f - i));
                m_Shield.sharedMaterial.color = color;
                yield return null;
            }
            color.a = enable ? m_OriginalAlpha : 0f;
            m_Shield.sharedMaterial.color = color;

            m_Shield.enabled = enable; // Turn on or off to avoid having it on with the material set to alpha 0%
        }

        // Callback
        if (onFadeDone != null) { onFadeDone.Invoke(); }

        // The callback fires before the components change, so the invincibility toggle in the loop
        // state runs while the shield is still visible.
        if (enable) { Activate(); }
        else { Disable(); }

        m_ShieldFadingRoutine = null;
    }
    #endregion

    public const float FADE_SHIELD_TIME = 0.4f; // Time it takes Shield to fade in and out

    private const string ANCHOR_NAME = "MovementAnchor/SpecializedAnchor";
}
