/*
 * One reward box in the daily bonus popup: it reads its ember amount from remote config, shows it
 * in the title, animates rotating, pulsing god rays each frame, and reports to the popup through
 * callbacks given in Initialize. A regular box grants embers as soon as it is tapped; an ad box
 * first passes an optional shape age gate and then requests a reward ad, leaving the grant to the
 * popup. When the popup confirms, StartBouncyScale plays the ember flight, whose explode step
 * fades this box and signals the popup once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.AgeGates;
using JalriZa.Extensions;

public class DailyBonusReward : MonoBehaviour
{
    public const string DAILY_BONUS_CURRENCY_MESSAGE = "DailyBonus";

    private const int DEFAULT_EMBER_VALUE = 10;

    private const string TITLE_FORMAT = "{0} {1}";
    private const string NO_AD_REWARD_CONFIG_KEY = "DailyBonusNoAdReward";
    private const string AD_REWARD_CONFIG_KEY = "DailyBonusAdReward";

    private const float GOD_RAY_ALPHA_DEFAULT = 0.5f;

    private const string DAILY_BONUS_LOCATION = "DAILY_BONUS";
    
    public enum eRewardButtonType
    {
        REGULAR,
        ADINCENTIVE
    }

    /// <summary>
    /// Chooses both the config key for the reward and the tap behaviour in OnRewardButtonFired.
    /// </summary>
    public eRewardButtonType m_RewardButtonType;

    [SerializeField] private UIButton m_RewardButton;
    [SerializeField] private UIPanel m_Panel;

    [SerializeField] private bool m_CheckForWifi;

    [Header("Title")]
    [SerializeField] private string m_TitleKey;
    [SerializeField] private TextMesh m_TitleText;
    [SerializeField] private TextOutline m_TextOutline;

    private int m_EmberReward;
    public int EmberReward { get { return m_EmberReward; } }
    private Transform m_SteeringTarget;
    private Action<DailyBonusReward> m_OnFired;
    private Action m_OnExplode;
    private Action m_OnFirstParticleReachedTarget;

    [Header("GodRays")]
    [SerializeField] Transform m_GodRayAnchor;
    [SerializeField] float m_TurnSpeed;
    [Space]
    [SerializeField] float m_GodRayIntensityFactor = 1f;
    
    /// <summary>
    /// Set when a pick deactivates the button; RemoveButtonTouches keeps the selected box in place
    /// and slides the others offscreen.
    /// </summary>
    private bool m_IsSelected;

    [Header("Positions")]
    [SerializeField] float m_MoveTime;
    [SerializeField] Transform m_OffscreenTransform;

    [Header("FX")]
    [SerializeField] private BouncyScale m_Bounce;
    [SerializeField] private EmberScaleAndBounce m_EmberScaleAndBounce;

    [Header("SFX")]
    [SerializeField] private AudioClip m_EmberDailyBonusSFX;
    [SerializeField] private AudioClip m_EmberDailyJingle;

    [SerializeField] private float m_FadeTime;

    private LandanoSprite[] m_GodRaySprites;
    private float m_GodRayAnimationTime;
    private float[] m_GodRaysStartTimes;

    private Coroutine m_ExplosionFade;

    #region Unity Methods

    private void Update()
    {
        UpdateGodRaysAnimation();
    }

    private void OnDestroy()
    {
        if (m_ExplosionFade != null)
        {
            StopCoroutine(m_ExplosionFade);
            m_ExplosionFade = null;
        }
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Supplies the popup callbacks and the god ray arrays that UpdateGodRaysAnimation reads. The
    /// reward falls back to 10 when the config key is absent; with 25 configured and a localized
    /// text "Embers" the title reads "25 Embers".
    /// </summary>
    public void Initialize(Transform steeringTarget, Action<DailyBonusReward> onFired, Action onExplode, Action onFirstParticleReachedTarget)
    {
        m_SteeringTarget = steeringTarget;
        m_OnFired = onFired;
        m_OnExplode = onExplode;
        m_OnFirstParticleReachedTarget = onFirstParticleReachedTarget;

        m_RewardButton.ButtonFiredResponse += OnRewardButtonFired;

        string rewardKey = (m_RewardButtonType == eRewardButtonType.ADINCENTIVE ? AD_REWARD_CONFIG_KEY : NO_AD_REWARD_CONFIG_KEY);
        m_EmberReward = ConfigurationManager.Instance.GetIntValue(rewardKey, DEFAULT_EMBER_VALUE);

        m_TitleText.text = string.Format(
            TITLE_FORMAT,
            m_EmberReward.ToString(),
            LocalizationManager.Instance.GetLocalizedString(m_TitleKey));

        m_TextOutline.TakeOutline();

        m_GodRaySprites = m_GodRayAnchor.GetComponentsInChildren<LandanoSprite>();
        m_GodRaysStartTimes = new float[m_GodRaySprites.Length];

        // Random phases in [0, π) spread the rays' pulses; π covers one full period of the
        // absolute sine used below.
        for (int n=0; n!= m_GodRaySprites.Length; n++)
        {
            m_GodRaysStartTimes[n] = UnityEngine.Random.Range(0, Mathf.PI);
        }
    }

    #endregion

    #region Reward Button

    public void OnRewardButtonFired()
    {
        // The age gate is on unless the config flag is false; success goes to
        // ShapeAgeGateSucceeded, cancel and failure to ShapeAgeGateFailed.
        if (m_RewardButtonType == eRewardButtonType.ADINCENTIVE)
        {
            if (ConfigurationManager.Instance.GetBoolValue("UseShapeGateForIncentivizedAd", true))
            {
                AgeGateBuilder ageGateBuilder = new AgeGateBuilder();
                ageGateBuilder.ChallengeType = AgeGate.eChallengeType.SHAPE;
                ageGateBuilder.Succeeded += ShapeAgeGateSucceeded;
                ageGateBuilder.Cancelled += ShapeAgeGateFailed;
                ageGateBuilder.Failed += ShapeAgeGateFailed;
                ageGateBuilder.ShowAgeGate();
            }
            else
            {
                ShapeAgeGateSucceeded();
            }
        }
        else
        {
            // The button is deactivated, marking this box selected, before the popup runs its
            // sequence, so this box is not slid offscreen with the others.
            SetRewardButtonActive(false);

            if (m_OnFired != null)
                m_OnFired(this);

            EmberManager.Instance.GiveEmbers(DAILY_BONUS_CURRENCY_MESSAGE, m_EmberReward);
        }        
    }

    /// <summary>
    /// Called by the popup once the pick is confirmed; the popup's first-particle callback is
    /// passed straight through and MoveEmberUiIn is the last callback argument.
    /// </summary>
    public void StartBouncyScale()
    {
        AudioManager.Instance.PlaySFX(m_EmberDailyBonusSFX);

        m_EmberScaleAndBounce.StartBouncyScale(
            m_Bounce,
            m_MoveTime,
            m_FadeTime,
            m_SteeringTarget,
			OnExplode,
            m_OnFirstParticleReachedTarget,
            null,
            MoveEmberUiIn);
    }

    #endregion

    #region Ad Accepted and Button Touches Removal

    /// <summary>
    /// Called on every box of the layout; only unselected ones move to their offscreen position
    /// over m_MoveTime.
    /// </summary>
    public void RemoveButtonTouches()
    {
        m_RewardButton.ButtonFiredResponse -= OnRewardButtonFired;
        m_RewardButton.enabled = false;

        if (!m_IsSelected)
            m_EmberScaleAndBounce.MoveToPosition(gameObject, m_OffscreenTransform.position, m_MoveTime);
    }

    /// <summary>
    /// Deactivating marks the box selected; reactivating after an ad failure clears that flag and
    /// restores the tap subscription.
    /// </summary>
    public void SetRewardButtonActive(bool isActive)
    {
        m_RewardButton.SetActive(isActive);

        if (isActive)
            m_RewardButton.ButtonFiredResponse += OnRewardButtonFired;
        else
            m_RewardButton.ButtonFiredResponse -= OnRewardButtonFired;

        m_RewardButton.enabled = isActive;

        m_IsSelected = !isActive;
    }

    #endregion

    #region Ad Pre-Check

    /// <summary>
    /// Deactivates and reports like a regular tap, but for ad boxes the popup only stores the box;
    /// the embers come later from the ad result.
    /// </summary>
    private void ShapeAgeGateSucceeded()
    {
        SetRewardButtonActive(false);

        if (m_OnFired != null)
            m_OnFired(this);

        GenericFunctions.ShowRewardAd(DAILY_BONUS_LOCATION, m_EmberReward);
    }

    /// <summary>
    /// Relies on the flow manager's current view being the daily bonus popup; the cast throws
    /// otherwise.
    /// </summary>
    private void ShapeAgeGateFailed()
    {
        DailyBonusPopupView view = ((DailyBonusPopupView)FlowManager.Instance.CurrentView);
        view.ShapeAgeGateFailed();
    }

    #endregion

    private void OnFirstParticleReachedTarget()
    {
        if (m_OnFirstParticleReachedTarget != null)
        {
            m_OnFirstParticleReachedTarget();
            m_OnFirstParticleReachedTarget = null;
        }
    }

    private Vector3 m_TempRotation = Vector3.zero;
    private Vector3 m_TempGodRayScale = Vector3.zero;

    // Update each God Ray's values
    private void UpdateGodRaysAnimation()
    {
        if (m_GodRayAnchor != null)
        {
            m_TempRotation = m_GodRayAnchor.transform.localEulerAngles;
            m_TempRotation.z += Time.deltaTime * m_TurnSpeed;
            m_GodRayAnchor.transform.localEulerAngles = m_TempRotation;

            // Wrapping at π causes no jump because |sin| repeats every π.
            m_GodRayAnimationTime += Time.deltaTime;
            if (m_GodRayAnimationTime > Mathf.PI)
            {
                m_GodRayAnimationTime = 0;
            }

            if (m_GodRaySprites != null)
            {
                for (int n = 0; n != m_GodRaySprites.Length; n++)
                {
                    // Alpha and scale follow the same |sin| curve: with factor 1 and phase plus
                    // time equal to π/2, alpha is 0.5 and the parent's x and y scale is 1; at 0
                    // both are 0. The z scale is copied from the sprite onto its parent.
                    m_GodRaySprites[n].Alpha = GOD_RAY_ALPHA_DEFAULT * m_GodRayIntensityFactor * Mathf.Abs(Mathf.Sin(m_GodRaysStartTimes[n] + m_GodRayAnimationTime));
                    float Scale = m_GodRayIntensityFactor * Mathf.Abs(Mathf.Sin(m_GodRaysStartTimes[n] + m_GodRayAnimationTime));
                    m_TempGodRayScale.x = Scale;
                    m_TempGodRayScale.y = Scale;
                    m_TempGodRayScale.z = m_GodRaySprites[n].transform.localScale.z;

                    m_GodRaySprites[n].transform.parent.localScale = m_TempGodRayScale;
                }
            }
        }
    }

    /// <summary>
    /// Fades every renderer under this box over m_FadeTime, then fires the popup's explode callback
    /// once and drops it, so a repeated explosion does not restart the background fade.
    /// </summary>
    private void OnExplode()
    {
        List<Renderer> renderers = new List<Renderer>(gameObject.GetComponentsInChildren<Renderer>());

        m_ExplosionFade = StartCoroutine(FadeExtensions.FadeRenderer(
            renderers,
            0.0f,
            m_FadeTime,
            () => { m_ExplosionFade = null; }));

        if (m_OnExplode != null)
        {
            m_OnExplode();
            m_OnExplode = null;
        }
    }

    private void MoveEmberUiIn()
    {
        AudioManager.Instance.PlayJingle(m_EmberDailyJingle);
        m_Panel.Show(true, true);
    }
}
