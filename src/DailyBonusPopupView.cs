/*
 * Drives the daily bonus popup. On load it picks a single- or double-reward layout, wires each
 * reward box to callbacks here, and parks the fairy guide offscreen. On open the fairy flies in
 * and a voiceover event fires with the incremented view count. A regular box runs
 * ButtonFireSequence at once, while an ad box only records itself and waits for a finished ad,
 * either from the ad event or from a "Reward" focus parameter. ButtonFireSequence dismisses the
 * other boxes, stamps the reward time and starts the chosen box's animation, whose callbacks fade
 * the background, update the ember counter and, after a timer, close the view.
 */
using JalriZa.MVC.VoiceoverEvent;
using JalriZa.MVC;
using System.Collections.Generic;
using UnityEngine;
using System;
using Advertisement.AdRewards;
using TelraTia.AgeGates;
using TelraTia.Extensions;
using JalriZa.Extensions;

public class DailyBonusPopupView : View
{
    private static readonly Vector3 FAIRY_GUIDE_SCALE = new Vector3(-100, 100, 100);

    public const string DAILY_BONUS_VIEW_EVENT = "DAILY_BONUS_VIEW_EVENT";
    public const string SHOW_INCENTIVIZED_DAILY_BONUS_KEY = "DailyBonusShowIncentivized";

    private const string DAILY_BONUS_WITH_AD_CURRENCY_MESSAGE = "DailyBonusWithAd";

    private const string DAILY_BONUS_SUCCESS = "DailyBonusSuccess";
    private const string DAILY_BONUS_WITH_AD_SUCCESS = "DailyBonusWithAdSuccess";

    private const float FAIRY_GUIDE_SPEED = 175f;

    private const string TELEMETRY_DAILY_BONUS = "DailyBonus";

    /// <summary>
    /// Box the player picked, kept from OnBonusButtonFired until ButtonFireSequence so the ad path
    /// can still reach it when the ad returns; the sequence clears it at the end.
    /// </summary>
    private DailyBonusReward m_DailyBonusReward;
    private System.DateTime? m_InternetTime;

    [SerializeField] private List<GameObject> m_UIElements;
    [SerializeField] private List<TextOutline> m_TextOutlines = new List<TextOutline>();
    [SerializeField] private List<LandanoSprite> m_BackgroundAssets;

    [Header("Reward Layouts")]
    [SerializeField] private sDailyBonusLayout m_SingleLayout;
    [SerializeField] private sDailyBonusLayout m_DoubleLayout;
    private sDailyBonusLayout m_CurrentLayout;
    public sDailyBonusLayout CurrentLayout { get { return m_CurrentLayout; } }

    [Header("Ember")]
    [SerializeField] private EmberUIController m_EmberUI;

    [Header("Fairy")]
    [SerializeField] private FairyGuideContext m_Fairy;

    /// <summary>
    /// Delay between the ember counter update and hiding the ember UI; it only advances in Update
    /// while the game is not paused.
    /// </summary>
    private Timer m_Timer = new Timer(0.0f);

    private Coroutine m_BackgroundFade;
    private Coroutine m_RewardFade;

    private void Update()
    {
        // Filled by the NTP callback and checked before the pause test, so a time that arrives
        // while paused is still applied once and cleared. The stored offset corrects later reads:
        // internet 12:02 against device 12:00 stores +2 minutes, so a device time of 15:00 is
        // treated as 15:02.
        if (m_InternetTime.HasValue)
        {
            GenericFunctions.IncrementDailyRewardTime(m_InternetTime.Value);
            SaveManager.Instance.DeviceTimeToGMTDifference = m_InternetTime.Value - DateTime.Now;
            m_InternetTime = null;
        }

        if (PauseManager.Instance.IsPaused)
            return;

        m_Timer.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_BackgroundFade != null)
        {
            StopCoroutine(m_BackgroundFade);
            m_BackgroundFade = null;
        }

        if (m_RewardFade != null)
        {
            StopCoroutine(m_RewardFade);
            m_RewardFade = null;
        }
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        for (int i = 0; i < m_TextOutlines.Count; i++)
            m_TextOutlines[i].TakeOutline();

        // The double layout needs both the remote flag (default false) and a reward ad already
        // preloaded; otherwise the single layout is used and the double one is deactivated.
        bool useDoubleLayout = ConfigurationManager.Instance.GetBoolValue(SHOW_INCENTIVIZED_DAILY_BONUS_KEY, false);
        if (useDoubleLayout && AdvertisementHelper.IsRewardPreloaded)
        {
            m_CurrentLayout = m_DoubleLayout;
            m_SingleLayout.ParentObject.SetActive(false);
        }
        else
        {
            m_CurrentLayout = m_SingleLayout;
            m_DoubleLayout.ParentObject.SetActive(false);
        }

        // Only the active layout's boxes are wired here; ShapeAgeGateFailed wires the single
        // layout later if the double one is abandoned.
        for (int i = 0; i < m_CurrentLayout.RewardBoxes.Length; i++)
            m_CurrentLayout.RewardBoxes[i].Initialize(m_EmberUI.EmberTransForm, OnBonusButtonFired, OnExplode, OnFirstParticleReachedTarget);

        m_EmberUI.EmberButton.SetEnabled(false);

        m_Fairy.ResizeFairyGuide(FAIRY_GUIDE_SCALE);
        m_Fairy.FlightSpeed = FAIRY_GUIDE_SPEED;
        m_Fairy.IdleAt(m_CurrentLayout.FairyOffscreenTransform.position);

        m_EmberUI.ShowPlusButton(false);

        // Removed again in OnViewClosed, so the static ad events stop reaching a closed view.
        AdvertisementHelper.OnAdRewardResult += OnAdRewardGiven;
        AdvertisementHelper.OnAdFailure += OnAdFailure;
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        m_Fairy.gameObject.ChangeLayersRecursively("Fairy");
        m_Fairy.MoveToPosition(m_CurrentLayout.FairyIdleTransform.position, eFairyGuideStateId.TAP_ME_STATE);

        // Pre-increments the saved counter so the voiceover event gets the count including this
        // showing, e.g. 3 on the third view.
        int dailyBonusViewCount = ++SaveManager.Instance.DailyBonusViewCount;
        NotifyObservers(VoiceoverEventHandler.BuildParameters(DAILY_BONUS_VIEW_EVENT, dailyBonusViewCount, null, null));
    }

    public override void GainFocus(Dictionary<string, object> parameters)
    {
        base.GainFocus(parameters);

        // Another screen can return the ad reward through the focus parameters; the value is
        // converted to int and granted the same way as a finished ad event.
        if (parameters.ContainsKey("Reward"))
            HandleAdRewardSuccess(Convert.ToInt32(parameters["Reward"]));
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        AdvertisementHelper.OnAdRewardResult -= OnAdRewardGiven;
        AdvertisementHelper.OnAdFailure -= OnAdFailure;
    }

    /// <summary>
    /// Called by an ad box when its age gate is cancelled or failed: falls back to the single
    /// layout, wires its boxes and replays the fairy's entrance from offscreen.
    /// </summary>
    public void ShapeAgeGateFailed()
    {
        m_CurrentLayout = m_SingleLayout;
        m_SingleLayout.ParentObject.SetActive(true);
        m_DoubleLayout.ParentObject.SetActive(false);

        for (int i = 0; i < m_CurrentLayout.RewardBoxes.Length; i++)
            m_CurrentLayout.RewardBoxes[i].Initialize(m_EmberUI.EmberTransForm, OnBonusButtonFired, OnExplode, OnFirstParticleReachedTarget);

        m_Fairy.IdleAt(m_CurrentLayout.FairyOffscreenTransform.position);
        m_Fairy.MoveToPosition(m_CurrentLayout.FairyIdleTransform.position, eFairyGuideStateId.TAP_ME_STATE);
    }

    private void OnAdRewardGiven(AdRewardInfo.eRewardResult status, AdRewardInfo rewardInfo)
    {
        // Only a finished ad grants embers; other results do nothing here, and failures come
        // through OnAdFailure.
        if (status == AdRewardInfo.eRewardResult.FINISHED)
            HandleAdRewardSuccess((int)rewardInfo.Amount);
    }

    /// <summary>
    /// Grants the ad amount, then runs the same dismissal sequence as a regular box, which relies
    /// on m_DailyBonusReward set by the earlier OnBonusButtonFired.
    /// </summary>
    private void HandleAdRewardSuccess(int embers)
    {
        EmberManager.Instance.GiveEmbers(DAILY_BONUS_WITH_AD_CURRENCY_MESSAGE, embers);

        ButtonFireSequence();

        Telemetry.IncentivizedAdFunnel(TELEMETRY_DAILY_BONUS);
        LandanoTelemetryWrapper.LogEvent(DAILY_BONUS_WITH_AD_SUCCESS);
    }

    #region DailyBonus
    
    /// <summary>
    /// Regular boxes have already given their embers, so the sequence runs now; ad boxes wait for
    /// the ad result.
    /// </summary>
    private void OnBonusButtonFired(DailyBonusReward dailyBonusReward)
    {
        m_DailyBonusReward = dailyBonusReward;

        if (m_DailyBonusReward.m_RewardButtonType == DailyBonusReward.eRewardButtonType.REGULAR)
            ButtonFireSequence();
    }
    
    private void OnReceiveInternetTime(DateTime internetTime)
    {
        m_InternetTime = internetTime;
    }
    
    /// <summary>
    /// After the first particle reaches the ember counter the chain is: counter update, 1.5 s
    /// timer, hide the ember UI, then the CLOSE flow action.
    /// </summary>
    private void OnFirstParticleReachedTarget()
    {
        m_EmberUI.UpdateEmberCounter(1f);
        m_Timer.m_OnDone = OnEmberUIComplete;
        m_Timer.Start(1.5f);
    }

    private void OnEmberUIComplete()
    {
        m_EmberUI.Hide(OnEmberUIHidden);
    }

    private void OnEmberUIHidden()
    {
        FlowManager.Instance.TriggerAction("CLOSE");
    }

    /// <summary>
    /// The handle clears itself when the fade completes, so OnDestroy only stops a fade that is
    /// still live.
    /// </summary>
    private void OnExplode()
    {
        m_BackgroundFade = StartCoroutine(FadeExtensions.FadeLandanoSprites(
            m_BackgroundAssets,
            0.5f,
            0.0f,
            () => { m_BackgroundFade = null; }));
    }
    
    /// <summary>
    /// Runs once per confirmed pick: every box stops taking taps, the reward time is stamped with
    /// device time plus the saved offset, and when online an NTP request later re-stamps it through
    /// OnReceiveInternetTime and Update.
    /// </summary>
    private void ButtonFireSequence()
    {
        for (int i = 0; i < m_CurrentLayout.RewardBoxes.Length; i++)
            m_CurrentLayout.RewardBoxes[i].RemoveButtonTouches();

        m_Fairy.MoveToPosition(m_CurrentLayout.FairyOffscreenTransform.position, eFairyGuideStateId.IDLE_STATE);

        List<Renderer> renders = new List<Renderer>();
        for (int i = 0; i < m_UIElements.Count; i++)
            renders.AddRange(m_UIElements[i].GetComponentsInChildren<Renderer>());

        DateTime currentDateTime = DateTime.Now.Add(SaveManager.Instance.DeviceTimeToGMTDifference);
        GenericFunctions.IncrementDailyRewardTime(currentDateTime);

        if (LandanoInternetReachability.Instance.IsInternetReachable)
            NTPTime.RequestInternetTime(OnReceiveInternetTime);

        m_RewardFade = StartCoroutine(FadeExtensions.FadeRenderer(
            renders,
            0.0f,
            0.5f,
            () => { m_RewardFade = null; }));

        // Reads m_DailyBonusReward, so it has to come before the field is cleared below.
        Telemetry.DailyReward_Triggered(
            SaveManager.Instance.DailyBonusViewCount.ToString(),
            (m_DailyBonusReward.m_RewardButtonType == DailyBonusReward.eRewardButtonType.ADINCENTIVE).ToString(),
            LandanoInternetReachability.Instance.IsInternetReachable.ToString());

        LandanoTelemetryWrapper.LogEvent(DAILY_BONUS_SUCCESS);

        m_DailyBonusReward.StartBouncyScale();

        m_DailyBonusReward = null;
    }

    /// <summary>
    /// Re-arms the picked box so it can be tapped again, which also clears its selected flag, then
    /// shows the no-wifi popup.
    /// </summary>
    private void OnAdFailure()
    {
        m_DailyBonusReward.SetRewardButtonActive(true);
        PopupExtensions.ShowNoWifiPopup();
    }

    #endregion

    /// <summary>
    /// One layout's root object, reward boxes, and the fairy's idle and offscreen spots.
    /// </summary>
    [Serializable]
    public struct sDailyBonusLayout
    {
        public GameObject ParentObject;
        public DailyBonusReward[] RewardBoxes;
        public Transform FairyIdleTransform;
        public Transform FairyOffscreenTransform;
    }
}
