/*
 * Pauses the game and offers to continue a failed run, either by watching a rewarded ad, when
 * configuration enables it and one is preloaded, or by spending embers. Once the panel has slid
 * in, a configurable countdown drains a shader ratio and on expiry triggers the FAIL flow action,
 * as tapping the background, failing the age gate or skipping the ad also do. Both paying paths
 * end in PulseHearts, which blocks touches, pulses the hearts and, after a one-second delay,
 * triggers SUCCESS. When the panel has hidden, the player's state follows m_HasSucceeded and the
 * game resumes.
 */
using TelraTia.AgeGates;
using TelraTia.Extensions;
using JalriZa.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InsertCoinsPopupView : View
{
    public const string HEART_CONTROLLER_KEY = "Hearts";
    public const string PLAYER_CONTEXT_KEY = "Player";

    public const string CONFIG_KEY_INSERT_COINS_FREQUENCY = "InsertCoinsFrequency";
    /// <summary>
    /// Prefix of the purchase name given to SpendEmbers; with a cost of 100 the name becomes
    /// Insert_Coins_Value_100.
    /// </summary>
    private const string SWRVE_PURCHASE_NAME = "Insert_Coins_Value_";
    public const string INSERT_COINS_USE_INCENTIVIZED_AD_KEY = "InsertCoinsUseIncentivizedAd";
    public const string INSERT_COINS_EMBER_COST_KEY = "InsertCoinsEmberCost";
    public const int DEFAULT_EMBER_COST = 100;
    /// <summary>
    /// Configuration key for the countdown length in seconds, falling back to DEFAULT_TIME.
    /// </summary>
    private const string INSER_COINT_TIME_KEY = "InsertCoinsTime";
    private const string INSERT_COINS_NUM_HEARTS_KEY = "InsertCoinsNumberOfHearts";
    private const string TELEMETRY_KEEP_GOING = "KeepGoing";

    private const float DEFAULT_TIME = 10.0f;
    private const int   DEFAULT_NUM_HEARTS = 3;

    private static readonly Vector3 HEARTS_START_POSITION = new Vector3(-4.2f, 0.0f, 0.0f);
    private static readonly Vector3 SPACE_BETWEEN_HEARTS = new Vector3(100.0f, 0.0f, 0.0f);

    private const string SHADER_RATIO_PROPERTY = "_Ratio";

    private const float REPLENISH_HEARTS_TIME = 1.0f;
    private const float PULSE_TIME = 1.0f;
    private const float EMBER_TIME = 1.0f;
    
    private const string INSERT_COINS_LOCATION = "INSERT_COINS";

    [Header("Panel")]
    [SerializeField] private UIPanel m_Panel;
    [SerializeField] private EmberUIController m_EmberUI;
    [SerializeField] private TextOutline m_TitleTextOutline;

    [Header("Hearts")]
    [SerializeField] private List<LandanoSprite> m_Hearts;
    [SerializeField] private List<Pulse> m_HeartPulses;
    private HealthUIController m_HeartController;
    private List<LandanoSprite> m_ActiveHearts = new List<LandanoSprite>();

    [Header("Close Button")]
    [SerializeField] private UIButton m_CloseBackgroundButton;

    [Header("Watch Ad")]
    [SerializeField] private UIButton m_WatchAdButton;
    [SerializeField] private Pulse m_WatchAdButtonPulse;
    [SerializeField] private GameObject m_WatchAdText;

    [Header("Spend Embers")]
    [SerializeField] private UIButton m_EmberButton;
    [SerializeField] private TextMesh m_EmberButtonCostText;
    private int m_EmberCost = DEFAULT_EMBER_COST;
    /// <summary>
    /// Shared by the countdown and the post-pulse delay; its callbacks are reassigned before each
    /// use.
    /// </summary>
    private Timer m_Timer = new Timer(0.0f);

    [Header("Timer")]
    [SerializeField] private Renderer m_TimerRenderer;

    [SerializeField] private TouchBlocker m_TouchBlocker;

    private PlayerContext m_Player;

    /// <summary>
    /// Chooses, when the panel has hidden, between resetting the player's reward cache and sending
    /// the player to the failed-run state.
    /// </summary>
    private bool m_HasSucceeded;
    private bool m_AdFailed;

    private bool m_PulsingHearts;

    /// <summary>
    /// Advances every frame regardless of the PauseManager, which this view itself paused on load.
    /// </summary>
    private void Update()
    {
        m_Timer.Update();
    }

	public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        PauseManager.Instance.VOPausable = false;
        PauseManager.Instance.Pause();

        // Both parameters are optional; without a heart controller the hearts are not replenished
        // after the pulse.
        if (parameters.ContainsKey(HEART_CONTROLLER_KEY))
        {
            m_HeartController = (HealthUIController)parameters[HEART_CONTROLLER_KEY];
        }
        if (parameters.ContainsKey(PLAYER_CONTEXT_KEY))
        {
            m_Player = (PlayerContext)parameters[PLAYER_CONTEXT_KEY];
        }        
       
        SetupHearts();
        SetupButtons();

        if (m_TimerRenderer != null)
        {
            // Ratio 1 is the full countdown before it starts.
            m_TimerRenderer.material.SetFloat(SHADER_RATIO_PROPERTY, 1.0f);
        }        

        m_Panel.PanelAnimationComplete = OnPanelAnimationComplete;

        if (m_CloseBackgroundButton != null)
        {
            m_CloseBackgroundButton.ButtonFiredResponse += OnTimerExpired;
        }

        m_TouchBlocker.gameObject.SetActive(false);

		AdvertisementHelper.OnAdRewardResult += OnAdRewardGiven;
        AdvertisementHelper.OnAdFailure += OnAdFailure;
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();
        StartCoroutine(GenericFunctions.YieldCallback(SetupTitle));

        m_Panel.Show(slideIn:true, animate:false);
    }

    /// <summary>
    /// Only hides the panel; the base closing sequence runs later from OnPanelAnimationComplete
    /// once the hide has finished.
    /// </summary>
    protected override void StartClosingSequence()
    {
        m_Panel.Hide(slideIn:true, animate:false);
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        if (m_CloseBackgroundButton != null)
        {
            m_CloseBackgroundButton.ButtonFiredResponse -= OnTimerExpired;
        }

		AdvertisementHelper.OnAdRewardResult -= OnAdRewardGiven;
        AdvertisementHelper.OnAdFailure -= OnAdFailure;
    }

    /// <summary>
    /// A Reward parameter on regaining focus starts the success pulse; without it, a recorded ad
    /// failure ends the run as a failure.
    /// </summary>
    public override void GainFocus(Dictionary<string, object> parameters)
    {
        base.GainFocus(parameters);
        if (parameters.ContainsKey("Reward"))
        {
            PulseHearts();
        }
        else if (m_AdFailed)
        {
            OnTimerExpired();
        }
    }

    private void OnApplicationFocus(bool hasFocus)
	{
		// If the pulse had already begun, regaining application focus starts it again.
		if (hasFocus && m_PulsingHearts)
		{
			PulseHearts();
		}
	}

    private void SetupTitle()
    {
        m_TitleTextOutline.TakeOutline();
    }

    private void SetupHearts()
    {
        int numActiveHearts = ConfigurationManager.Instance.GetIntValue(INSERT_COINS_NUM_HEARTS_KEY, DEFAULT_NUM_HEARTS);
        // Hearts past the configured count are hidden; a count larger than the list activates the
        // whole list.
        for (int i = 0; i < m_Hearts.Count; ++i)
        {
            m_Hearts[i].gameObject.SetActive( i < numActiveHearts);

            if (i < numActiveHearts)
            {
                // Centres the row on HEARTS_START_POSITION: with three hearts the offset is (3 -
                // 1) * 50 = 100, giving x = -104.2, -4.2 and 95.8.
                m_Hearts[i].transform.localPosition = (HEARTS_START_POSITION - ((numActiveHearts - 1) * (SPACE_BETWEEN_HEARTS/2))) + i*SPACE_BETWEEN_HEARTS;
                m_ActiveHearts.Add(m_Hearts[i]);
            }
        }
    }

    private void SetupButtons()
    {
        bool useAd = ConfigurationManager.Instance.GetBoolValue(INSERT_COINS_USE_INCENTIVIZED_AD_KEY, false);
        // The ad path hides the ember button and counter; otherwise the ad button and text are
        // hidden and the cost comes from configuration.
        if (useAd && AdvertisementHelper.IsRewardPreloaded)
        {
            m_EmberButton.gameObject.SetActive(false);
            m_EmberUI.gameObject.SetActive(false);
            m_WatchAdButton.ButtonFiredResponse += OnWatchAdButtonFired;
        }
        else
        {
            m_WatchAdButton.gameObject.SetActive(false);
            m_WatchAdText.gameObject.SetActive(false);

            m_EmberCost = ConfigurationManager.Instance.GetIntValue(INSERT_COINS_EMBER_COST_KEY, DEFAULT_EMBER_COST);
            m_EmberButtonCostText.text = m_EmberCost.ToString();

            m_EmberButton.ButtonFiredResponse += OnEmberCostButtonFired;
        }
    }

    private void OnWatchAdButtonFired()
    {
        // The countdown is paused while the age gate is up; failing or cancelling the gate ends
        // the run through OnTimerExpired.
        m_Timer.Pause();
		if (ConfigurationManager.Instance.GetBoolValue("UseShapeGateForIncentivizedAd", true))
        {
            AgeGateBuilder builder = new AgeGateBuilder();
            builder.ChallengeType = AgeGate.eChallengeType.SHAPE;
            builder.Succeeded += ShapeAgeGateSucceeded;
            builder.Failed += ShapeAgeGateFailure;
            builder.Cancelled += ShapeAgeGateFailure;
            builder.ShowAgeGate();
        }
        else
        {
            ShapeAgeGateSucceeded();
        }
    }

    private void ShapeAgeGateSucceeded()
    {
        // Stops the countdown and detaches the ad and background buttons before the ad plays; the
        // outcome comes back through OnAdRewardGiven or GainFocus.
        m_Timer.Stop();
        m_WatchAdButton.ButtonFiredResponse -= OnWatchAdButtonFired;
        m_CloseBackgroundButton.ButtonFiredResponse -= OnTimerExpired;
        GenericFunctions.ShowRewardAd(INSERT_COINS_LOCATION, m_ActiveHearts.Count, string.Empty);
    }

    private void ShapeAgeGateFailure()
    {
        OnTimerExpired();
    }

    private void OnEmberCostButtonFired()
    {
        // With too few embers the tap does nothing and the countdown keeps running.
        if (EmberManager.Instance.CurrentEmbers >= m_EmberCost)
        {
            m_Timer.Stop();
            m_HasSucceeded = true;
            m_EmberButton.ButtonFiredResponse -= OnEmberCostButtonFired;
            m_CloseBackgroundButton.ButtonFiredResponse -= OnTimerExpired;
            EmberManager.Instance.SpendEmbers(SWRVE_PURCHASE_NAME + m_EmberCost, m_EmberCost, 1);
            m_EmberUI.UpdateEmberCounter(1.0f);  
            PulseHearts();            
        }
    }

    /// <summary>
    /// Shared success path for embers and ads: hides the ad controls and timer, blocks touches,
    /// stops countdown shader updates and pulses every heart twice, with only the first pulse
    /// reporting completion.
    /// </summary>
    private void PulseHearts()
    {
        m_WatchAdButton.SetEnabled(false);
        m_WatchAdButtonPulse.IsEnabled = false;
        m_TimerRenderer.gameObject.SetActive(false);

        m_TouchBlocker.gameObject.SetActive(true);
        m_CloseBackgroundButton.gameObject.SetActive(false);

        m_PulsingHearts = true;

		m_Timer.m_OnUpdate = null;
        if (m_HeartPulses.Count > 0)
        {
            m_HeartPulses[0].CountedPulse(2, OnHeartPulseDone);
            for (int i = 1; i < m_HeartPulses.Count; ++i)
            {
                m_HeartPulses[i].CountedPulse(2);
            }
        }
        else
        {
            // No pulses to wait on, so completion runs at once.
            OnHeartPulseDone();
        }
    }

    private void OnHeartPulseDone()
    {	
        for (int i = 0; i < m_HeartPulses.Count; ++i)
        {
            m_HeartPulses[i].IsEnabled = false;
        }

        // The timer is reused as a one-second delay before OnHeartTimerDone triggers SUCCESS.
        m_Timer.m_OnDone = OnHeartTimerDone;
        m_Timer.Start(REPLENISH_HEARTS_TIME);
        if (m_HeartController != null)
        {
            m_HeartController.ReplenishHearts(m_ActiveHearts);
        }

        m_Player.FailedDuringHillslide = false;
        // Set here too so that the ad path, which never set it, resets the reward cache on close.
        m_HasSucceeded = true;
    }

    private void OnPanelAnimationComplete(bool isHidden)
    {
		// isHidden true means the closing hide finished; false means the panel has just shown,
		// which starts the countdown.
		if (isHidden)
		{
            if (m_Player != null)
            {
                if (m_HasSucceeded)
                {
                    m_Player.ResetRewardCacheFlag();
                }
                else
                {
                    m_Player.SetCurrentState(ePlayerStateId.FAILEDRUN_STATE);
                }
            }
            
            PauseManager.Instance.VOPausable = false;
            PauseManager.Instance.Resume();

			base.StartClosingSequence();
		}
		else
		{
            float time = ConfigurationManager.Instance.GetFloatValue(INSER_COINT_TIME_KEY, DEFAULT_TIME);
			m_Timer.m_OnUpdate = OnTimerUpdate;
			m_Timer.m_OnDone = OnTimerExpired;
			m_Timer.Start(time);
        }
    }

    private void OnTimerUpdate()
    {
        if (m_TimerRenderer != null)
        {
            // Falls as the timer's Ratio rises, since the shader value is one minus it.
            m_TimerRenderer.material.SetFloat(SHADER_RATIO_PROPERTY, 1.0f - m_Timer.Ratio);
        }
    }

    /// <summary>
    /// Common failure exit, also reached from the background button, the age gate, a skipped ad and
    /// a recorded ad failure; detaching the ad and ember handlers keeps them from firing
    /// afterwards.
    /// </summary>
    private void OnTimerExpired()
    {
        Debug.LogWarning("OnTimerExpired, switching scenes");
		// The telemetry value is the string form of false here and of true in OnHeartTimerDone.
		Telemetry.PayoffScene_LostRunTriggered(false.ToString());
		FlowManager.Instance.TriggerAction("FAIL", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		m_WatchAdButton.ButtonFiredResponse -= OnWatchAdButtonFired;        
        m_EmberButton.ButtonFiredResponse -= OnEmberCostButtonFired;
    }

    private void OnHeartTimerDone()
    {
		Telemetry.PayoffScene_LostRunTriggered(true.ToString());
		FlowManager.Instance.TriggerAction("SUCCESS", null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }    

    private void OnAdRewardGiven(Advertisement.AdRewards.AdRewardInfo.eRewardResult status, Advertisement.AdRewards.AdRewardInfo rewardInfo)
    {
        // Only a finished ad continues the run. A skipped ad fails it, as an ad failure does.
        if (status == Advertisement.AdRewards.AdRewardInfo.eRewardResult.FINISHED)
        {
            Telemetry.IncentivizedAdFunnel(TELEMETRY_KEEP_GOING);
            PulseHearts();            
        }
        else
        {
            OnTimerExpired();
        }
    }

    private void OnAdFailure()
    {
        // Read by GainFocus, which ends the run as failed when focus returns without a reward.
        m_AdFailed = true;
        PopupExtensions.ShowNoWifiPopup();
    }
}
