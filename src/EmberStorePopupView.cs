/*
 * Drives the ember store popup: it shows ember packs from a scroller, watches their store
 * controllers for completed purchases, and offers packs whose id contains the interstitial key as
 * embers for watching a reward ad, behind an optional shape age gate. A purchase, paid or earned
 * by ad, records the pack in m_PurchasedPack and ends in PurchaseSequence, which plays an
 * explosion effect on that pack before the background fades and the view closes. Subscriptions
 * made in OnViewLoaded are undone in OnViewClosed, and m_WaitingForVFX holds back closing while
 * the effect runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TelraTia.AgeGates;
using TelraTia.Extensions;
using TelraTia.StoreFront;
using TelraTia.Voiceovers;
using JalriZa.Extensions;

public class EmberStorePopupView : View
{
    #region Static Constants
    /// <summary>
    /// Event name sent to the voiceover handler on the first visit of each three-visit cycle.
    /// </summary>
    public const string NOT_ENOUGH_EMBERS_EVENT = "NOT_ENOUGH_EMBERS_EVENT";
    /// <summary>
    /// Parameter key that, when present at load, suppresses the store voiceover.
    /// </summary>
    public const string SKIP_EMBER_STORE_VO = "SKIP_EMBER_STORE_VO";
    /// <summary>
    /// Item ids containing this text mark ad-funded packs whose ad button is wired to
    /// OnAdButtonPressed.
    /// </summary>
    private const string INTERSTITIAL_KEY = "INTERSTITIAL";
    private const string EMBER_STORE_AD_MESSAGE = "EmberStoreAdPack";
    private const string EMBER_STORE_LOCATION = "EMBER_STORE";
    #endregion

    #region Inspector Variables

    [Header("Store Scroller")]

    [SerializeField]
    private ScrollItemController m_ItemScroller;

    [Header("Ember")]

    [SerializeField]
    private EmberUIController m_EmberUIController;

    [Header("VFX")]
    [SerializeField]
    private EmberPurchaseExplosion m_EmberExplosion;

    [Header("BackGround")]
    [SerializeField]
    private Renderer m_BackGround;

    [SerializeField]
    private float m_BackGroundAlpha = 0.5f;

    [SerializeField]
    private float m_BackGroundFadeTime = 0.3f;

    [Header("Fade Sprites")]
    [SerializeField]
    private List<LandanoSprite> m_LandanoSprites = new List<LandanoSprite>();

    #endregion Inspector Variables

    #region Member Variables

    private const string TELEMETRY_FREE_EMBER_PACK = "store";

    private bool m_SkipEmberStoreVO = false;
    /// <summary>
    /// Pack being bought or earned; set by a completed purchase notification or an ad button press,
    /// cleared by PurchaseSequence, an ad failure or a failed gate.
    /// </summary>
    private EmberStoreScrollDataItem m_PurchasedPack = null;
    /// <summary>
    /// Once the explosion starts this stays true, so StartClosingSequence no longer fades; closing
    /// then comes from the explosion calling FadeOutBackGround.
    /// </summary>
    private bool m_WaitingForVFX;
    /// <summary>
    /// True when opened from the store popup, in which case OnViewOpened leaves any playing
    /// voiceover alone.
    /// </summary>
    private bool m_FromStorePopUp;

    #endregion Member Variables

    #region Properties

    /// <summary>
    /// Returns the list of u.i. ember pack holders to populate the scroller with.
    /// </summary>
    private List<GameObject> EmberPackContainers
    {
        // With no scroller a new empty list is returned, so loops and removals on it change
        // nothing; otherwise the scroller's ItemContainers list is returned as is.
        get
        {
            if (m_ItemScroller == null)
            {
                return new List<GameObject>();
            }

            return m_ItemScroller.ItemContainers;
        }
    }

    /// <summary>
    /// Returns the list of Ember Packs in the scroller that will get populated.
    /// </summary>
    private List<ScrollDataItem> EmberPacks
    {
        get
        {
            if (m_ItemScroller == null)
            {
                return new List<ScrollDataItem>();
            }

            return m_ItemScroller.ScrollData.ComponentList;
        }
    }

    #endregion Properties

    #region MonoBehaviour Functions

    protected override void Start()
    {
        base.Start();
    }
    #endregion MonoBehaviour Functions

    #region Public Functions

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        // Only completed purchases from store pack controllers matter; the matching scroll item is
        // found by pack name and kept for PurchaseSequence, which runs when focus returns.
        if (subject is StorePackController && args is StorePackController.eSubjectNotifications)
        {
            StorePackController notifyingPack = subject as StorePackController;
            StorePackController.eSubjectNotifications notification = (StorePackController.eSubjectNotifications)args;

            switch (notification)
            {
                case StorePackController.eSubjectNotifications.PURCHASE_COMPLETED:
                    for (int i = 0; i < EmberPacks.Count; ++i)
                    {
                        if (EmberPacks[i] is EmberStoreScrollDataItem && (EmberPacks[i] as EmberStoreScrollDataItem).IsPackEqual(notifyingPack))
                        {
                            m_PurchasedPack = EmberPacks[i] as EmberStoreScrollDataItem;
                            break;
                        }
                    }
                    break;
            }
        }
    }

    public override void GainFocus(Dictionary<string, object> parameters)
    {
        base.GainFocus(parameters);

        // Returning from the dialog prompt with a pack recorded starts the purchase effect;
        // otherwise a RESULT of FAILED closes the store, and a Reward parameter is handled as an
        // ad reward. Only the first matching case runs.
        bool atGainFocus = m_PurchasedPack != null && FlowManager.Instance.LastActiveViewKey == "DIALOG_PROMPT";
        bool result = parameters.ContainsKey("RESULT") && parameters["RESULT"].ToString() == "FAILED";

        if (atGainFocus)
        {
            PurchaseSequence();
        }
        else if (result)
        {
            CloseScene();
        }
        else if (parameters.ContainsKey("Reward"))
        {
            HandleRewardSuccess(Convert.ToInt32(parameters["Reward"]));
        }

        m_EmberUIController.ShowPlusButton(false);
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);

        m_FromStorePopUp = false;

        if (m_BackGround)
        {
            // Same call shape as FadeOutBackGround, here taking the background to
            // m_BackGroundAlpha with zero time and no callback.
            this.StartStoppableCoroutine(FadeExtensions.FadeRenderer(m_BackGround, m_BackGroundAlpha, 0.0f, null), true);
        }

        if (parameters.ContainsKey("FROM") && (string)parameters["FROM"] == "STORE_POPUP")
        {
            m_FromStorePopUp = true;
        }

        // Opening from settings or with SKIP_EMBER_STORE_VO suppresses the voiceover in
        // OnViewOpened.
        if (parameters.ContainsKey(SKIP_EMBER_STORE_VO) || parameters.ContainsKey("FROM") && (string)parameters["FROM"] == "SETTINGS")
        {
            m_SkipEmberStoreVO = true;
        }

        EmberStoreScrollDataItem emberPack = null;
        // Each pack's store controller reports purchases to this view; only interstitial packs get
        // the ad button handler.
        for (int i = 0; i < EmberPacks.Count; i++)
        {
            emberPack = EmberPacks[i] as EmberStoreScrollDataItem;
            if (emberPack != null)
            {
                emberPack.RegisterStorePackObserver(this);
                if (emberPack.ItemId.Contains(INTERSTITIAL_KEY))
                {
                    emberPack.OnAdButtonPressed += OnAdButtonPressed;
                }
            }
        }

        // These are static events, so they must be removed in OnViewClosed or they would keep this
        // view referenced.
        AdvertisementHelper.OnAdRewardResult += OnAdRewardGiven;
        AdvertisementHelper.OnAdFailure += OnAdFailure;

        m_EmberUIController.ShowPlusButton(false);
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        EmberStoreScrollDataItem emberPack = null;
        // Removing the ad handler from every pack is harmless for packs that never had it, since
        // removing an absent delegate does nothing.
        for (int i = 0; i < EmberPacks.Count; i++)
        {
            emberPack = EmberPacks[i] as EmberStoreScrollDataItem;
            if (emberPack != null)
            {
                emberPack.UnregisterStorePackObserver(this);
                emberPack.OnAdButtonPressed -= OnAdButtonPressed;
            }
        }

        AdvertisementHelper.OnAdRewardResult -= OnAdRewardGiven;
        AdvertisementHelper.OnAdFailure -= OnAdFailure;
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        // Stop the pending VO prompt that was queued up prior to entering the store view.
        if (!m_FromStorePopUp)
        {
            VoiceoverManager.Instance.Stop();
        }

        if (!m_SkipEmberStoreVO)
        {
            PlayNotEnoughEmbersVO();
        }
    }

    protected override void StartClosingSequence()
    {
        // While the purchase effect runs, closing requests are ignored; otherwise the background
        // fades out first.
        if (!m_WaitingForVFX)
        {
            FadeOutBackGround();
        }
    }

    #endregion Public Functions

    #region Private Functions

    protected void FadeOutBackGround()
    {
        // CloseScene is the callback, so the base closing sequence starts only after the fade
        // completes.
        StartCoroutine(FadeExtensions.FadeRenderer(m_BackGround, 0.0f, m_BackGroundFadeTime, CloseScene));
    }

    private void PlayNotEnoughEmbersVO()
    {
        // The count cycles 0, 1, 2 and wraps at 3, so the voiceover plays on the 1st, 4th, 7th
        // visit and so on. Example: a stored 2 plays nothing, becomes 3 and resets to 0, so the
        // next visit plays it.
        if (SaveManager.Instance.EmberStoreVisitCount == 0)
        {
            NotifyObservers(
                VoiceoverEventHandler.BuildParameters(NOT_ENOUGH_EMBERS_EVENT,
                    true, null, null));
        }

        SaveManager.Instance.EmberStoreVisitCount++;

        if (SaveManager.Instance.EmberStoreVisitCount >= 3)
        {
            SaveManager.Instance.EmberStoreVisitCount = 0;
        }
    }

    private void OnAdRewardGiven(Advertisement.AdRewards.AdRewardInfo.eRewardResult status, Advertisement.AdRewards.AdRewardInfo rewardInfo)
    {
        // Only a FINISHED result rewards; any other result changes nothing here.
        if (status == Advertisement.AdRewards.AdRewardInfo.eRewardResult.FINISHED)
        {
            HandleRewardSuccess((int)rewardInfo.Amount);
        }
    }

    private void HandleRewardSuccess(int embers)
    {
        // The embers granted are the selected pack's EmberAmount; with no pack selected nothing is
        // given, but the purchase sequence and close still run.
        if (m_PurchasedPack != null)
        {
            EmberManager.Instance.GiveEmbers(EMBER_STORE_AD_MESSAGE, m_PurchasedPack.EmberAmount);
        }

        PurchaseSequence();
        FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
        Telemetry.IncentivizedAdFunnel(TELEMETRY_FREE_EMBER_PACK);
    }

    private void OnAdFailure()
    {
        // Undoes OnAdButtonPressed: buttons return and the selection is dropped before the popup
        // shows.
        SetBuyButtonsEnabled(true);
        m_PurchasedPack = null;

        PopupExtensions.ShowNoWifiPopup();
    }

    private void OnAdButtonPressed(EmberStoreScrollDataItem item)
    {
        if (item.ItemId.Contains(INTERSTITIAL_KEY))
        {
            // Buy buttons stay disabled until the ad flow ends. The shape gate is skipped when the
            // last view was settings or the UseShapeGateForIncentivizedAd setting is false; it
            // defaults to true.
            SetBuyButtonsEnabled(false);
            m_PurchasedPack = item;
            if (FlowManager.Instance.LastActiveViewKey != "SETTINGS" && ConfigurationManager.Instance.GetBoolValue("UseShapeGateForIncentivizedAd", true))
            {
                AgeGateBuilder shapeBuilder = new AgeGateBuilder();
                shapeBuilder.ChallengeType = AgeGate.eChallengeType.SHAPE;
                shapeBuilder.Succeeded += ShapeAgeGateSucceeded;
                shapeBuilder.Failed += ShapeAgeGateFailed;
                // Cancelling counts as failing, so both restore the buttons and drop the
                // selection.
                shapeBuilder.Cancelled += ShapeAgeGateFailed;
                shapeBuilder.ShowAgeGate();
            }
            else
            {
                ShapeAgeGateSucceeded();
            }
        }
    }

    private void SetBuyButtonsEnabled(bool enabled)
    {
        foreach (GameObject holder in EmberPackContainers)
        {
            // Each holder must contain a UIButton. Disabled buttons are tinted grey and enabled
            // ones white, through each renderer's own material instance.
            UIButton button = holder.GetComponentInChildren<UIButton>();
            button.SetEnabled(enabled);
            Renderer[] renderers = button.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                if (!enabled)
                {
                    r.material.SetColor("_Color", Color.grey);
                }
                else
                {
                    r.material.SetColor("_Color", Color.white);
                }
            }
        }
    }

    private void ShapeAgeGateSucceeded()
    {
        // Requests a reward ad for the selected pack's amount; the outcome arrives through
        // OnAdRewardGiven or OnAdFailure.
        GenericFunctions.ShowRewardAd(EMBER_STORE_LOCATION, m_PurchasedPack.EmberAmount, string.Empty);
    }

    private void ShapeAgeGateFailed()
    {
        SetBuyButtonsEnabled(true);
        m_PurchasedPack = null;
    }

    /// <summary>
    /// Calls the base closing sequence directly, past this class's VFX guard.
    /// </summary>
    private void CloseScene()
    {
        base.StartClosingSequence();
    }

    private void TallyEmbers()
    {
        m_EmberUIController.UpdateEmberCounter(0.4f);
    }

    /// <summary>
    /// Finds the container whose item id matches the selected pack, removes it from the scroller's
    /// list and hands it, with the remaining containers, to the explosion, which later calls
    /// TallyEmbers and FadeOutBackGround. If no container matches, no effect plays. The selection
    /// is cleared and a CLOSE action is triggered in every case.
    /// </summary>
    private void PurchaseSequence()
    {
        // Check which ember pack we are trying to purchase.
        if (m_PurchasedPack != null)
        {
            // Find the ember's Container.
            ItemContainer tempContainer = null;
            GameObject tempObject = null;
            for (int i = 0; i < EmberPackContainers.Count; i++)
            {
                tempContainer = EmberPackContainers[i].GetComponentInChildren<ItemContainer>();
                // If we successfully found the purchased pack, remove it from the store window and play the ember exploding sequence.
                if (tempContainer != null && tempContainer.ScrollDataItem.ItemId == m_PurchasedPack.ItemId)
                {
                    tempObject = EmberPackContainers[i];
                    // The loop breaks right after the removal, so no index is read after the list
                    // shifts.
                    EmberPackContainers.RemoveAt(i);
                    break;
                }
            }

            if (tempObject != null)
            {
                m_WaitingForVFX = true;

                m_EmberExplosion.StartExplosionSequence(tempObject, EmberPackContainers, m_EmberUIController.EmberTransForm, FadeOutBackGround, TallyEmbers);

                this.StartStoppableCoroutine(FadeExtensions.FadeLandanoSprites(m_LandanoSprites, 0.5f, 0f, null), true);
            }

            // Nullify the purchased pack in preparation for closing the window.
            m_PurchasedPack = null;
        }

        FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
    }
    #endregion Private Functions
}
