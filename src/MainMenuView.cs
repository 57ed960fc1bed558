/*
 * Runs the main menu, a carousel of characters, and moves the player from it to the store, stable,
 * treetop bonus and trophy menu. OnViewLoaded and OnViewOpened set up the carousel, music,
 * marketing, the trophy first-time flow and a possible character upsell that zooms straight into
 * the store. GoToStorePage zooms in before the store action fires, and GainFocus runs the same
 * zoom controller again when the store popup returns, passing unlocked packs back to the carousel.
 * The treetop and trophy buttons fade the carousel animations and particles, take a screenshot,
 * and OnScreenshotTaken fires whichever action the button stored in m_TransitionFlowAction.
 * m_TrophyFtux and m_WaitingForZoom decide whether the fairy guide goes to the trophy anchor now
 * or after a zoom finishes.
 */
using TelraTia.Extensions;
using TelraTia.Screenshots;
using TelraTia.Voiceovers;
using DatabaseManager;
using JalriZa;
using JalriZa.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrophySystem;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class MainMenuView : MainMenuTransitionView
{
	[Header("Scroll Item Controller")]
	[SerializeField]
	private CarouselScrollItemController m_ScrollItemController;

	[Header("Progression Shader")]
	[SerializeField]
	private ApplyProgressionShader m_ProgressionShader;

	[Header("Buttons")]
	[SerializeField]
	private UIButton m_TreeTopButton;

	[SerializeField]
	private UIButton m_TrophyButton;

	[Header("VFX")]
	[SerializeField]
	private List<Material> m_ParticleMaterials;

	private const string GO_TO_TREETOP_ACTION = "GO_TO_TREETOP_BONUS";

	private const string GO_TO_TROPHY_MENU_ACTION = "GO_TO_TROPHY_MENU";

	public const string EVENT_REACHED_CAROUSEL = "EventReachedCarousel";

	public const string EVENT_STOP_VOS = "EVENT_STOP_VOS";

	public const string EVENT_ENABLE_VOS = "EVENT_ENABLE_VOS";

	public const string FROM_STABLE = "STABLE";

	public const string TROPHY_FTUX_VO = "TROPHY_FTUX";

	public const string PARAM_REFRESH_CAROUSEL = "RefreshCarousel";

	private const string TREETOP_TRANSITION_PREFAB_PATH = "Prefabs/MainMenu/Transition/TransitionController";

	private const string TROPHY_MENU_TRANSITION_PREFAB_PATH = "Prefabs/MainMenu/Transition/TrophyTransitionController";

	/// <summary>
	/// Set by the treetop or trophy button handler before the screenshot is taken, and read by
	/// OnScreenshotTaken to choose the flow action.
	/// </summary>
	private string m_TransitionFlowAction = string.Empty;

	[Header("Audio")]
	[SerializeField]
	private CarouselVoiceoverEventHandler m_VoiceoverEventHandler;

	[Header("Character Camera")]
	[SerializeField]
	private Camera m_CharacterCamera;

	[SerializeField]
	private float m_CharacterCameraScale = 1f;

	[SerializeField]
	private Vector3 m_CharacterCameraOffset = Vector3.zero;

	/// <summary>
	/// Cache filled lazily by StoreZoomController from m_StoreZoomControllers.
	/// </summary>
	private CarouselZoomController m_StoreZoomController;

	[Header("Zoom (Store)")]
	[SerializeField]
	private List<CarouselZoomController> m_StoreZoomControllers = new List<CarouselZoomController>();

	[Header("Zoom (LoadingScreen <-> MainMenu)")]
	[SerializeField]
	private MainMenuToLoadingZoom m_LoadingZoomController;

	[Header("Zoom Stable")]
	[SerializeField]
	private CarouselZoomController m_StableZoomController;

	private const string CONFIG_CHARACTER_UPSELL_FREQUENCY = "CharacterUpsellFrequency";

	[Header("Ember Ui")]
	[SerializeField]
	private EmberUIController m_EmberUI;

	[Header("Daily Reward")]
	[SerializeField]
	private GameObject m_DailyRewardNotification;

	/// <summary>
	/// Holds the store parameters between GoToStorePage(dictionary) and the parameterless
	/// GoToStorePage, which runs as the zoom callback.
	/// </summary>
	private Dictionary<string, object> m_StoreParameters;

	/// <summary>
	/// Filled in GainFocus from the store popup result, with each name passed through
	/// EnumToAssetName, and handed to the carousel in OnStorePopupClosed.
	/// </summary>
	private List<string> m_UnlockedPacks = new List<string>();

	/// <summary>
	/// When true, OnViewOpened does not start FairyTrophyFtux itself, because SnapZoomDelay or
	/// OnGainFocusMoveFairy starts the trophy flow once the zoom ends.
	/// </summary>
	private bool m_WaitingForZoom;

	/// <summary>
	/// True when trophies have been earned but none has ever been collected; it sends the fairy
	/// guide to the trophy anchor instead of idle.
	/// </summary>
	private bool m_TrophyFtux;

	/// <summary>
	/// Set when the menu is loaded from the failed-run menu with the endless-mode parameter;
	/// CanShowUpsell accepts it in place of a pending payoff achievement.
	/// </summary>
	private bool m_IsFromEndlessModePopup;

	/// <summary>
	/// Views whose closing should resume marketing and move the fairy in GainFocus; filled by the
	/// static constructor.
	/// </summary>
	private static readonly List<string> GAINFOCUS_VALID_VIEWS;

	[SerializeField]
	private TouchBlocker m_TouchBlocker;

	public Camera CharacterCamera => m_CharacterCamera;

	public MainMenuToLoadingZoom LoadingZoomController => m_LoadingZoomController;

	public CarouselZoomController StableZoom => m_StableZoomController;

	public MainMenuFairyGuideBehaviour FairyGuide => (MainMenuFairyGuideBehaviour)m_FairyGuide;

	/// <summary>
	/// Picks the controller once per instance; while the list is empty it returns null, and callers
	/// then skip the zoom and act immediately.
	/// </summary>
	private CarouselZoomController StoreZoomController
	{
		get
		{
			if (m_StoreZoomController == null)
			{
				m_StoreZoomController = GetZoomControllerForResolution();
			}
			return m_StoreZoomController;
		}
	}

	/// <summary>
	/// Chooses the controller whose IdealResolution is closest to the screen aspect ratio. For
	/// example, a 1920x1080 screen gives 1.777; controllers at 1.33 and 1.78 differ by 0.447 and
	/// 0.003, so the second wins. Ties keep the earlier entry because the comparison is strict, and
	/// a difference of 10 or more is never chosen.
	/// </summary>
	private CarouselZoomController GetZoomControllerForResolution()
	{
		if (m_StoreZoomControllers.Count == 0)
		{
			return null;
		}
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		CarouselZoomController result = null;
		float closestDifference = 10f;
		float difference = 10f;
		for (int i = 0; i < m_StoreZoomControllers.Count; i++)
		{
			difference = Mathf.Abs(m_StoreZoomControllers[i].IdealResolution - aspectRatio);
			if (difference < closestDifference)
			{
				closestDifference = difference;
				result = m_StoreZoomControllers[i];
			}
		}
		return result;
	}

	/// <summary>
	/// When returning from the treetop bonus or the trophy menu, builds the matching transition
	/// controller, DOWN for treetop and UP for trophies, so the return transition can play.
	/// FlowManager may not exist yet, so it is checked first.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		NativeApp.SetListener(this);
		if (!FlowManager.IsInstanceNull)
		{
			if (FlowManager.Instance.LastActiveViewKey == "TREETOP")
			{
				InitializeTransitionController("Prefabs/MainMenu/Transition/TransitionController", BaseTransitionController.eTransitionDirection.DOWN);
			}
			else if (FlowManager.Instance.LastActiveViewKey == "TROPHY_MENU")
			{
				InitializeTransitionController("Prefabs/MainMenu/Transition/TrophyTransitionController", BaseTransitionController.eTransitionDirection.UP);
			}
		}
		ResetParticleMaterials();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		ResetParticleMaterials();
		m_MainMenuMarketing.OnMainMenuDestroyed();
		StopAllCoroutines();
	}

	/// <summary>
	/// parameters must not be null, since ContainsKey is called on it. UI stays hidden here and is
	/// shown in OnViewOpened.
	/// </summary>
	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);
		m_MainMenuMarketing.OnMainMenuLoaded();
		m_FairyGuide.Initialize();
		DisplayUI(false, true, true);
		if (m_ProgressionShader != null)
		{
			m_ProgressionShader.Initialize(AchievementManager.Instance.GetProgressionState());
		}
		if (FlowManager.Instance.LastActiveViewKey == "FAILED_RUN_MENU" && parameters.ContainsKey("PARAMETER_ENDLESS_MODE"))
		{
			m_IsFromEndlessModePopup = true;
		}
		m_ScrollItemController.Initialize(m_VoiceoverEventHandler);
		if (!PayoffController.IsInPayoff)
		{
			AudioManager.Instance.PlayMainMenuMusic();
		}
		UpdateHighScore();
		m_TrophyFtux = false;
		// Earned but uncollected trophies with nothing collected yet mark the player's first
		// trophy, which starts the trophy first-time flow.
		if (TrophyManager.Instance.GetEarnedUncollectedTrophies().Count > 0 && TrophyManager.Instance.GetCollectedTrophies().Count <= 0)
		{
			NotifyObservers("TROPHY_FTUX");
			m_TrophyFtux = true;
		}
		// Returning from the stable leaves the touch blocker up until SnapZoomDelay finishes;
		// every other path lifts it now.
		if (parameters.ContainsKey("FROM") && (string)parameters["FROM"] == "STABLE")
		{
			m_WaitingForZoom = true;
			SnapZoom();
		}
		else
		{
			EnableTouchBlocker(false);
		}
		m_EmberUI.ShowPlusButton(true);
	}

	protected void SnapZoom()
	{
		StartCoroutine(SnapZoomDelay());
	}

	/// <summary>
	/// Waits one frame, then calls Zoom twice, first with snap true and then with snap false. The
	/// second callback is FairyTrophyFtux when the trophy flow is pending, otherwise
	/// OnSnapZoomDone, and both of them lift the touch blocker.
	/// </summary>
	protected IEnumerator SnapZoomDelay()
	{
		yield return null;
		m_StableZoomController.Zoom(OnSnapZoomDone, snap: true);
		m_StableZoomController.Zoom(m_TrophyFtux ? new Action(FairyTrophyFtux) : new Action(OnSnapZoomDone), snap: false);
	}

	/// <summary>
	/// Button handlers added here are removed in OnViewClosed. OnPayoffComplete removes itself
	/// after it runs, so marketing is shown once the payoff ends rather than now.
	/// </summary>
	protected override void OnViewOpened()
	{
		base.OnViewOpened();
		m_TreeTopButton.ButtonFiredResponse += OnTreetopButtonFired;
		m_TrophyButton.ButtonFiredResponse += OnTrophyButtonFired;
		NotifyObservers(View.eStateId.OPENED);
		if (PayoffController.IsInPayoff)
		{
			DisplayUI(true, isMoreAppsVisible: false);
			PayoffController.OnPayoffComplete += AudioManager.Instance.PlayMainMenuMusic;
			PayoffController.OnPayoffComplete += OnPayoffComplete;
			PayoffController.ResumePayoff();
		}
		else
		{
			DisplayUI(true, isMoreAppsVisible: false);
			m_MainMenuMarketing.ShowMoreApps();
			m_MainMenuMarketing.ShowMainMenuMarketing();
		}
		if (!SaveManager.Instance.HasViewedStable)
		{
			NotifyObservers(VoiceoverEventHandler.BuildParameters("EventReachedCarousel"));
		}
		// An upsell resets the counter and goes to the store, skipping
		// m_ScrollItemController.OnViewOpened; if no character is locked, the carousel opens
		// normally.
		if (CanShowUpsell())
		{
			eCharacterId upsellCharacter = GetUpsellCharacter();
			if (upsellCharacter != null)
			{
				SaveManager.Instance.CharacterUpsellCount = 0;
				GoToStore(upsellCharacter);
			}
			else
			{
				m_ScrollItemController.OnViewOpened();
			}
		}
		else
		{
			m_ScrollItemController.OnViewOpened();
		}
		if (!m_WaitingForZoom && m_TrophyFtux)
		{
			FairyTrophyFtux();
		}
		if (TimeHelper.DailyRewardReady)
		{
			m_DailyRewardNotification.SetActive(true);
		}
		else
		{
			m_DailyRewardNotification.SetActive(false);
		}
	}

	/// <summary>
	/// Moves the fairy to the trophy anchor with FairyTrophyFtuxVO as the arrival callback, and
	/// lifts the touch blocker.
	/// </summary>
	protected void FairyTrophyFtux()
	{
		((MainMenuFairyGuideBehaviour)m_FairyGuide).MoveToTrophyAnchor(Space.World, false, FairyTrophyFtuxVO);
		EnableTouchBlocker(false);
	}

	/// <summary>
	/// The move is asynchronous, so the hint and voiceover only play if the main menu is still the
	/// current view and the flow is idle when the fairy arrives.
	/// </summary>
	protected void FairyTrophyFtuxVO()
	{
		if (FlowManager.Instance.CurrentView is MainMenuView && !FlowManager.Instance.IsBusy)
		{
			((MainMenuFairyGuideBehaviour)m_FairyGuide).PlayPulseHint();
			NotifyObservers(VoiceoverEventHandler.BuildParameters("TROPHY_FTUX"));
		}
	}

	protected override void OnFocusLost()
	{
		if ((bool)m_EmberUI)
		{
			m_EmberUI.gameObject.SetActive(false);
		}
		HideUiImmediate();
		m_MainMenuMarketing.OnMainMenuFocusChanged(hasFocus: false);
		base.OnFocusLost();
	}

	/// <summary>
	/// parameters must not be null. Only returns from the views in GAINFOCUS_VALID_VIEWS resume
	/// marketing. A return from the store popup zooms back out and refreshes the locked-item cache;
	/// the other listed views only move the fairy.
	/// </summary>
	public override void GainFocus(Dictionary<string, object> parameters)
	{
		base.GainFocus(parameters);
		m_FairyGuide.FairyGuide.EnableBody(enable: true);
		m_FairyGuide.FairyGuide.ParticlesActive = true;
		if ((bool)m_EmberUI)
		{
			m_EmberUI.UpdateEmberCounter(0f);
			m_EmberUI.gameObject.SetActive(true);
		}
		DisplayUI(true, isMoreAppsVisible: false);
		if (GAINFOCUS_VALID_VIEWS.Contains(FlowManager.Instance.LastActiveViewKey))
		{
			m_MainMenuMarketing.OnMainMenuFocusChanged(hasFocus: true);
			if (FlowManager.Instance.LastActiveViewKey == "STORE_POPUP")
			{
				m_WaitingForZoom = true;
				m_UnlockedPacks.Clear();
				// Unlocked pack names arrive either as a List<string>, where each name is added,
				// or as a single value, which is converted with ToString.
				if (parameters.ContainsKey("UNLOCKED_PACK_NAMES"))
				{
					if (parameters["UNLOCKED_PACK_NAMES"] is List<string>)
					{
						List<string> list = parameters["UNLOCKED_PACK_NAMES"] as List<string>;
						foreach (string item in list)
						{
							m_UnlockedPacks.Add(item.EnumToAssetName());
						}
					}
					else
					{
						m_UnlockedPacks.Add(parameters["UNLOCKED_PACK_NAMES"].ToString().EnumToAssetName());
					}
				}
				this.StartStoppableCoroutine(YieldAndZoomOutOfStore(), true);
				StoreExtensions.UpdateLockedItemCache();
			}
			else
			{
				OnGainFocusMoveFairy();
			}
		}
		// A forced refresh applies only when the carousel is a CarouselLockedItemController.
		if (parameters.ContainsKey("RefreshCarousel") && m_ScrollItemController is CarouselLockedItemController)
		{
			(m_ScrollItemController as CarouselLockedItemController).ForceRefresh();
		}
		PlayOrPauseVOs(isPlaying: true);
		m_EmberUI.ShowPlusButton(true);
	}

	/// <summary>
	/// Hides the fairy, stops its hint and forces any voiceover to stop before the base class loses
	/// focus; carousel timers are then paused.
	/// </summary>
	public override void LoseFocus(Dictionary<string, object> parameters)
	{
		m_FairyGuide.FairyGuide.EnableBody(enable: false);
		((MainMenuFairyGuideBehaviour)m_FairyGuide).StopPulseHint();
		m_FairyGuide.FairyGuide.ParticlesActive = false;
		NotifyObservers(VoiceoverEventHandler.BuildParameters("Force_Stop_Vo"));
		base.LoseFocus(parameters);
		PlayOrPauseVOs(isPlaying: false);
	}

	/// <summary>
	/// Undoes what OnViewOpened subscribed, destroys the payoff and stops all voiceovers.
	/// </summary>
	protected override void OnViewClosed()
	{
		base.OnViewClosed();
		PayoffController.OnPayoffComplete -= OnPayoffComplete;
		PayoffController.DestroyPayoff();
		m_TreeTopButton.ButtonFiredResponse -= OnTreetopButtonFired;
		m_TrophyButton.ButtonFiredResponse -= OnTrophyButtonFired;
		NotifyObservers(VoiceoverEventHandler.BuildParameters("Force_Stop_Vo"));
		VoiceoverManager.Instance.Stop();
	}

	public void StartPayoff()
	{
		m_ScrollItemController.StartPayoff();
	}

	public void UpdateHighScore()
	{
		m_ScrollItemController.UpdateHighScore();
	}

	/// <summary>
	/// Hides the menu UI. With a store zoom controller it silences voiceovers, moves the fairy
	/// aside and opens the store when the zoom completes; without one it opens the store at once.
	/// </summary>
	public void GoToStorePage(Dictionary<string, object> storeParameters)
	{
		m_StoreParameters = storeParameters;
		m_MainMenuMarketing.HideMoreApps();
		DisplayUI(false, isMoreAppsVisible: false);
		if (StoreZoomController != null)
		{
			NotifyObservers("EVENT_STOP_VOS");
			((MainMenuFairyGuideBehaviour)m_FairyGuide).AdjustForStorePopup(m_TrophyFtux);
			StoreZoomController.Zoom(GoToStorePage, snap: false);
		}
		else
		{
			GoToStorePage();
		}
	}

	/// <summary>
	/// Starts the stable zoom without a callback and fires GO_TO_STABLE right away, passing
	/// storeParameters through as the action parameters.
	/// </summary>
	public void GoToStableScene(Dictionary<string, object> storeParameters)
	{
		if (m_StableZoomController != null)
		{
			m_StableZoomController.Zoom();
		}
		m_FairyGuide.FairyGuide.EnableBody(enable: false);
		m_FairyGuide.FairyGuide.ParticlesActive = false;
		FlowManager.Instance.TriggerAction("GO_TO_STABLE", storeParameters, null, LoadSceneMode.Additive);
	}

	/// <summary>
	/// Adds the character camera, with its scale and offset, to the transition controller so
	/// characters are included in the transition.
	/// </summary>
	protected override void InitializeTransitionController(string controllerPrefabPath, BaseTransitionController.eTransitionDirection direction)
	{
		base.InitializeTransitionController(controllerPrefabPath, direction);
		if (m_TransitionController != null && m_CharacterCamera != null)
		{
			m_TransitionController.AddCamera(m_CharacterCamera, m_CharacterCameraScale, m_CharacterCameraOffset);
		}
	}

	/// <summary>
	/// A null m_StoreParameters is replaced with an empty dictionary before the store action fires.
	/// </summary>
	protected void GoToStorePage()
	{
		if (m_StoreParameters == null)
		{
			m_StoreParameters = new Dictionary<string, object>();
		}
		if (m_ScrollItemController is CarouselLockedItemController)
		{
			(m_ScrollItemController as CarouselLockedItemController).OnStorePopupOpened();
		}
		FlowManager.Instance.TriggerAction("GO_TO_STORE", m_StoreParameters, null, LoadSceneMode.Additive);
	}

	/// <summary>
	/// Waits one frame before turning voiceovers back on and zooming out; with no zoom controller,
	/// OnStorePopupClosed runs in the same frame.
	/// </summary>
	protected IEnumerator YieldAndZoomOutOfStore()
	{
		if (StoreZoomController != null)
		{
			yield return null;
			NotifyObservers("EVENT_ENABLE_VOS");
			StoreZoomController.Zoom(OnStorePopupClosed, snap: false);
		}
		else
		{
			OnStorePopupClosed();
		}
	}

	/// <summary>
	/// Passes the packs collected in GainFocus to the locked carousel, then sends the fairy to the
	/// trophy anchor or to idle.
	/// </summary>
	protected void OnStorePopupClosed()
	{
		if (m_ScrollItemController is CarouselLockedItemController)
		{
			(m_ScrollItemController as CarouselLockedItemController).OnStorePopupClosed(m_UnlockedPacks);
		}
		OnGainFocusMoveFairy();
	}

	protected void OnGainFocusMoveFairy()
	{
		if (m_TrophyFtux)
		{
			((MainMenuFairyGuideBehaviour)m_FairyGuide).MoveToTrophyAnchor(Space.World, false, FairyTrophyFtuxVO);
		}
		else
		{
			((MainMenuFairyGuideBehaviour)m_FairyGuide).MoveToIdle(true);
		}
	}

	/// <summary>
	/// The screenshot goes under LOADING_SCREEN_SHOT only when one was captured; the action is the
	/// one stored by the button handler.
	/// </summary>
	protected override void OnScreenshotTaken(Texture texture)
	{
		base.OnScreenshotTaken(texture);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		if (texture != null)
		{
			dictionary.Add("LOADING_SCREEN_SHOT", texture);
		}
		FlowManager.Instance.TriggerAction(m_TransitionFlowAction, dictionary, null, LoadSceneMode.Additive);
	}

	protected override void OnTransitionComplete()
	{
		base.OnTransitionComplete();
		if (PayoffController.IsInPayoff)
		{
			PayoffController.ResumePayoff();
		}
	}

	/// <summary>
	/// Touches and UI are disabled first so nothing else can start during the transition. The fairy
	/// leaves the screen before the fade begins; the trophy button skips this step.
	/// </summary>
	private void OnTreetopButtonFired()
	{
		TouchManager.Instance.IsHandlingTouches = false;
		DisplayUI(false, isMoreAppsVisible: false);
		m_MainMenuMarketing.HideMoreApps();
		m_TransitionFlowAction = "GO_TO_TREETOP_BONUS";
		if (m_TrophyFtux)
		{
			((MainMenuFairyGuideBehaviour)m_FairyGuide).StopPulseHint();
		}
		((MainMenuFairyGuideBehaviour)m_FairyGuide).MoveOffscreen(delegate
		{
			this.StartStoppableCoroutine(TriggerTransition(TakeScreenshot), true);
		});
	}

	private void OnTrophyButtonFired()
	{
		TouchManager.Instance.IsHandlingTouches = false;
		DisplayUI(false, isMoreAppsVisible: false);
		m_MainMenuMarketing.HideMoreApps();
		m_TransitionFlowAction = "GO_TO_TROPHY_MENU";
		this.StartStoppableCoroutine(TriggerTransition(TakeScreenshot), true);
	}

	/// <summary>
	/// Fades over 0.5 seconds, with ratio going from 1 to 0. At 0.25 s, for example, animator speed
	/// and particle alpha are both 0.5. On the last frame currentTime can pass the duration, but
	/// Mathf.Lerp clamps t, so the ratio ends at exactly 0. Only CarouselScrollDataItem entries
	/// have their animators slowed.
	/// </summary>
	private IEnumerator TriggerTransition(Action onDone = null)
	{
		List<MainMenuCharacterBehaviour> m_Animations = new List<MainMenuCharacterBehaviour>();
		foreach (ScrollDataItem component in m_ScrollItemController.ScrollData.ComponentList)
		{
			if (component is CarouselScrollDataItem)
			{
				m_Animations.Add((component as CarouselScrollDataItem).Behaviour);
			}
		}
		float duration = 0.5f;
		float currentTime = 0f;
		while (currentTime < duration)
		{
			currentTime += Time.deltaTime;
			float ratio = Mathf.Lerp(1f, 0f, currentTime / duration);
			foreach (MainMenuCharacterBehaviour item in m_Animations)
			{
				item.SetAnimatorSpeed(ratio);
			}
			foreach (Material initialParticleMaterial in m_ParticleMaterials)
			{
				Color color = initialParticleMaterial.color;
				color.a = ratio;
				initialParticleMaterial.color = color;
			}
			yield return null;
		}
		onDone?.Invoke();
	}

	private void ResetParticleMaterials()
	{
		foreach (Material initialParticleMaterial in m_ParticleMaterials)
		{
			Color color = initialParticleMaterial.color;
			color.a = 1f;
			initialParticleMaterial.color = color;
		}
	}

	/// <summary>
	/// If the selected carousel item is already the upsell character, the store opens directly;
	/// otherwise the carousel scrolls to it with touches disabled and opens the store once the
	/// scroll ends. When the selection is not a CarouselScrollDataItem, nothing happens.
	/// </summary>
	private void GoToStore(eCharacterId characterId)
	{
		if ((bool)(m_ScrollItemController.GetSelectedComponent() as CarouselScrollDataItem))
		{
			if ((m_ScrollItemController.GetSelectedComponent() as CarouselScrollDataItem).CharacterId == characterId)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				// EMBER_STORE carries the ember cost only for characters bought with embers.
				dictionary.Add("CHARACTER_ID", characterId);
				if (characterId.IsPurchasedWithEmbers())
				{
					dictionary.Add("EMBER_STORE", characterId.GetEmberCost());
				}
				GoToStorePage(dictionary);
			}
			else
			{
				m_ScrollItemController.ScrollTo(characterId, scrollToClosest: true, ignoreCurrentIndex: false, disableTouches: true, OnStoreScrollComplete);
			}
		}
	}

	private void OnStoreScrollComplete()
	{
		StartCoroutine(ZoomIntoStore());
	}

	/// <summary>
	/// Waits until the end of the frame so the selection reflects the finished scroll, then builds
	/// the same parameters as GoToStore. Touch handling is switched back on even when no item is
	/// selected.
	/// </summary>
	private IEnumerator ZoomIntoStore()
	{
		yield return new WaitForEndOfFrame();
		CarouselScrollDataItem scrollDataItem = m_ScrollItemController.GetSelectedComponent() as CarouselScrollDataItem;
		if (scrollDataItem != null)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("CHARACTER_ID", scrollDataItem.CharacterId);
			if (scrollDataItem.CharacterId.IsPurchasedWithEmbers())
			{
				dictionary.Add("EMBER_STORE", scrollDataItem.CharacterId.GetEmberCost());
			}
			GoToStorePage(dictionary);
		}
		TouchManager.Instance.IsHandlingTouches = true;
	}

	private void OnPayoffComplete()
	{
		m_MainMenuMarketing.ShowMoreApps();
		m_MainMenuMarketing.ShowMainMenuMarketing();
		PayoffController.OnPayoffComplete -= OnPayoffComplete;
	}

	/// <summary>
	/// Resumes the timer only for the selected item when playing. Every other non-null item is
	/// paused and the voiceover manager is stopped each time, so pausing (isPlaying false) pauses
	/// every item.
	/// </summary>
	private void PlayOrPauseVOs(bool isPlaying)
	{
		foreach (CarouselScrollDataItem component in m_ScrollItemController.ScrollData.ComponentList)
		{
			if (!(component == null))
			{
				if (isPlaying && component == m_ScrollItemController.GetSelectedComponent())
				{
					component.PauseTimer(isPaused: false);
					continue;
				}
				component.PauseTimer(isPaused: true);
				VoiceoverManager.Instance.Stop();
			}
		}
	}

	/// <summary>
	/// Needs a positive CharacterUpsellFrequency and an upsell count of at least that value, plus
	/// either a payoff with an achievement still open or a return from the endless-mode popup. For
	/// example, frequency 3 with count 3 passes; frequency 0 turns the upsell off.
	/// </summary>
	private bool CanShowUpsell()
	{
		int intValue = ConfigurationManager.Instance.GetIntValue("CharacterUpsellFrequency", 0);
		return intValue > 0 && SaveManager.Instance.CharacterUpsellCount >= intValue && ((PayoffController.IsInPayoff && AchievementManager.Instance.FindNextIncompleteAchievement(PayoffController.PayoffCharacter) != null) || m_IsFromEndlessModePopup);
	}

	/// <summary>
	/// Cycles through locked characters sorted by price. With sorted [A, B, C], a last choice of B
	/// gives C, C wraps to (2+1)%3 = 0 and gives A, and a last choice that is no longer locked
	/// restarts at A. The pick is saved for the next call.
	/// </summary>
	private eCharacterId GetUpsellCharacter()
	{
		List<eCharacterId> lockedCharacters = StoreExtensions.GetLockedCharacters();
		if (lockedCharacters.Count == 0)
		{
			return null;
		}
		lockedCharacters.Sort(SortByPrice);
		string characterUpsellLastChosen = SaveManager.Instance.CharacterUpsellLastChosen;
		eCharacterId lastChosen = null;
		if (!string.IsNullOrEmpty(characterUpsellLastChosen))
		{
			lastChosen = (eCharacterId)characterUpsellLastChosen;
		}
		eCharacterId result;
		if (lastChosen == null || !lockedCharacters.Contains(lastChosen))
		{
			result = lockedCharacters[0];
		}
		else
		{
			int index = lockedCharacters.IndexOf(lastChosen);
			result = lockedCharacters[(index + 1) % lockedCharacters.Count];
		}
		SaveManager.Instance.CharacterUpsellLastChosen = (string)result;
		return result;
	}

	/// <summary>
	/// Puts ember characters before money characters, and sorts each group by ascending cost. For
	/// example, embers 500, embers 200 and money 2.99 sort to 200, 500, 2.99.
	/// </summary>
	private int SortByPrice(eCharacterId x, eCharacterId y)
	{
		bool xUsesEmbers = x.IsPurchasedWithEmbers();
		bool yUsesEmbers = y.IsPurchasedWithEmbers();
		if (xUsesEmbers && yUsesEmbers)
		{
			int emberCost = x.GetEmberCost();
			int emberCost2 = y.GetEmberCost();
			if (emberCost < emberCost2)
			{
				return -1;
			}
			if (emberCost == emberCost2)
			{
				return 0;
			}
			return 1;
		}
		if (!(xUsesEmbers || yUsesEmbers))
		{
			float moneyCost = x.GetMoneyCost();
			float moneyCost2 = y.GetMoneyCost();
			if (moneyCost < moneyCost2)
			{
				return -1;
			}
			if (moneyCost == moneyCost2)
			{
				return 0;
			}
			return 1;
		}
		if (xUsesEmbers)
		{
			return -1;
		}
		return 1;
	}

	private void OnSnapZoomDone()
	{
		EnableTouchBlocker(false);
	}

	/// <summary>
	/// Does nothing when no touch blocker is assigned.
	/// </summary>
	private void EnableTouchBlocker(bool isEnabled)
	{
		if ((bool)m_TouchBlocker)
		{
			m_TouchBlocker.gameObject.SetActive(isEnabled);
		}
	}

	static MainMenuView()
	{
		List<string> list = new List<string>();
		list.Add("STORE_POPUP");
		list.Add("EMBER_STORE_POPUP");
		list.Add("AGE_GATE");
		list.Add("MORE_APPS_CONTENT_VERIFICATION");
		GAINFOCUS_VALID_VIEWS = list;
	}
}
