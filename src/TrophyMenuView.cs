/*
 * Drives the trophy menu screen: on load it asks TrophyManager for three trophy lists, lays out
 * one banner per unfinished trophy inside the scroller with an optional divider between the two
 * groups, sizes the scroll collider to fit, and updates the completed/total counter. Collecting a
 * banner runs through the banner's callbacks into OnCollectBurnEnd, which queues slide distances.
 * Update animates those slides each frame, then destroys the collected banners and refreshes the
 * scroller. When every trophy is done, the scroller is replaced by a final achievement prefab. A
 * first-time guide points at the first collect button until the banner's StopFtux callback ends
 * it, and leaving goes through a screenshot that is handed to the main menu action.
 */
#pragma warning disable 109

using TelraTia;
using FairyGUI;
using FairyGuideSystem;
using PaperPlaneTools;
using System.Collections.Generic;
using TMPro;
using TrophySystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TrophyMenuView : TransitionView
{
    #region VO keys
    public const string ACHIEVEMENTS_ACCESSED_FIRST_TIME_NO_TROPHY = "ACHIEVEMENTS_ACCESSED_FIRST_TIME_NO_TROPHY";
    public const string COLLECT_TROHPY_FTUX = "COLLECT_TROHPY_FTUX";
    #endregion

    #region Resources
    private const string RESOURCE_PATH_BANNER_IPAD = "Prefabs/Scenes/TrophyMenu/Banner_IPad";
    private const string RESOURCE_PATH_BANNER_IPHONE = "Prefabs/Scenes/TrophyMenu/Banner_IPhone";
    private const string RESOURCE_PATH_TROPHY = "Prefabs/Scenes/TrophyMenu/TrophyAchievement";
    #endregion

    #region Texts
    /// <summary>
    /// Formats the counter as completed over total, e.g. 3 completed of 12 gives "3/12".
    /// </summary>
    private const string TOTAL_TROPHY_FRACTION = "{0}/{1}";
    #endregion

    #region Constants
    /// <summary>
    /// Gap in local units above, between and below banners; it is also the top margin of the first
    /// banner and part of every collider height.
    /// </summary>
    private const float BANNER_SPACING = 10;
    /// <summary>
    /// Extra gap placed on each side of the divider, so the divider takes 2 × this in the layout.
    /// </summary>
    private const float DIVIDER_SPACING = 30;
    /// <summary>
    /// Slide speed in units per second; Update multiplies it by Time.deltaTime, e.g. 420 × 0.016 s
    /// ≈ 6.7 units per frame.
    /// </summary>
    private const float REPOSITION_SPEED = 420.0f;

    // Transition
    private const string TROPHY_MENU_TRANSITION_PREFAB_PATH = "Prefabs/MainMenu/Transition/TrophyTransitionController";

    // Actions
    private const string GO_TO_MAIN_MENU_ACTION = "GO_TO_MAIN_MENU";
    #endregion

    #region Inspector Variables
    #region Buttons
    [Header("Buttons")]
    [SerializeField]
    private UIButton m_MainMenuButton = null;
    #endregion

    #region Stats
    [Header("Trophies")]
    [SerializeField]
    private BoundedText m_TotalTrophyCounter = null;
    #endregion

    #region Banners bounds calculations
    /// <summary>
    /// Renderers whose names appear here are left out of GetTotalBounds, so they do not affect
    /// banner or divider size.
    /// </summary>
    [SerializeField]
    private List<string> m_RendererNamesToIgnore = null;
    #endregion

    #region Ember UI
    [Header("Ember UI")]
    [SerializeField]
    private EmberUIController m_EmberUI = null;
    #endregion

    #region Scrollable components
    [Header("Scrollable Components")]
    [SerializeField]
    private GameObject m_Divider = null;
    [SerializeField]
    private BoxCollider m_Collider = null;
    [SerializeField]
    private ExtendedScrollableView m_Scroller = null;
    [SerializeField]
    private GameObject m_ScrollBar = null;
    #endregion

    #region Collect FTUX
    [Header("Collect FTUX")]
    [SerializeField]
    private StableFairyGuideBehaviour m_FairyGuide = null;
    [SerializeField]
    private TouchBlocker m_Touchblocker = null;
    /// <summary>
    /// Added to the first collect button's world position to get the point the fairy guide aims at.
    /// </summary>
    [SerializeField]
    private Vector3 m_FairyGuidOffsetX = new Vector3(-70.0f, -10.0f, -50.0f);
    [SerializeField]
    private PulseTapHint m_PulseHint = null;
    [SerializeField]
    private float m_PulseHintDelay = 2.0f;
    /// <summary>
    /// Its StartTime is set to m_PulseHintDelay in PlayPulseHint, and it is ticked at the end of
    /// every Update.
    /// </summary>
    private Timer m_PulseHintTimer = new Timer(0.0f);
    #endregion

    #region SFX
    [Header("SFX")]
    [SerializeField]
    private AudioClip m_BurnSFX = null;
    [SerializeField]
    private AudioClip m_CollectCompleteSFX = null;
    private const float BURN_SFX_DELAY = 0.75f;
    #endregion
    #endregion

    #region Internal References
    /// <summary>
    /// Layout room reserved for the divider: 2 × DIVIDER_SPACING while it is shown, 0 otherwise;
    /// UpdateScroller adds it to the collider height.
    /// </summary>
    private float m_DividerSpace = 0.0f; // Used when there are both incomplete and still banners to collect.

    /// <summary>
    /// The completed count rises by one per collected banner; both counts feed the counter text.
    /// </summary>
    private int m_CompletedTrophyCount = 0;
    private int m_TotalTrophyCount = 0;
    /// <summary>
    /// Bounds of the first banner built, reused as the size of every banner; null until a banner
    /// exists.
    /// </summary>
    private Bounds? m_BannerBounds = null;

    /// <summary>
    /// Total upward slide queued by collects; a value above zero means Update is animating.
    /// </summary>
    private float m_TotalRepositionDistance = 0.0f;
    /// <summary>
    /// Distance already slid in the current animation; it is reset together with the total when the
    /// slide ends.
    /// </summary>
    private float m_CurrentRepositionDistance = 0.0f;
    /// <summary>
    /// World position of the first collect button, used both as the guide target and as the pulse
    /// hint position.
    /// </summary>
    private Vector3 m_ButtonLoctaion = Vector3.zero;

    /// <summary>
    /// One material shared by every banner's description text through SetTextMaterial's ref
    /// argument; destroyed in OnDestroy.
    /// </summary>
    private Material m_ScrollingTextMaterial = null;

    /// <summary>
    /// Banners built from the incompletes list, index-matched with the entries of
    /// m_ToCollectBannerRepositionning.
    /// </summary>
    private List<MenuTrophyBanner> m_ToCollectBanners = new List<MenuTrophyBanner>();
    /// <summary>
    /// Banners built from the tier-sorted toCollect list and placed below the divider; they slide
    /// by the full step each frame.
    /// </summary>
    private List<MenuTrophyBanner> m_IncompleteBanners = new List<MenuTrophyBanner>();
    /// <summary>
    /// Collected banners waiting for the slide to end before being removed and destroyed.
    /// </summary>
    private List<MenuTrophyBanner> m_BannersToRemove = new List<MenuTrophyBanner>();
    /// <summary>
    /// One two-value entry per m_ToCollectBanners item: [0] is how far it has slid so far, [1] is
    /// how far it must slide; both zero means it stays put.
    /// </summary>
    private List<float[]> m_ToCollectBannerRepositionning = new List<float[]>();

    /// <summary>
    /// True while the first-time collect guide is active.
    /// </summary>
    private bool m_TrophyFtux = false;
    #endregion

    #region Code
    #region Life cycle
    protected override void Awake()
    {
        base.Awake();
        m_TrophyFtux = false;
        // Entering from the main menu hides the UI and sets up the trophy transition prefab to
        // play in the DOWN direction.
        if (!FlowManager.IsInstanceNull && FlowManager.Instance.LastActiveViewKey == "MAIN_MENU")
        {
            DisplayUI(false, true, true);
            InitializeTransitionController(TROPHY_MENU_TRANSITION_PREFAB_PATH, BaseTransitionController.eTransitionDirection.DOWN);
        }
    }

    /// <summary>
    /// Animates the upward slide queued by OnCollectBurnEnd and ticks the pulse hint timer. With
    /// 100-unit banners, one collect queues 110 units, which at 420 units/s takes about 0.26 s.
    /// </summary>
    private void Update()
    {
        if (m_TotalRepositionDistance > 0.0f)
        {
            float displacement = Time.deltaTime * REPOSITION_SPEED;

            bool destinationReached = false;
            // The last step is clamped to what remains, so the group stops exactly at the total;
            // e.g. total 110, current 105 and step 7 gives a final step of 5.
            if ((m_CurrentRepositionDistance + displacement) >= m_TotalRepositionDistance)
            {
                displacement = m_TotalRepositionDistance - m_CurrentRepositionDistance;
                destinationReached = true;
            }
            else
            {
                m_CurrentRepositionDistance += displacement;
            }

            Vector3 newPosition = Vector3.zero;

            // Repositionning the banners to move up.
            float bannerDisplacement = 0.0f;
            for (int i = 0; i < m_ToCollectBanners.Count; ++i)
            {
                bannerDisplacement = displacement;
                // Each banner moves only until it reaches its own target, so banners above the
                // collected one (target 0) stay still while those below close the gap.
                if (((m_ToCollectBannerRepositionning[i][0] + displacement) >= m_ToCollectBannerRepositionning[i][1]))
                {
                    bannerDisplacement = Mathf.Max(0, (m_ToCollectBannerRepositionning[i][1] - m_ToCollectBannerRepositionning[i][0]));
                }
                m_ToCollectBannerRepositionning[i][0] += bannerDisplacement;

                newPosition = m_ToCollectBanners[i].transform.position;
                newPosition.y += bannerDisplacement;
                m_ToCollectBanners[i].transform.position = newPosition;
            }

            // Reposition the divider too
            newPosition = m_Divider.transform.position;
            newPosition.y += displacement;
            m_Divider.transform.position = newPosition;

            // Repositionning the banners to move down.
            for (int i = 0; i < m_IncompleteBanners.Count; ++i)
            {
                newPosition = m_IncompleteBanners[i].transform.position;
                newPosition.y += displacement;
                m_IncompleteBanners[i].transform.position = newPosition;
            }

            if (destinationReached)
            {
                // Clear obsolete entries
                m_ToCollectBannerRepositionning.RemoveRange(0, m_BannersToRemove.Count);

                // Destroy banners that have evaporated.
                for (int i = 0; i < m_BannersToRemove.Count; ++i)
                {
                    m_ToCollectBanners.Remove(m_BannersToRemove[i]);
                    DestroyBanner(m_BannersToRemove[i]);
                }
                m_BannersToRemove.Clear();

                // Hide the divider if there's nothing to collect anymore.
                if (m_Divider != null && m_ToCollectBanners.Count == 0)
                {
                    m_Divider.SetActive(false);
                    m_DividerSpace = 0;
                }

                // Reset reposition.
                m_TotalRepositionDistance = 0.0f;
                m_CurrentRepositionDistance = 0.0f;
                // Every remaining entry is zeroed so the next collect starts from fresh targets;
                // the scroller is then refreshed without snapping, keeping the scroll position
                // while the collider shrinks.
                for (int i = 0; i < m_ToCollectBannerRepositionning.Count; ++i)
                {
                    m_ToCollectBannerRepositionning[i][0] = 0.0f;
                    m_ToCollectBannerRepositionning[i][1] = 0.0f;
                }

                // Update the scroller view.
                UpdateScroller((m_ToCollectBanners.Count + m_IncompleteBanners.Count), m_BannerBounds, false);

                // When both lists are empty, the last trophy has just been collected: telemetry is
                // sent and the final achievement is shown with its intro.
                if ((m_IncompleteBanners.Count == 0) && (m_ToCollectBanners.Count == 0))
                {
                    Telemetry.Achievement_Complete();
                    LoadFinalAchievement(true);
                }
            }
        }
        // Ticked every frame, even when no slide is running.
        m_PulseHintTimer.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The shared text material is held by this view, so it is destroyed once along with the
        // view.
        if (m_ScrollingTextMaterial != null)
        {
            Object.Destroy(m_ScrollingTextMaterial);
            m_ScrollingTextMaterial = null;
        }
    }
    #endregion

    #region Event handling
    #region Public
    /// <summary>
    /// Builds the menu: fetches the three lists and either shows the final achievement or lays out
    /// banners downward from y = 0 in the scrolling object, then sets the counter and may start the
    /// guide.
    /// </summary>
    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        // Both the menu button and the back button lead to TriggerTransition.
        m_MainMenuButton.ButtonFiredResponse += OnMainMenuButtonFired;
        FlowManager.Instance.OnBackButtonPressed += OnMainMenuButtonFired;

        // Banners go under the scroller's scrolling object when there is one, otherwise under this
        // view.
        Transform banners = base.transform;
        if (m_Scroller != null)
        {
            banners = m_Scroller.m_ScrollingObject.transform;
        }

        // Gather banners to display.
        List<Trophy> toCollect = null;
        List<Trophy> incompletes = null;
        List<Trophy> completed = null;
        // All three lists are read right after this call, so it must fill each of them.
        TrophyManager.Instance.PopulateTrophyLists(ref toCollect, ref incompletes, ref completed);

        m_CompletedTrophyCount = completed.Count;
        m_TotalTrophyCount = toCollect.Count + incompletes.Count + completed.Count;

        // Load completed achievement screen
        if (m_CompletedTrophyCount == m_TotalTrophyCount)
        {
            // Also reached with zero trophies (0 == 0); no banners are built, no scroller sizing
            // happens, and the final screen shows without its intro.
            LoadFinalAchievement(false);
        }
        else
        {
            // Create basic banner prefab
            MenuTrophyBanner banner = GetDefaultBanner();
            m_BannerBounds = null;
            float offset = BANNER_SPACING;
            Vector3 positionOffset = Vector3.zero;

            // Create banners for trophies to collect
            for (int i = 0; i < incompletes.Count; ++i)
            {
                MenuTrophyBanner newBanner = Object.Instantiate<MenuTrophyBanner>(banner);
                // The first banner's bounds fix the step: e.g. height 100 gives offset 10 + 100 =
                // 110, puts the first centre at y = -(50 + 10) = -60 and the next at -170.
                if (m_BannerBounds == null)
                {
                    m_BannerBounds = GetTotalBounds(newBanner.gameObject);
                    offset += m_BannerBounds.Value.size.y;
                    positionOffset.y = -(m_BannerBounds.Value.extents.y + BANNER_SPACING);
                }

                // Position the banner
                newBanner.transform.parent = banners;
                newBanner.transform.localPosition = positionOffset;

                InitializeBanner(newBanner, incompletes[i]);
                m_ToCollectBanners.Add(newBanner);

                positionOffset.y -= offset;
                // Each banner in this group gets a zeroed slide entry, keeping the two lists the
                // same length.
                m_ToCollectBannerRepositionning.Add(new float[2]);
            }

            // Update divider
            bool isVisible = ((toCollect.Count > 0) && (incompletes.Count > 0));
            // The divider appears only when both groups have banners; positionOffset comes back
            // already moved below it.
            UpdateDivider(isVisible, ref positionOffset, offset, m_BannerBounds);

            // Tier order, with ties broken by Index, sets the lower group's top-to-bottom order.
            toCollect.Sort(SortByTier);

            // Create banners for incomplete trophies
            for (int i = 0; i < toCollect.Count; ++i)
            {
                MenuTrophyBanner newBanner = Object.Instantiate<MenuTrophyBanner>(banner);
                // Same first-banner sizing as above, needed when the upper group was empty.
                if (m_BannerBounds == null)
                {
                    m_BannerBounds = GetTotalBounds(newBanner.gameObject);
                    offset += m_BannerBounds.Value.size.y;
                    positionOffset.y = -(m_BannerBounds.Value.extents.y + BANNER_SPACING);
                }

                // Position the banner
                newBanner.transform.parent = banners;
                newBanner.transform.localPosition = positionOffset;

                InitializeBanner(newBanner, toCollect[i]);
                m_IncompleteBanners.Add(newBanner);

                positionOffset.y -= offset;
            }

            // Update scroller.
            UpdateScroller((toCollect.Count + incompletes.Count), m_BannerBounds);
        }

        // Update total trophy count.
        if (m_TotalTrophyCounter != null)
        {
            m_TotalTrophyCounter.UpdateText(string.Format(TOTAL_TROPHY_FRACTION, m_CompletedTrophyCount, m_TotalTrophyCount));
        }

        // Start Ftux for trophy system.
        if (incompletes.Count > 0 && completed.Count <= 0 && m_FairyGuide != null)
        {
            // The guide starts only when some upper-group banners exist and nothing is completed
            // yet; it is moved offscreen here and pointed at the button in OnViewOpened.
            m_FairyGuide.Initialize();
            m_FairyGuide.MoveOffscreen(true);
            m_TrophyFtux = true;
        }

        m_EmberUI.ShowPlusButton(true);
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();

        // Only the button handler is removed here; the back-button delegate is cleared in
        // TriggerTransition.
        m_MainMenuButton.ButtonFiredResponse -= OnMainMenuButtonFired;
        StopPulseHint();
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        AudioManager.Instance.PlayTrophyMenuMusic();

        // Each not-yet-revealed upper-group banner fills its collect button; the completion sound
        // plays once however many filled.
        bool firstFill = false;
        for (int i = 0; i < m_ToCollectBanners.Count; ++i)
        {
            if (!m_ToCollectBanners[i].IsRevealed)
            {
                m_ToCollectBanners[i].ShowCollectButtonFill();
                firstFill = true;
            }
        }
        if (firstFill)
        {
            AudioManager.Instance.PlaySFX(m_CollectCompleteSFX);
        }

        // Prompt for player trophy VO on first visit for trophy menu.
        if (!SaveManager.Instance.HasVisitedAchievements && !m_TrophyFtux)
        {
            // Setting the flag keeps the first-visit line from playing on later visits; in the
            // guide branch the flag is set without that line.
            SaveManager.Instance.HasVisitedAchievements = true;
            NotifyObservers(VoiceoverEventHandler.BuildParameters(ACHIEVEMENTS_ACCESSED_FIRST_TIME_NO_TROPHY, null, null, null));
        }
        else if (m_TrophyFtux)
        {
            SaveManager.Instance.HasVisitedAchievements = true;
            m_Touchblocker.gameObject.SetActive(true);
            // The guide targets the first upper-group banner's button; OnViewLoaded sets
            // m_TrophyFtux only when that group is non-empty.
            m_ButtonLoctaion = m_ToCollectBanners[0].GetComponentInChildren<UIButton>().transform.position;
            // PlayFTUXVo is passed as the callback, and it plays the guide line and starts the
            // looping pulse hint.
            m_FairyGuide.PlayPointAt(m_ButtonLoctaion + m_FairyGuidOffsetX, FairyGuideContext.ePointDirection.RIGHT, false, PlayFTUXVo);
        }
    }

    /// <summary>
    /// This view has gained the focus
    /// </summary>
    /// <param name="parameters"></param>
    public override void GainFocus(Dictionary<string, object> parameters)
    {
        // While the guide is active, its body and the pulse hint return with focus; OnFocusLost
        // hides them again.
        if (m_TrophyFtux)
        {
            m_FairyGuide.EnableFairyBody(true);
            m_PulseHint.gameObject.SetActive(true);
        }
        if (m_EmberUI != null)
        {
            m_EmberUI.gameObject.SetActive(true);
            // At the beginning, no embers are collected during a run.
            // So the embers counter should be displayed as at 0/X.
            m_EmberUI.UpdateEmberCounter(0);
        }
        m_EmberUI.ShowPlusButton(true);
        base.GainFocus(parameters);
    }

    protected override void OnFocusLost()
    {
        if (m_TrophyFtux)
        {
            m_FairyGuide.EnableFairyBody(false);
            m_PulseHint.gameObject.SetActive(false);
        }
        if (m_EmberUI != null)
        {
            m_EmberUI.gameObject.SetActive(false);
        }
        base.OnFocusLost();
    }

    /// <summary>
    /// Last step of leaving: TriggerTransition's TakeScreenshot leads here, and the texture, when
    /// present, is passed as LOADING_SCREEN_SHOT to the main menu action loaded additively.
    /// </summary>
    protected override void OnScreenshotTaken(Texture texture)
    {
        base.OnScreenshotTaken(texture);

        Dictionary<string, object> transitionParameters = new Dictionary<string, object>();
        if (texture != null)
        {
            transitionParameters.Add("LOADING_SCREEN_SHOT", texture);
        }
        FlowManager.Instance.TriggerAction(GO_TO_MAIN_MENU_ACTION, transitionParameters, null, LoadSceneMode.Additive);
    }

    protected void PlayFTUXVo()
    {
        NotifyObservers(VoiceoverEventHandler.BuildParameters(COLLECT_TROHPY_FTUX, null, null, null));
        PlayPulseHint();
    }

    protected void PlayPulseHint()
    {
        m_PulseHintTimer.StartTime = m_PulseHintDelay;
        m_PulseHint.transform.position = m_ButtonLoctaion;
        // StartHint is subscribed to the hint's done event, so the hint restarts each time it ends
        // until StopPulseHint removes it.
        m_PulseHint.OnDoneDelegate += StartHint;
        StartHint();
    }

    /// <summary>
    /// Called when the view closes and when the guide stops.
    /// </summary>
    protected void StopPulseHint()
    {
        m_PulseHint.OnDoneDelegate -= StartHint;
        m_PulseHint.StopHint();
    }

    protected void StartHint()
    {
        m_PulseHint.StartHint();
    }
    #endregion

    #region Input
    private void OnMainMenuButtonFired()
    {
        TriggerTransition();
    }
    #endregion
    #endregion

    #region Utils
    private void TriggerTransition()
    {
        // Sets the whole back-button delegate to null, removing every subscriber, not only this
        // view's handler.
        FlowManager.Instance.OnBackButtonPressed = null;
        DisplayUI(false, false, true);
        TakeScreenshot();
    }

    /// <summary>
    /// Returns a default banner depending on the device' resolution aspect ratio.
    /// </summary>
    /// <returns>A default banner.</returns>
    private MenuTrophyBanner GetDefaultBanner()
    {
        // An aspect ratio above 1.6 picks RESOURCE_PATH_BANNER_IPHONE: 1920×1080 gives 1.78 and
        // uses it, while 2048×1536 gives 1.33 and uses RESOURCE_PATH_BANNER_IPAD.
        if ((Screen.width / (float)Screen.height) > 1.6f)
        {
            return Resources.Load<MenuTrophyBanner>(RESOURCE_PATH_BANNER_IPHONE);
        }

        return Resources.Load<MenuTrophyBanner>(RESOURCE_PATH_BANNER_IPAD);
    }

    private void InitializeBanner(MenuTrophyBanner banner, Trophy trophy)
    {
        banner.Initialize(trophy);
        banner.Description.SetTextMaterial(ref m_ScrollingTextMaterial, true);
        // Wires the banner's collect button to the ember counter's transform and to three
        // callbacks: the burn sound, OnCollectBurnEnd and StopFtux.
        banner.SetupCollectButton(m_EmberUI.EmberTransForm, PlayBurnSFX, OnCollectBurnEnd, StopFtux);
    }

    private void DestroyBanner(MenuTrophyBanner banner)
    {
        Destroy(banner.gameObject);
    }

    private void StopFtux()
    {
        // Guarded, so calls after the first do nothing.
        if (m_TrophyFtux)
        {
            m_TrophyFtux = false;
            m_Touchblocker.gameObject.SetActive(false);
            m_FairyGuide.MoveOffscreen(false);
            StopPulseHint();
        }
    }

    private void PlayBurnSFX()
    {
        AudioManager.Instance.PlaySFX(m_BurnSFX, BURN_SFX_DELAY);
    }

    /// <summary>
    /// Sorts ascending by Tier, then by Index; e.g. (tier 1, index 5) precedes (tier 2, index 0),
    /// and within tier 1 index 3 precedes index 5.
    /// </summary>
    private static int SortByTier(Trophy x, Trophy y)
    {
        if (x.Tier == y.Tier)
        {
            return (x.Index - y.Index);
        }
        else if (x.Tier < y.Tier)
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }
    #endregion

    #region Bounds calculations
    /// <summary>
    /// Computes the bounds of a given object, by recursively taking into account the bounds of all chid objects.
    /// </summary>
    /// <param name="obj">Object for which the bounds should be computed.</param>
    /// <returns>Bounds of the object.</returns>
    private Bounds GetTotalBounds(GameObject obj)
    {
        Bounds objBounds = new Bounds();
        // True means no bounds taken yet: the first counted renderer sets the bounds and later
        // ones are encapsulated. If every renderer is ignored or none exist, a zero-size Bounds at
        // the origin is returned.
        bool initialized = true;

        // Inactive children count too, since the argument is true.
        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; ++i)
        {
            Renderer renderer = renderers[i];
            if (!m_RendererNamesToIgnore.Contains(renderer.name))
            {
                if (initialized)
                {
                    initialized = false;
                    objBounds = renderer.bounds;
                }
                else
                {
                    objBounds.Encapsulate(renderer.bounds);
                }
            }
        }

        return objBounds;
    }

    /// <summary>
    /// Computes the divider'position according to the banners'position.
    /// </summary>
    /// <param name="isVisible">Whether the divider is visible. Otherwise it's hiden.</param>
    /// <param name="positionOffset">The current position below which the divider is placed.</param>
    /// <param name="offset">The offset that should be added to <paramref name="positionOffset"/> to place the banner below the divider.</param>
    /// <param name="bannerBounds">Bounds of one banner.</param>
    private void UpdateDivider(bool isVisible, ref Vector3 positionOffset, float offset, Bounds? bannerBounds)
    {
        if (m_Divider != null)
        {
            if (isVisible)
            {
                m_Divider.SetActive(true);

                // Scale the item divider to adapt to the banner size.
                if (bannerBounds != null)
                {
                    Bounds dividerBounds = GetTotalBounds(m_Divider);
                    // Scales the divider so its width matches one banner: a divider 200 wide and a
                    // banner 300 wide give ×1.5 on the current scale.
                    float ratio = (bannerBounds.Value.size.x / dividerBounds.size.x);
                    m_Divider.transform.localScale *= ratio;
                }

                // offset is a copy here, so the caller's step is unchanged. With step 110,
                // positionOffset goes back up from -170 to -60, the half-gap becomes 50 + 30 = 80,
                // the divider sits at -140 and the next banner at -220, 160 below the last one.
                positionOffset.y += offset;
                offset = ((offset - BANNER_SPACING) * 0.5f) + DIVIDER_SPACING;

                positionOffset.y -= offset;
                m_Divider.transform.localPosition = positionOffset;
                positionOffset.y -= offset;

                // Save the divider space to make sure we leave it enough space at the end of the collider.
                m_DividerSpace = DIVIDER_SPACING * 2;
            }
            else
            {
                m_Divider.SetActive(false);
                m_DividerSpace = 0;
            }
        }
    }
    #endregion

    #region Scroller
    /// <summary>
    /// Null bounds become an empty Bounds, giving a zero-width collider and banners of no height.
    /// </summary>
    private void UpdateScroller(int nbScrollables, Bounds? scrollableItemBounds, bool snapToTop = true)
    {
        UpdateScroller(nbScrollables, (scrollableItemBounds != null) ? scrollableItemBounds.Value : new Bounds(), snapToTop);
    }

    private void UpdateScroller(int nbScrollables, Bounds scrollableItemBounds, bool snapToTop = true)
    {
        // Size the collider accordingly to the scrollable bounds.
        if (m_Collider != null)
        {
            Vector3 size = m_Collider.size;
            size.x = scrollableItemBounds.size.x;

            // Height is n banners plus n + 1 gaps, with the divider adding its room minus one gap:
            // e.g. three 100-unit banners give 300 + 40 = 340, or 390 with a divider.
            float offsets = (nbScrollables + 1) * BANNER_SPACING;
            if (m_DividerSpace > 0)
            {
                offsets += m_DividerSpace - BANNER_SPACING;
            }
            size.y = (nbScrollables * scrollableItemBounds.size.y) + offsets;
            m_Collider.size = size;

            // Centring at -height/2 makes the collider run from y = 0 down to -height, matching
            // banners laid out downward from the top.
            m_Collider.center = new Vector3(0, size.y * -0.5f, 0);
        }
        if (m_Scroller != null)
        {
            // Snapping back to the start happens on the initial layout; after a slide only a
            // refresh is done.
            if (snapToTop)
            {
                m_Scroller.RefreshAndSnapToBegin();
            }
            else
            {
                m_Scroller.Refresh();
            }
        }
    }

    /// <summary>
    /// Called by a banner when its burn ends; it only queues the slide, and Update does the moving.
    /// </summary>
    private void OnCollectBurnEnd(MenuTrophyBanner collectedBanner, int amount)
    {
        // Passes 1 to the ember counter on every collect.
        m_EmberUI.UpdateEmberCounter(1);

        // Find out which banner was collected (otherwise, its index won't be the same as in m_ToCollectBanners)
        int bannerIndex = m_ToCollectBanners.FindIndex(x => x == collectedBanner);

        if (bannerIndex >= 0)
        {
            ++m_CompletedTrophyCount;
            if (m_TotalTrophyCounter != null)
            {
                m_TotalTrophyCounter.UpdateText(string.Format(TOTAL_TROPHY_FRACTION, m_CompletedTrophyCount, m_TotalTrophyCount));
            }

            // Add the banner to the ones that should be removed at the end of the repositionning.
            m_BannersToRemove.Add(collectedBanner);

            float offset = BANNER_SPACING;
            if (m_BannerBounds != null)
            {
                offset += m_BannerBounds.Value.size.y;
            }

            // Only banners after the collected one get a longer target, each by one step (e.g.
            // 110), so they close its gap.
            for (int i = (bannerIndex + 1); i < m_ToCollectBannerRepositionning.Count; ++i)
            {
                m_ToCollectBannerRepositionning[i][1] += offset;
            }

            // If there's no more trophy to collect, the divider space is closed too.
            if ((m_ToCollectBanners.Count - m_BannersToRemove.Count) == 0)
            {
                // When this was the last upper-group banner, the slide also closes the divider's
                // room: 110 + 10 + 30 = 150 in the 100-unit example.
                offset += BANNER_SPACING + DIVIDER_SPACING;
            }

            // Added rather than set, so collects during a running slide extend it.
            m_TotalRepositionDistance += offset;
        }
        else
        {
            // Lower-group banners are not tracked in m_ToCollectBanners, so nothing moves.
            Debug.LogWarning("Collected incomplete achievement!");
        }
    }

    /// <summary>
    /// Hides the scroller and scroll bar and places the final achievement prefab at this view's
    /// origin; if the prefab fails to load, only the hiding happens.
    /// </summary>
    private void LoadFinalAchievement(bool showIntro = false)
    {
        if (m_Scroller != null)
        {
            m_Scroller.gameObject.SetActive(false);
        }
        if (m_ScrollBar != null)
        {
            m_ScrollBar.SetActive(false);
        }

        TrophyAchievement trophy = Resources.Load<TrophyAchievement>(RESOURCE_PATH_TROPHY);
        if (trophy != null)
        {
            TrophyAchievement trophyGO = Object.Instantiate<TrophyAchievement>(trophy);
            trophyGO.transform.parent = base.transform;
            trophyGO.transform.localPosition = Vector3.zero;
            trophyGO.Initialize(showIntro);
        }
    }
    #endregion
    #endregion
}
