/*
 * Runs the popup that offers to double the embers collected in a run by watching a rewarded ad,
 * then animates the doubled count. OnViewLoaded pauses the game, hooks the buttons and ad events,
 * and lays out the ember line. A pressed watch-ad button passes through an optional shape age gate
 * to the ad. A finished reward, from the ad event or from GainFocus, then drives a chain of stages
 * on the single shared m_Timer: reward delay, tally, burn-out and end. EndPopup resumes the game
 * and either closes the flow or resumes the payoff.
 */
using System.Collections;
using System.Collections.Generic;
using Advertisement.AdRewards;
using TelraTia.AgeGates;
using JalriZa.Extensions;
using TMPro;
using UnityEngine;

public class DoubleEmbersPopupView : View
{
	public const string PARAMETER_CLOSE_ON_DONE = "ParameterCloseOnDone";
	public const string PARAMETER_EMBER_UI = "ParameterEmberTransform";
	public const string CONFIG_KEY_DOUBLE_EMBERS_FREQUENCY = "DoubleEmbersFrequency";
	public const string CONFIG_KEY_DOUBLE_EMBERS_MAX_VALUE = "DoubleEmbersMaxValue";

	private const string TELEMETRY_DOUBLE_EMBER = "DoubleEmber";
	private const float EMBER_TALLY_TIME = 1f;
	private const float END_TIME = 1f;
	private const float REWARD_DELAY = 2f;
	private const float GOD_RAY_TIME = 0.5f;
	private const float PULSE_SPEED = 15f;
	private const float POST_BURN_DELAY = 1.5f;
	private const float EMBER_UI_FILL_DELAY = 1f;
	private const float EMBER_UI_FILL_TIME = 1.5f;

	private const string DOUBLE_EMBERS_LOCATION = "DOUBLE_EMBERS";

	[Header("Panel")]
	[SerializeField] private UIPanel m_Panel;
	[SerializeField] private TextOutline m_TitleOutline;
	[SerializeField] private Pulse m_Pulse;

	[Header("Ember")]
	[SerializeField] private LandanoSprite m_EmberSprite;
	[SerializeField] private TextMeshPro m_EmberNumberText;
	[SerializeField] private Transform m_MultiplierTextAnchor;
	[SerializeField] private TextMeshPro m_MultiplierText;
	[SerializeField] private float m_SpaceBetweenTexts;

	[Space]
	[SerializeField] private int m_StartEmberAmount;
	
	/// <summary>
	/// Always twice the start amount, set in SetupEmberLine; the tally counts up to it.
	/// </summary>
	private int m_TargetEmberAmount;

	[Header("Explosion")]
	[SerializeField] private Vector3 m_EndScale;
	[SerializeField] private float m_ScaleTime;
	[SerializeField] private float m_FadeTime;
	[SerializeField] private ParticleSystem m_ExplosionParticles;
	[SerializeField] private GameObject m_GodRayRoot;

	[Header("Button")]
	[SerializeField] private UIButton m_WatchAdButton;
	[SerializeField] private UIButton m_CloseBackgroundButton;
	[SerializeField] private UIButton m_CloseButton;
	[SerializeField] private Pulse m_WatchAdButtonPulse;

	private InGameEmberUI m_EmberUI;

	[Header("Banner")]
	[SerializeField] private RenderTextureBanner m_Banner;

	[Header("SFX")]
	[SerializeField] private AudioClip m_PayoffVideoX2;

	/// <summary>
	/// Chooses EndPopup's route: true fires the flow's CLOSE action, false resumes the payoff.
	/// </summary>
	private bool m_CloseOnDone;
	/// <summary>
	/// Set once the age gate passes, and reported as a string by telemetry when the popup closes.
	/// </summary>
	private bool m_DoubledEmbers;
	/// <summary>
	/// Set by OnAdFailure so that the next GainFocus ends the popup rather than waiting.
	/// </summary>
	private bool m_AdFailed;
	/// <summary>
	/// One timer serves every stage; each stage sets m_OnUpdate and m_OnDone before Start, so only
	/// the most recently set callbacks fire. Update drives it.
	/// </summary>
	private Timer m_Timer = new Timer(0f);
	private Coroutine m_FadingCoroutine;

	private void Update()
	{
		m_Timer.Update();
	}

	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);

		RegisterButtonResponses();

		// The game stays paused while the popup is up; EndPopup is the only place it resumes.
		PauseManager.Instance.VOPausable = false;
		PauseManager.Instance.Pause();

		if (parameters.ContainsKey(PARAMETER_CLOSE_ON_DONE))
		{
			m_CloseOnDone = (bool)parameters[PARAMETER_CLOSE_ON_DONE];
		}

		if (parameters.ContainsKey(PARAMETER_EMBER_UI))
		{
			m_EmberUI = (InGameEmberUI)parameters[PARAMETER_EMBER_UI];
			m_Banner.EmberUI = m_EmberUI;
		}

		// A coroutine, because the text bounds are read one frame after the number is set.
		StartCoroutine(SetupEmberLine());

		// Hiding the panel ends in this callback, which runs the base closing sequence only after
		// the hide animation.
		m_Panel.PanelAnimationComplete = OnPanelAnimationComplete;

		// The god rays start hidden; HandleAdRewardSuccess scales them up and
		// ExplodeMultiplierText scales them back down.
		m_GodRayRoot.transform.localScale = Vector3.zero;

		// Both handlers are removed in OnViewClosed.
		AdvertisementHelper.OnAdRewardResult += OnAdRewardGiven;
		AdvertisementHelper.OnAdFailure += OnAdFailure;
	}

	protected override void OnViewOpened()
	{
		base.OnViewOpened();

		StartCoroutine(GenericFunctions.YieldCallback(SetupTitle));

		m_Panel.Show();
	}

	protected override void StartClosingSequence()
	{
		// Only the hide starts here; base.StartClosingSequence waits for OnPanelAnimationComplete
		// with isHidden true.
		m_Panel.Hide();
		Telemetry.PayoffScene_SuccessRunTriggered(m_DoubledEmbers.ToString());
	}

	protected override void OnViewClosed()
	{
		base.OnViewClosed();

		UnregisterButtonResponses();

		if (m_FadingCoroutine != null)
		{
			StopCoroutine(m_FadingCoroutine);
			m_FadingCoroutine = null;
		}

		AdvertisementHelper.OnAdRewardResult -= OnAdRewardGiven;
		AdvertisementHelper.OnAdFailure -= OnAdFailure;
	}

	public override void GainFocus(Dictionary<string, object> parameters)
	{
		base.GainFocus(parameters);

		// A "Reward" key in the focus parameters is handled as a successful ad. Without it, focus
		// returning after OnAdFailure ends the popup.
		if (parameters.ContainsKey("Reward"))
		{
			HandleAdRewardSuccess();
		}
		else if (m_AdFailed)
		{
			EndPopup();
		}
	}

	private void SetupTitle()
	{
		m_TitleOutline.TakeOutline();
	}

	private IEnumerator SetupEmberLine()
	{
		if (PayoffController.IsInPayoff)
		{
			// During a payoff the serialized start amount is replaced with the embers actually
			// collected.
			m_StartEmberAmount = PayoffController.EmbersCollected;
		}
		
		m_TargetEmberAmount = m_StartEmberAmount * 2;
		m_EmberNumberText.text = m_StartEmberAmount.ToString();

		//wait a frame to ensure the m_EmberNumberText layout is up to date
		yield return null;

		// The width runs from the sprite's left edge to the number text's right edge; the total
		// adds the gap and the multiplier text.
		float emberWidth = m_EmberNumberText.renderer.bounds.max.x - m_EmberSprite.MeshRenderer.bounds.min.x;
		float totalWidth = emberWidth + m_SpaceBetweenTexts + m_MultiplierText.renderer.bounds.size.x;

		Vector3 position = m_EmberSprite.transform.position;
		// The sprite moves so its left edge lands at -totalWidth/2, centring the line on x = 0.
		// For example, totalWidth 4 and min.x 1 shift it by -3, so min.x becomes -2.
		position.x += -(totalWidth / 2f) - m_EmberSprite.MeshRenderer.bounds.min.x;
		m_EmberSprite.transform.position = position;

		position = m_MultiplierTextAnchor.position;
		// The anchor sits where the ember part plus the gap ends. With emberWidth 2.5, gap 0.5 and
		// totalWidth 4, that is -2 + 3 = 1.
		position.x = -(totalWidth / 2f) + emberWidth + m_SpaceBetweenTexts;
		m_MultiplierTextAnchor.position = position;
	}

	private void OnPanelAnimationComplete(bool isHidden)
	{
		if (isHidden)
		{
			base.StartClosingSequence();
		}
	}

	private void OnWatchAdButtonPressed()
	{
		// The timer is held while the gate and ad run; OnRewardDelayDone resumes it.
		m_Timer.Pause();

		// The gate is shown unless configuration turns it off; its default is on.
		if (ConfigurationManager.Instance.GetBoolValue("UseShapeGateForIncentivizedAd", true))
		{
			AgeGateBuilder shapeGate = new AgeGateBuilder();
			shapeGate.ChallengeType = AgeGate.eChallengeType.SHAPE;
			shapeGate.Succeeded += ShapeAgeGateSucceeded;
			shapeGate.Cancelled += ShapeAgeGateFailed;
			shapeGate.Failed += ShapeAgeGateFailed;
			shapeGate.ShowAgeGate();
		}
		else
		{
			ShapeAgeGateSucceeded();
		}
	}

	private void ShapeAgeGateSucceeded()
	{
		m_DoubledEmbers = true;

		// The buttons are removed here so that neither close button can end the popup during the
		// ad.
		UnregisterButtonResponses();

		GenericFunctions.ShowRewardAd(DOUBLE_EMBERS_LOCATION);

		m_Pulse.Speed = PULSE_SPEED;
	}

	private void ShapeAgeGateFailed()
	{
		EndPopup();
	}

	private void OnEmberTallyUpdate()
	{
		// The count is lerped by timer ratio and truncated, e.g. start 30, target 60, ratio 0.5
		// gives 45.
		m_EmberNumberText.text = ((int)Mathf.Lerp(m_StartEmberAmount, m_TargetEmberAmount, m_Timer.Ratio)).ToString();
	}

	private void OnEmberTallyDone()
	{
		m_EmberNumberText.text = m_TargetEmberAmount.ToString();
		// The update callback is cleared so the END_TIME wait cannot overwrite the final number.
		m_Timer.m_OnUpdate = null;
        m_Timer.m_OnDone = BurnPopup;
        m_Timer.Start(END_TIME);
	}

	private void ExplodeMultiplierText()
	{
		m_Pulse.IsEnabled = false;

		iTween.ScaleTo(m_Pulse.gameObject, m_EndScale, m_ScaleTime);

		m_FadingCoroutine = StartCoroutine(
			m_MultiplierText.FadeTextMeshPro(m_FadeTime, 0f, () =>
			{
				m_FadingCoroutine = null;
			}));

		m_ExplosionParticles.Play();

		Hashtable ht = new Hashtable();
        ht.Add("scale", Vector3.zero);
        ht.Add("time", GOD_RAY_TIME);
        ht.Add("easetype", iTween.EaseType.easeInBack);
        iTween.ScaleTo(m_GodRayRoot, ht);
	}

	private void BurnPopup()
	{
		// The burn-out plays only when an in-game ember UI was passed in; otherwise the popup ends
		// at once.
		if (m_EmberUI != null)
		{
			m_Banner.Initialize(m_Panel.gameObject);
			m_Banner.BurnOut(OnBurnDone);
			// TallyEmbers runs END_TIME after the burn starts. If the burn finishes first,
			// OnBurnDone restarts the timer with EndPopup and TallyEmbers does not run.
			m_Timer.m_OnDone = TallyEmbers;
        	m_Timer.Start(END_TIME);
		}
		else
		{
			EndPopup();
		}
	}

	private void OnBurnDone()
	{
		m_Timer.m_OnDone = EndPopup;
		m_Timer.m_OnUpdate = null;
        m_Timer.Start(POST_BURN_DELAY);
	}

	private void EndPopup()
	{
		UnregisterButtonResponses();

		PauseManager.Instance.VOPausable = false;

		// This balances the Pause in OnViewLoaded.
		PauseManager.Instance.Resume();

		if (m_CloseOnDone)
		{
			FlowManager.Instance.TriggerAction("CLOSE");
		}
		else
		{
			PayoffController.ResumePayoff();
		}
	}

	private void OnAdRewardGiven(AdRewardInfo.eRewardResult state, AdRewardInfo info)
	{
		// Results other than FINISHED are ignored, so nothing is granted.
		if (state == AdRewardInfo.eRewardResult.FINISHED)
		{
			HandleAdRewardSuccess();
		}
	}

	private void OnAdFailure()
	{
		m_AdFailed = true;

		PopupExtensions.ShowNoWifiPopup();
	}

	private void HandleAdRewardSuccess()
	{
		AudioManager.Instance.PlayUISFX(m_PayoffVideoX2);

		m_WatchAdButton.SetEnabled(false);
		m_WatchAdButtonPulse.IsEnabled = false;

		// The delay stage needs no per-frame work; after REWARD_DELAY, OnRewardDelayDone starts
		// the tally.
		m_Timer.m_OnUpdate = null;
		m_Timer.m_OnDone = OnRewardDelayDone;
		m_Timer.Start(REWARD_DELAY);

		Telemetry.IncentivizedAdFunnel(TELEMETRY_DOUBLE_EMBER);

		Hashtable ht = new Hashtable();
        ht.Add("scale", Vector3.one);
        ht.Add("time", GOD_RAY_TIME);
        ht.Add("easetype", iTween.EaseType.easeInQuad);
        iTween.ScaleTo(m_GodRayRoot, ht);
	}

	private void OnRewardDelayDone()
	{
		m_Timer.m_OnUpdate = OnEmberTallyUpdate;
        m_Timer.m_OnDone = OnEmberTallyDone;
        m_Timer.Start(EMBER_TALLY_TIME);
		// Resume undoes the Pause from OnWatchAdButtonPressed so the tally advances.
		m_Timer.Resume();

		// The payoff's ember total is doubled here, at the same moment the visible tally starts.
		PayoffController.DoubleEmbers();

		ExplodeMultiplierText();
	}	

	private void TallyEmbers()
	{
		if (m_EmberUI != null)
		{	
			// The in-game counter is asked for double its current count over EMBER_UI_FILL_TIME.
			m_EmberUI.UpdateEmberCounter(m_EmberUI.EmberCount * 2, EMBER_UI_FILL_TIME, true);
		}
	}

	private void RegisterButtonResponses()
	{
		m_WatchAdButton.ButtonFiredResponse += OnWatchAdButtonPressed;

		// The background close button is optional, so it is checked for null both here and when
		// unregistering.
		if (m_CloseBackgroundButton != null)
		{
			m_CloseBackgroundButton.ButtonFiredResponse += EndPopup;
		}

		m_CloseButton.ButtonFiredResponse += EndPopup;
	}

	private void UnregisterButtonResponses()
	{
		m_WatchAdButton.ButtonFiredResponse -= OnWatchAdButtonPressed;

		if (m_CloseBackgroundButton != null)
		{
			m_CloseBackgroundButton.ButtonFiredResponse -= EndPopup;
		}

		m_CloseButton.ButtonFiredResponse -= EndPopup;
	}
}
