/*
 * Drives the stable screen. On load it takes the ride from the "RideDefinition" parameter, or
 * builds one from the serialized debugging fields. It then initializes whichever controllers are
 * assigned, spawns the character prefab under the anchor and zooms the camera in. While open, it
 * observes the scroll item controller and reacts to activity changes by switching the armour
 * panel, character rotation and voiceover events, which it forwards to its own observers. Closing
 * runs two branches, a reverse zoom and the minigame cleanup, and each sets a flag. The base
 * closing sequence runs only once both flags are true.
 */
using TelraTia.Analytics;
using TelraTia.Clockwork;
using TelraTia.Extensions;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;
using JalriZa.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The View that represents the entire Stable screen.
/// It is the view that is displayed when opening the Stable and shows the character.
/// 
/// It serves as storage for various controllers such as EmberUIController, StableScrollItemController,
/// StableHappinessMeterController, CharacterRotationController and the minigame controllers
/// </summary>
public class StableView : View
{
    /// <summary>
    /// Event keys passed to VoiceoverEventHandler.BuildParameters and sent to observers.
    /// HAPPINESS_VO_EVENT fires on opening with low happiness and on pressing Play with zero or
    /// fewer happiness points.
    /// </summary>
    public const string HAPPINESS_VO_EVENT = "HAPPINESS_VO_EVENT";
    public const string FIRST_TIME_VISIT_EVENT = "FIRST_TIME_VISIT_EVENT";
    public const string ACTIVITY_CHANGED_EVENT = "ACTIVITY_CHANGED_EVENT";
    public const string WHEEL_HINT_EVENT = "WHEEL_HINT_EVENT";

    /// <summary>
    /// Fade duration in seconds for m_UiElements. It is used for the fade to 0 in Awake and for the
    /// fade back to 1 at the end of the zoom-in.
    /// </summary>
    private const float UI_FADE_TIME = 0.3f;
    private const string ITEM_PURCHASE_VIEW = "ITEM_PURCHASE_POPUP";
    
    /// <summary>
    /// Length in seconds of the Zoom coroutine in both directions. It is also the hide time of the
    /// tree panels on close, so both animations finish together.
    /// </summary>
    private const float TRANSITION_ZOOM_TIME = 1.5f;
    /// <summary>
    /// Added to the background anchor scale on zoom-in and subtracted on zoom-out, so an in/out
    /// pair returns the scale to where it began, e.g. 1 -&gt; 1.05 -&gt; 1 on x and y.
    /// </summary>
    public static readonly Vector3 TRANSITION_ZOOM_ADDITION = new Vector3(0.05f, 0.05f, 0.0f);
    /// <summary>
    /// End position of the zoom-in. The zoomed-out position below is 0.1 higher and 1 unit further
    /// back, and zoom-out moves the current camera position by that difference (0, 0.1, -1).
    /// </summary>
    private static readonly Vector3 DEFAULT_CHARACTER_CAMERA_POSTION = new Vector3(0, 1000.9f, -7f);
    private static readonly Vector3 CHARACTER_CAMERA_ZOOMED_OUT_POSTION = new Vector3(0, 1001f, -8f);

    /// <summary>
    /// Keys of the previously active view after which opening the stable shows an interstitial ad.
    /// </summary>
    private static readonly List<string> VALID_LAST_ACTIVE_VIEWS = new List<string> { "FAILED_RUN_MENU" };

    // ============ Public/Serialized Fields ===========
    [Header("Character Components")]
    [SerializeField] protected Transform m_CharacterAnchor;
    [SerializeField] protected Camera m_CharacterCamera;
    [SerializeField] private CharacterHairGroomingController m_GroomingController;

    [Header("UI & Panels")]
    [SerializeField] protected List<GameObject> m_UiElements = new List<GameObject>();
    [SerializeField] protected List<string> m_LayersToIgnore = new List<string>();
    [SerializeField] protected List<string> m_TagsToIgnore = new List<string>();

    [Header("Controllers")]
    [SerializeField] protected EmberUIController m_EmberUIController;
    /// <summary>
    /// The view registers itself as an observer of this controller on load and unregisters in
    /// OnDestroy. Its ScrollData is cast to StableScrollData for refreshes and selection updates.
    /// </summary>
    [SerializeField] protected StableScrollItemController m_StableScrollItemController;
    /// <summary>
    /// On close, CleanGame receives MiniGameComplete, which releases the minigame half of the
    /// closing gate.
    /// </summary>
    [SerializeField] protected EmberMiniGameController m_MiniGameController;
    [SerializeField] protected StableHappinessMeterController m_StableHappinessController;
    [SerializeField] protected CharacterRotationController m_CharacterRotation;
    [SerializeField] protected FoodGameController m_FoodGameController;
    [SerializeField] protected BrushGameController m_BrushGameController;
    [SerializeField] protected DecorationItemManager m_DecorationItemManager;
    [SerializeField] protected StableHintManager m_StableHintManager;
    [SerializeField] protected StableBubbleHintManager m_StableBubbleHintManager;

    [Header("FTUX Context")]
    [SerializeField] protected StableFtuxContext m_FtuxContext;

    [SerializeField] protected UIButton m_PlayButton;
    [SerializeField] protected UIPanel m_LeftTreePanel;
    [SerializeField] protected UIPanel m_RightTreePanel;
    [SerializeField] protected UIPanel m_CircleScrollerPanel;
    [SerializeField] protected ArmourEnhancementPanel m_EnhancementPanel;
    [SerializeField] protected ArmourLegend m_EnhancementLegend;

    [Header("Backgorund")]
    [SerializeField] protected StableBackgroundSetUp m_BackgroundSetUP;

    [Header("SFX")]
    [SerializeField] protected AudioClip m_PlayButtonJingle;

    [Header("DEBUGGING")]
    [TypeSafeEnumAttribute(typeof(eCharacterId))]
    [SerializeField] protected string m_CharacterId = eCharacterId.LILY;
    [SerializeField] protected bool m_LoadDataFromStableDataManager = true;
    /// <summary>
    /// Read only to build the fallback ride in OnViewLoaded.
    /// </summary>
    [SerializeField] protected CharacterData m_CharacterData = new CharacterData();

    [Header("Transition Zoom")]
    [SerializeField] protected GameObject m_BgAnchor;

    // ============ Private/Protected Fields ===========
    private RideDefinition m_CurrentRide;
    /// <summary>
    /// Set by LoadCharacter and stays null when m_CharacterAnchor is unassigned, so every later use
    /// checks it.
    /// </summary>
    private StableCharacterBehaviour m_CharacterBehaviour;
    /// <summary>
    /// Starts true so that a view without a minigame controller waits only on the zoom-out. It is
    /// cleared just before CleanGame and set again in MiniGameComplete.
    /// </summary>
    private bool m_MinigameDone = true;
    /// <summary>
    /// Reset in OnViewLoaded and set only at the end of the zoom-out.
    /// </summary>
    private bool m_ZoomDone;
    /// <summary>
    /// Set by GainFocus when a purchase came back and consumed by RefreshItems, so one purchase
    /// causes one refresh.
    /// </summary>
    private bool m_ItemPurchased;

    // ============ Public Properties  =================
    public eCharacterId CharacterId
    {
        // Valid only after OnViewLoaded has assigned m_CurrentRide; CharacterData below has the
        // same requirement.
        get { return m_CurrentRide.CharacterId; }
    }

    public CharacterData CharacterData
    {
        get { return m_CurrentRide.CharacterData; }
    }

    public StableHappinessMeterController HappinessController
    {
        get { return m_StableHappinessController; }
    }

    // ============ Private/Protected Methods ===========
    protected override void Awake()
    {
        // The play button is optional; its handler is removed again in OnDestroy.
        base.Awake();
        if (m_PlayButton != null)
        {
            m_PlayButton.ButtonFiredResponse += PlayGame;
        }

        // UI starts transparent and is faded back in when the zoom-in coroutine ends.
        foreach(var uiElement in m_UiElements)
        {
            FadeUIElement(uiElement, UI_FADE_TIME, 0.0f);
        }

    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_PlayButton != null)
        {
            m_PlayButton.ButtonFiredResponse -= PlayGame;
        }
        
        if (m_StableScrollItemController != null)
        {
            m_StableScrollItemController.UnregisterObserver(this);
        }
    }

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        // The armour panel starts disabled; only switching the activity to ARMOR enables it.
        m_EnhancementPanel.Disable(false);

        // If we were given a RideDefinition, use that. Otherwise, create a new one here.
        if (parameters.ContainsKey("RideDefinition") && parameters["RideDefinition"] is RideDefinition)
        {
            // Copying the ride's id keeps m_CharacterId, which the initializers below use, equal
            // to CharacterId.
            m_CurrentRide = (RideDefinition)parameters["RideDefinition"];
            this.m_CharacterId = m_CurrentRide.CharacterId;
        }
        else
        {
            // Fallback ride built from the serialized debugging fields.
            m_CurrentRide = RideDefinition.CreateRide(m_CharacterId, m_CharacterData, null, true, true, true, true);
        }

        if(m_MiniGameController != null)
        {
            m_MiniGameController.Initialize(m_EmberUIController);
        }

        if (m_StableScrollItemController != null)
        {
            // Gets CharacterId from the ride while the other controllers get m_CharacterId; both
            // hold the same value after the step above.
            m_StableScrollItemController.Initialize(CharacterId, m_MiniGameController);
            m_StableScrollItemController.RegisterObserver(this);
        }

        if(m_StableHappinessController != null)
        {
            m_StableHappinessController.Initialize(m_CharacterId);
        }

        if (m_EnhancementPanel != null)
        {
            m_EnhancementPanel.Initialize(m_CurrentRide.CharacterData);
        }

        if (m_BrushGameController != null)
        {
            m_BrushGameController.Initialize(m_CharacterId);
        }

        if (m_StableHintManager != null)
        {
            m_StableHintManager.Initialize(m_CharacterId);
        }

        if (m_StableBubbleHintManager != null)
        {
            m_StableBubbleHintManager.Initialize(m_CharacterId);
        }

        // Must come after the ride is set, because LoadCharacter reads CharacterId and
        // CharacterData.
        this.LoadCharacter();

        // Removed in StartClosingSequence, so updates stop once closing begins.
        StableDataManager.Instance.OnDataUpdated += this.UpdateCharacterData;

        if (m_LeftTreePanel != null && m_RightTreePanel != null)
        {
            m_LeftTreePanel.Show(true, true);
            m_RightTreePanel.Show(true, true);
        }

        if (m_BackgroundSetUP != null)
        {
            m_BackgroundSetUP.Initialize(m_CharacterId);
        }

        // Resets the closing gate before the zoom-in, whose end shows the circle tray and fades
        // the UI in.
        m_MinigameDone = true;
        m_ZoomDone = false;
        this.StartStoppableCoroutine(Zoom(true));
        this.m_EmberUIController.ShowPlusButton(true);
    }

    protected override void OnViewOpened()
    {
        base.OnViewOpened();

        // Shows only when the key of the last active view is in VALID_LAST_ACTIVE_VIEWS.
        if (ShouldShowStableInterstitial())
        {
            AdvertisementHelper.ShowInterstitial("Stable");
        }

        float points = StableDataManager.Instance.GetHappinessPoints(this.CharacterId);
        // Returning visitors at or below the low-energy threshold hear the happiness line every
        // time, and returning visitors above it hear nothing. The first visit sets the flag and
        // plays the first-visit line.
        if (SaveManager.Instance.HasViewedStable && points <= HappinessMeterController.LOW_ENERGY_THRESHOLD)
        {
            // Playing the Stable happiness dialogue each time the player comes to the Stable with low happiness
            NotifyObservers(VoiceoverEventHandler.BuildParameters(HAPPINESS_VO_EVENT, points));
        }
        else if (!SaveManager.Instance.HasViewedStable)
        {
            SaveManager.Instance.HasViewedStable = true;
            // The completion callback ignores its voiceover argument and chains the wheel hint
            // after the first-visit line.
            NotifyObservers(VoiceoverEventHandler.BuildParameters(FIRST_TIME_VISIT_EVENT, null, null, VoiceoverResource => PlayWheelHintVO()));
        }
    }

    public override void GainFocus(Dictionary<string, object> parameters)
    {
        if(m_EmberUIController != null)
        {
            m_EmberUIController.gameObject.SetActive(true);
            m_EmberUIController.UpdateEmberCounter(0f);
        }

        //Show FTUX if user bought something the first time.
        if(!parameters.ContainsKey("BOUGHT_ITEM"))
        {
            // No BOUGHT_ITEM key sends RETURN_FROM_PURCHASE_NO_ITEM and clears the purchase flag.
            // With the key, TEACH_ACTIVITY is sent and the flag makes the next RefreshItems
            // refresh the scroll data.
            this.NotifyObservers(eStableFtuxStateId.RETURN_FROM_PURCHASE_NO_ITEM);
            this.m_ItemPurchased = false;
        }
        else if (parameters.ContainsKey("BOUGHT_ITEM"))
        {
            this.NotifyObservers(eStableFtuxStateId.TEACH_ACTIVITY);
            this.m_ItemPurchased = true;
        }

        if(m_StableScrollItemController != null)
        {
            m_StableScrollItemController.CheckCanBuyItem();
        }

        // Reactivate FTUX buttons
        this.EnableButtons(true);
        // Focus gain undoes OnFocusLost: the ember UI and the m_UiElements objects become active
        // again.
        this.m_EmberUIController.ShowPlusButton(true);

        base.GainFocus(parameters);
    }

    /// <summary>
    /// Refreshes displayed items
    /// </summary>
    public void RefreshItems(bool forced = false)
    {
        // Refreshes only when the scroll data is a StableScrollData and either forced is true or a
        // purchase was flagged. The flag is cleared first, so an unforced call from OnFocusGain
        // refreshes once per purchase.
        if (m_StableScrollItemController.ScrollData is StableScrollData)
        {
            if (forced || this.m_ItemPurchased)
            {
                this.m_ItemPurchased = false;
                (m_StableScrollItemController.ScrollData as StableScrollData).Refresh();
            }
        }
    }
    
    protected override void OnFocusLost()
    {
        if(m_EmberUIController != null)
        {
            m_EmberUIController.gameObject.SetActive(false);
        }

        // Deactivating FTUX Buttons
        this.EnableButtons(false);

        // Losing focus is treated as the purchase step for the FTUX observers.
        this.NotifyObservers(eStableFtuxStateId.PURCHASE_ITEM);

        base.OnFocusLost();
    }

    /// <summary>
    /// Set on the buttons provided through UIElements to not receive any actions from the Player
    /// </summary>
    /// <param name="isEnabled">Should the buttons be active</param>
    private void EnableButtons(bool isEnabled)
    {
        // Toggles the active state of every object in m_UiElements, not just buttons.
        foreach (GameObject obj in m_UiElements)
        {
            obj.SetActive(isEnabled);
        }
    }

    /// <summary>
    /// Overrides the base closing so that base.StartClosingSequence runs only through StartClosing,
    /// after both the zoom-out and the minigame cleanup have finished.
    /// </summary>
    protected override void StartClosingSequence()
    {
        StableDataManager.Instance.OnDataUpdated -= this.UpdateCharacterData;
        this.ShowCircletray(false);
        this.m_StableScrollItemController.ZoomController.StopZoom();
        // Same arguments a non-brush activity uses in OnNotify, putting the character back to its
        // default state.
        m_CharacterBehaviour.OnActivityChanged(true, false);

        // When this zoom-out ends, it sets m_ZoomDone and calls StartClosing.
        this.StartStoppableCoroutine(Zoom(false));

        if (m_MiniGameController != null)
        {
            // Cleared before CleanGame. If the callback fires at once, the flag is true again and
            // closing still waits for the zoom.
            this.m_MinigameDone = false;
            m_MiniGameController.CleanGame(this.MiniGameComplete);
        }

        if (m_BrushGameController != null)
        {
            m_BrushGameController.RemoveCurrentItem();
        }

        if (m_FoodGameController != null)
        {
            m_FoodGameController.RemoveCurrentItem();
        }

        if(m_StableHintManager != null)
        {
            m_StableHintManager.IsActive = false;
            m_StableBubbleHintManager.StopHint();
        }

        if (m_LeftTreePanel != null && m_RightTreePanel != null)
        {
            // Uses the zoom duration so the panels slide away while the camera pulls back.
            m_LeftTreePanel.Hide(TRANSITION_ZOOM_TIME, true);
            m_RightTreePanel.Hide(TRANSITION_ZOOM_TIME, true);
        }

        if (m_EnhancementPanel != null)
        {
            m_EnhancementPanel.Disable(false);
        }

        if (m_EnhancementLegend != null)
        {
            m_EnhancementLegend.SetEnabled(false);
        }

        if (m_CharacterBehaviour != null && m_FoodGameController != null)
        {
            // Undoes the registrations made in LoadCharacter.
            m_FoodGameController.UnregisterObserver(m_CharacterBehaviour);
        }

        if (m_CharacterBehaviour != null && m_DecorationItemManager != null)
        {
            m_DecorationItemManager.UnregisterObserver(m_CharacterBehaviour);
        }

        if (m_FtuxContext != null)
        {
            m_FtuxContext.OnSceneClose();
        }
            
        (StickerOnStageManager.Instance as DecorationStickerOnStageManager).SaveStickers();
    }

    protected override void OnFocusGain()
    {
        // Unforced, so the scroll data refreshes only after a flagged purchase.
        RefreshItems();
        base.OnFocusGain();
    }

    protected override void OnViewClosed()
    {
        base.OnViewClosed();
        // Cuts off any voiceover still playing from this screen.
        VoiceoverManager.Instance.Stop();
    }

    private bool ShouldShowStableInterstitial()
    {
        // Exact key match against the list; a null key matches nothing.
        return VALID_LAST_ACTIVE_VIEWS.Contains(FlowManager.Instance.LastActiveViewKey);
    }

    private void PlayWheelHintVO()
    {
        NotifyObservers(VoiceoverEventHandler.BuildParameters(WHEEL_HINT_EVENT));
    }

    /// <summary>
    /// Called on Play Button press, triggers the button SFX and adds Minigame to the Dictionary for FlowManagerAction, which actually changes the View.
    /// </summary>
    private void PlayGame()
    {
        // Play is allowed only with positive happiness. The button is disabled so repeated presses
        // do not trigger the action again, and the ride is passed on under "RideDefinition" with
        // an additive scene load. Otherwise low-energy feedback plays along with the happiness
        // voiceover.
        float points = StableDataManager.Instance.GetHappinessPoints(this.CharacterId);
        if (points > 0)
        {
            m_PlayButton.m_IsEnabled = false;
            AudioManager.Instance.PlayJingle(m_PlayButtonJingle);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("RideDefinition", m_CurrentRide);
            FlowManager.Instance.TriggerAction("PLAY", parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        else
        {
            if (m_StableHappinessController != null)
            {
                m_StableHappinessController.LowEnergy();
            }
            NotifyObservers(VoiceoverEventHandler.BuildParameters(HAPPINESS_VO_EVENT, points));
        }
    }

    private void LoadCharacter()
    {
        if (m_CharacterAnchor != null)
        {
            // With a realName of "Foo", the format gives "Prefabs/Characters/Stable/FooStable",
            // and the instance is renamed to "FooStable" below.
            string realName = this.CharacterId.ToString().EnumToAssetName();
            m_CharacterBehaviour = (StableCharacterBehaviour)Instantiate(
                Resources.Load<StableCharacterBehaviour>(String.Format("Prefabs/Characters/{0}/{1}{0}", "Stable", realName))
                );

            if (m_CharacterBehaviour != null)
            {
                m_CharacterBehaviour.name = realName + "Stable";
                // Moves the instance and all of its children onto the "Character" layer.
                m_CharacterBehaviour.gameObject.ChangeLayersRecursively("Character");
                // Parented to the anchor with a zeroed local transform, so the character sits
                // exactly on the anchor at unit scale.
                m_CharacterBehaviour.transform.parent = m_CharacterAnchor;
                m_CharacterBehaviour.transform.localPosition = Vector3.zero;
                m_CharacterBehaviour.transform.localEulerAngles = Vector3.zero;
                m_CharacterBehaviour.gameObject.transform.localScale = Vector3.one;
                m_CharacterBehaviour.Initialize(this.CharacterId, this.CharacterData);

                if (m_FoodGameController != null)
                {
                    // The character is registered as an observer before the food game initializes,
                    // and both food and decoration registrations are removed in
                    // StartClosingSequence.
                    m_FoodGameController.RegisterObserver(m_CharacterBehaviour);
                    m_FoodGameController.Initialize(m_CharacterId);
                }

                if (m_DecorationItemManager != null)
                {
                    m_DecorationItemManager.RegisterObserver(m_CharacterBehaviour);
                }
            }
        }

        if (m_GroomingController != null)
        {
            // Runs even without an anchor, seeding grooming from the ride's cleanliness value.
            m_GroomingController.Initialize(this.CharacterId, this.CharacterData.Cleanliness);
        }
    }

    /// <summary>
    /// Each frame both the camera and the background are moved with t = time /
    /// TRANSITION_ZOOM_TIME, and the camera x is pinned to 0. For a zoom-in at time 0.75, t = 0.5,
    /// so y = 1000.95 and z = -7.5. The loop stops before t reaches 1, so the end values are
    /// assigned after it. Zoom-out then releases its half of the closing gate, while zoom-in shows
    /// the tray, unless closing started meanwhile, and fades the UI in.
    /// </summary>
    private IEnumerator Zoom(bool isZoomingIn)
    {
        // Zoom in or out on the Character
        Vector3 beginChar = isZoomingIn ? CHARACTER_CAMERA_ZOOMED_OUT_POSTION : m_CharacterCamera.transform.position;
        Vector3 endCar = isZoomingIn ? DEFAULT_CHARACTER_CAMERA_POSTION : m_CharacterCamera.transform.position + (CHARACTER_CAMERA_ZOOMED_OUT_POSTION - DEFAULT_CHARACTER_CAMERA_POSTION);

        float time = 0.0f;
        // Scaling the BG
        Vector3 beginSize = m_BgAnchor.transform.localScale;
        Vector3 endSize = isZoomingIn ? m_BgAnchor.transform.localScale + TRANSITION_ZOOM_ADDITION : m_BgAnchor.transform.localScale - TRANSITION_ZOOM_ADDITION;

        while (time < TRANSITION_ZOOM_TIME)
        {
            float currentduration = time / TRANSITION_ZOOM_TIME;
            m_BgAnchor.transform.localScale = Vector3.Lerp(beginSize, endSize, currentduration);

            if (m_CharacterCamera != null)
            {
                m_CharacterCamera.transform.position = new Vector3(0, Mathf.Lerp(beginChar.y, endCar.y, currentduration), Mathf.Lerp(beginChar.z, endCar.z, currentduration));
            }

            time += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact end scale, because the last loop frame stops short of t = 1.
        m_BgAnchor.transform.localScale = endSize;

        if (m_CharacterCamera != null)
        {
            m_CharacterCamera.transform.position = endCar;
        }        

        if (!isZoomingIn)
        {
            this.m_ZoomDone = true;
            this.StartClosing();
        }
        else
        {
            // The tray stays hidden if closing began during the zoom-in.
            if(this.State != eStateId.CLOSING)
            {
                this.ShowCircletray(true);
            }

            foreach (var uiElement in m_UiElements)
            {
                FadeUIElement(uiElement, UI_FADE_TIME, 1.0f);
            }
        }
    }

    /// <summary>
    /// Sorts every renderer, including inactive children, into three groups: LandanoSprite,
    /// TextMesh, and anything else. A renderer carrying both a LandanoSprite and a TextMesh is
    /// faded only as a sprite. Each group then fades in its own coroutine toward target.
    /// </summary>
    private void FadeUIElement(GameObject uiElement, float fadeTime, float target)
    {
        // SORT ELEMENTS
        List<LandanoSprite> sprites = new List<LandanoSprite>();
        List<TextMesh> texts = new List<TextMesh>();
        List<Renderer> others = new List<Renderer>();

        // Get all the renderer in the GameOject's children
        Renderer[] allRenderers = uiElement.GetComponentsInChildren<Renderer>(true);
        LandanoSprite landanoSprite = null;
        TextMesh textMesh = null;

        for (int i = 0; i < allRenderers.Length; i++)
        {
            landanoSprite = allRenderers[i].GetComponent<LandanoSprite>();
            textMesh = allRenderers[i].GetComponent<TextMesh>();

            if (landanoSprite != null)
            {
                sprites.Add(landanoSprite);
            }
            else if (textMesh != null)
            {
                texts.Add(textMesh);
            }
            else
            {
                others.Add(allRenderers[i]);
            }
        }

        // Fade the renderers
        this.StartStoppableCoroutine(JalriZa.Extensions.FadeExtensions.FadeLandanoSprites(sprites, fadeTime, target));
        // FadeTextMesh and FadeRenderer take their arguments in a different order from
        // FadeLandanoSprites.
        this.StartStoppableCoroutine(JalriZa.Extensions.FadeExtensions.FadeTextMesh(texts, 0.0f, target, fadeTime));
        // Plain renderers start from their current alpha, with target given before the duration.
        this.StartStoppableCoroutine(JalriZa.Extensions.FadeExtensions.FadeRenderer(others, target, fadeTime));
    }

    /// <summary>
    /// Gate for the closing sequence. Whichever of zoom-out or minigame cleanup finishes last
    /// triggers the base close.
    /// </summary>
    private void StartClosing()
    {
        if (this.m_MinigameDone && this.m_ZoomDone)
        {
            base.StartClosingSequence();
        }
    }

    private void ShowCircletray(bool show)
    {
        if (m_CircleScrollerPanel != null)
        {
            if (show)
            {
                // Subscribed on every show; the handler removes itself after the first animation,
                // so each show handles exactly one completion. Hiding is immediate and subscribes
                // nothing.
                m_CircleScrollerPanel.PanelAnimationComplete += this.OnCircleTrayAnimationComplete;
                m_CircleScrollerPanel.Show(true, true);
            }
            else
            {
                m_CircleScrollerPanel.HideImmediate();
            }
        }
    }

    private void OnCircleTrayAnimationComplete(bool isHidden)
    {
        // Unsubscribes before anything else so that a later show does not double the callback.
        m_CircleScrollerPanel.PanelAnimationComplete -= this.OnCircleTrayAnimationComplete;

        // FTUX starts only after the tray has finished showing, while the stable music plays
        // either way.
        if(m_FtuxContext != null && !isHidden)
        {
            m_FtuxContext.Initialize();
        }

        AudioManager.Instance.PlayStableMenuMusic();
    }

    /// <summary>
    /// Minigame half of the closing gate.
    /// </summary>
    private void MiniGameComplete()
    {
        this.m_MinigameDone = true;
        StartClosing();
    }

    /// <summary>
    /// Handler for StableDataManager.OnDataUpdated. It ignores the activity and updates the ride's
    /// CharacterData for the given character id.
    /// </summary>
    private void UpdateCharacterData(ActivityScrollableObject.eActivity activity, eCharacterId characterId)
    {
        m_CurrentRide.CharacterData.Update(characterId, true);
    }

    /// <summary>
    /// Passed as the completion callback to OnItemUnlocked, so selection states update once an
    /// unlocked item is applied.
    /// </summary>
    public void UpdateSelectionStates()
    {
        if(m_StableScrollItemController.ScrollData is StableScrollData)
        {
            (m_StableScrollItemController.ScrollData as StableScrollData).UpdateSelectionStates();
        }
    }

    /// <summary>
    /// HasViewedRoom is set only when the decor voiceover completes, whereas the armour flag is set
    /// before its line plays.
    /// </summary>
    private void OnDecorVODone(VoiceoverResource vo)
    {
        SaveManager.Instance.HasViewedRoom = true;
    }

    // ============ Public Methods ====================
    /// <summary>
    /// Called when one of Subject's data has been changed.
    /// The setting of the data could have happened on the same frame or even previous frames.
    /// It is up to the Observer implementation to look at its Subjects and process on Notify accordingly.
    /// </summary>
    /// <param name="subject"> Subject whose data has changed/Notifying Subject.</param> 
    public override void OnNotify(ISubject subject, System.Object args)
    {
        // Only StableScrollItemController messages are handled: the string "OnActivityChanged",
        // and a dictionary carrying "UnlockedTrayItem".
        base.OnNotify(subject, args);

        if (subject is StableScrollItemController)
        {
            if (args is string)
            {
                string arg = args as string;
                if (arg.CompareTo("OnActivityChanged") == 0)
                {
                    ActivityScrollableObject.eActivity currentActivity = m_StableScrollItemController.CurrentActivity;

                    // The armour voiceover plays once, because the flag is saved as the event is
                    // sent.
                    if (currentActivity == ActivityScrollableObject.eActivity.ARMOR && !SaveManager.Instance.HasViewedArmour)
                    {
                        SaveManager.Instance.HasViewedArmour = true;
                        NotifyObservers(VoiceoverEventHandler.BuildParameters(ACTIVITY_CHANGED_EVENT, currentActivity));
                    }
                    else if (currentActivity == ActivityScrollableObject.eActivity.DECOR && !SaveManager.Instance.HasViewedRoom)
                    {
                        NotifyObservers(VoiceoverEventHandler.BuildParameters(ACTIVITY_CHANGED_EVENT, currentActivity, null, OnDecorVODone));
                    }

                    if (m_CharacterBehaviour != null)
                    {
                        bool isBrushActivity = currentActivity == ActivityScrollableObject.eActivity.BRUSH;
                        // Brush gives OnActivityChanged(false, true); every other activity gives
                        // (true, false).
                        m_CharacterBehaviour.OnActivityChanged(!isBrushActivity, isBrushActivity);
                    }

                    // Param Will Let us know if we switched to ARMOR
                    if (currentActivity == ActivityScrollableObject.eActivity.ARMOR)
                    {
                        if (m_EnhancementPanel != null)
                        {
                            // Armour enables the panel and free rotation; the legend is left as it
                            // is here.
                            m_EnhancementPanel.Enable();
                        }

                        if (m_CharacterRotation != null)
                        {
                            m_CharacterRotation.IsEnabled = true;
                        }
                    }
                    else
                    {
                        if (m_EnhancementPanel != null)
                        {
                            // Leaving armour disables both the panel and its legend.
                            m_EnhancementPanel.Disable(false);
                        }

                        if (m_EnhancementLegend != null)
                        {
                            m_EnhancementLegend.SetEnabled(false);
                        }

                        if (m_CharacterRotation != null)
                        {
                            // BrushRotate is set before rotation is disabled, so the rotation
                            // controller is told whether brushing is active even while free
                            // rotation is off.
                            m_CharacterRotation.BrushRotate = (currentActivity == ActivityScrollableObject.eActivity.BRUSH);
                            m_CharacterRotation.IsEnabled = false;
                        }
                    }
                }
            }
            else if (args is Dictionary<string, object>)
            {
                Dictionary<string, object> parameters = args as Dictionary<string, object>;

                if (parameters.ContainsKey("UnlockedTrayItem"))
                {
                    // The item id is taken with ToString, and the character applies the unlock
                    // before UpdateSelectionStates runs.
                    string itemId = parameters["UnlockedTrayItem"].ToString();
                    if (m_CharacterBehaviour != null)
                    {
                        m_CharacterBehaviour.OnItemUnlocked(itemId, UpdateSelectionStates);
                    }
                }
            }
        }
    }
}
