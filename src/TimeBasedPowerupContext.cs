using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using JalriZa.Extensions;
using UnityEngine;

/// <summary>
/// A character's powerup that lasts a set time once its coin is collected (begin, loop and end
/// states). Its values come from configuration, and POWERUP armour enhancements lengthen it. The
/// player context advances it in its ride frames.
/// </summary>
public class TimeBasedPowerupContext : Context, ITieredOptimization
{
    #region Constants
    private const string CONFIG_KEY_DURATION = "Duration";
    private const float DEFAULT_DURATION = 10f;
    private const string CONFIG_KEY_ENHANCEMENT_MULTIPLIERS = "PowerupEnhancementMultipliers";
    private const string LOOPING_SFX_TAG = "POWERUP_LOOP_SFX";
    private const float OUTLINE_FADE_TIME = 0.5f;
    #endregion

    #region Serialized Variables
    /// <summary>
    /// Prefix of this powerup's configuration keys ("Duration" is read as prefix + "Duration").
    /// </summary>
    [Header("Powerup")]
    [SerializeField] protected string m_ConfigKeyPrefix = string.Empty;
    [SerializeField] protected bool m_CanHillSlide = true;

    [Header("Outline")]
    [SerializeField] protected Renderer m_OutlineQuad;

    [Header("SFX")]
    [SerializeField] protected AudioClip m_LoopStartSFX;
    [SerializeField] protected AudioClip m_LoopSFX;
    [SerializeField] protected AudioClip m_LoopEndSFX;
    [SerializeField] protected List<AudioClip> m_RandomSFXs = new List<AudioClip>();
    #endregion

    #region Protected Variables
    protected PlayerContext m_PlayerContext;
    protected InGameCharacterBehaviour m_CharacterBehaviour;
    protected PetalGenerator m_PetalGenerator;
    protected EmberGenerator m_EmberGenerator;
    protected ObstacleGenerator m_ObstacleGenerator;
    #endregion

    #region Private Variables
    private float m_EnhancementMultiplier = 1f;
    private float m_PowerupTimeLeft;
    private bool m_IsActive;
    private StoppableCoroutine m_OutlineFade;
    #endregion

    #region Properties/Accessors
    public PlayerContext PlayerContext { get { return m_PlayerContext; } }
    public PetalGenerator PetalGenerator { get { return m_PetalGenerator; } }
    public ObstacleGenerator ObstacleGenerator { get { return m_ObstacleGenerator; } }

    /// <summary>
    /// Whether the rider still slides down hills while the powerup is on.
    /// </summary>
    public bool CanHillSlide { get { return !m_IsActive || m_CanHillSlide; } }

    public bool IsActive { get { return m_IsActive; } }

    /// <summary>
    /// From the configured list, by the number of POWERUP enhancements (1 for none or on the first ride).
    /// </summary>
    public float EnhancementMultiplier { get { return m_EnhancementMultiplier; } }

    public float PowerupDuration { get { return GetFloatProperty(CONFIG_KEY_DURATION, DEFAULT_DURATION) * m_EnhancementMultiplier; } }

    public float PowerupTimeLeft { get { return m_PowerupTimeLeft; } }

    /// <summary>
    /// Share of the powerup time left, from 1 down to 0.
    /// </summary>
    public float PowerupRatioLeft
    {
        get
        {
            float duration = PowerupDuration;
            return duration > 0f ? Mathf.Clamp01(m_PowerupTimeLeft / duration) : 0f;
        }
    }
    #endregion

    #region Base Class Overrides
    /// <summary>
    /// The player context advances the powerup in UpdatePowerup.
    /// </summary>
    protected override void Update()
    {
    }
    #endregion

    #region Public Methods
    public virtual void Initialize(PlayerContext playerContext, InGameCharacterBehaviour characterBehaviour, PetalGenerator petalGenerator, EmberGenerator emberGenerator, ObstacleGenerator obstacleGenerator)
    {
        m_PlayerContext = playerContext;
        m_CharacterBehaviour = characterBehaviour;
        m_PetalGenerator = petalGenerator;
        m_EmberGenerator = emberGenerator;
        m_ObstacleGenerator = obstacleGenerator;

        m_EnhancementMultiplier = 1f;
        ArrayList multipliers = GenericFunctions.GetConfigurationArrayList(CONFIG_KEY_ENHANCEMENT_MULTIPLIERS);
        RideDefinition ride = playerContext.RideDefinition;
        if (multipliers != null && !ride.IsFTUX)
        {
            int count = ride.CharacterData.Enhancements.FindAll(x => x == eArmourId.eEnhancement.POWERUP).Count;
            if (count > 0 && multipliers.Count > 0)
            {
                float.TryParse(multipliers[Mathf.Min(count, multipliers.Count) - 1].ToString(), out m_EnhancementMultiplier);
            }
        }

        if (m_OutlineQuad != null)
        {
            FadeExtensions.SetRendererAlpha(m_OutlineQuad, 0f);
            m_OutlineQuad.enabled = false;
        }

        // The device tier picks the effects before the derived powerups set up from them.
        this.Optimize();
    }

    /// <summary>
    /// Starts (or restarts) the powerup for its full time.
    /// </summary>
    public virtual void StartPowerup()
    {
        m_IsActive = true;
        m_PowerupTimeLeft = PowerupDuration;
        SetCurrentState(ePowerupStateId.BEGIN_STATE);
    }

    /// <summary>
    /// Ends the powerup at once (its end state calls this once the outline is hidden).
    /// </summary>
    public virtual void StopPowerup()
    {
        m_IsActive = false;
        m_PowerupTimeLeft = 0f;

        if (m_CurrentState != null)
        {
            SetCurrentState(null);
        }

        ToggleOutlineQuad(false, true, null);
        StopLoopingSFX(false);
    }

    /// <summary>
    /// Counts the powerup time down and runs its state, once per ride frame.
    /// </summary>
    public void UpdatePowerup()
    {
        if (!m_IsActive)
        {
            return;
        }

        m_PowerupTimeLeft = Mathf.Max(0f, m_PowerupTimeLeft - Time.deltaTime);
        UpdateCurrentState();
    }

    /// <summary>
    /// Shows or hides the screen outline of the powerup, faded unless immediate.
    /// </summary>
    public void ToggleOutlineQuad(bool show, bool immediate, Action onDone)
    {
        if (m_OutlineFade != null)
        {
            m_OutlineFade.Stop();
            m_OutlineFade = null;
        }

        if (m_OutlineQuad == null)
        {
            if (onDone != null)
            {
                onDone();
            }
            return;
        }

        m_OutlineQuad.enabled = true;

        if (immediate)
        {
            FadeExtensions.SetRendererAlpha(m_OutlineQuad, show ? 1f : 0f);
            OnOutlineFaded(show, onDone);
        }
        else
        {
            m_OutlineFade = this.StartStoppableCoroutine(FadeExtensions.FadeRenderer(m_OutlineQuad, show ? 1f : 0f, OUTLINE_FADE_TIME,
                                                                                      () => OnOutlineFaded(show, onDone)), true);
        }
    }

    public void PlayLoopingSFX()
    {
        if (!AudioManager.IsInstanceNull && !AudioManager.Instance.IsLoopingSFXPlaying(LOOPING_SFX_TAG))
        {
            AudioManager.Instance.PlayLoopingSFX(LOOPING_SFX_TAG, m_LoopStartSFX, m_LoopSFX, m_LoopEndSFX);
        }
    }

    /// <summary>
    /// Immediate removes the loop at once; otherwise it ends with its end clip.
    /// </summary>
    public void StopLoopingSFX(bool immediate)
    {
        if (!AudioManager.IsInstanceNull && AudioManager.Instance.IsLoopingSFXPlaying(LOOPING_SFX_TAG))
        {
            if (immediate)
            {
                AudioManager.Instance.RemoveLoopingSFX(LOOPING_SFX_TAG);
            }
            else
            {
                AudioManager.Instance.StopLoopingSFX(LOOPING_SFX_TAG);
            }
        }
    }

    public void PlayRandomSFX()
    {
        if (m_RandomSFXs.Count > 0)
        {
            AudioManager.Instance.PlayRandomSFX(m_RandomSFXs.ToArray());
        }
    }
    #endregion

    #region Protected/Private Methods
    /// <summary>
    /// A configuration value of this powerup.
    /// </summary>
    protected float GetFloatProperty(string key, float defaultValue)
    {
        return ConfigurationManager.Instance.GetFloatValue(m_ConfigKeyPrefix + key, defaultValue);
    }

    private void OnOutlineFaded(bool show, Action onDone)
    {
        m_OutlineFade = null;
        m_OutlineQuad.enabled = show;

        if (onDone != null)
        {
            onDone();
        }
    }
    #endregion

    #region TieredOptimization
    public virtual void HighEndOptimization()
    {
    }

    public virtual void MidEndOptimization()
    {
    }

    public virtual void LowEndOptimization()
    {
    }

    public virtual void LowEndAndroidOptimization()
    {
        LowEndOptimization();
    }
    #endregion
}
