/*
 * Adds a collect flow to the payoff banner for trophies that are earned but not yet collected.
 * SetupCollectButton stores three callbacks and wires the button's down, up, cancel and fired
 * events. When the inherited fill finishes, a bounce-in plays and the button starts pulsing.
 * Firing marks the trophy collected, grants its ember value and bounces the button out. After
 * that, the render-texture banner burns out toward the particle target while the counter shows the
 * amount, and when the burn ends the end callback receives this banner and the ember value.
 */
using System;
using UnityEngine;

public class MenuTrophyBanner : PayoffTrophyBanner
{
	[Header("Collect Button")]
	[SerializeField]
	private UIButton m_CollectButton;

	[SerializeField]
	private Renderer m_ButtonAsset_Up;

	[SerializeField]
	private Renderer m_ButtonAsset_Down;

	[Header("Button Pulse")]
	[SerializeField]
	private Pulse m_Pulse;

	[Header("Collection Amount")]
	[SerializeField]
	private TrophyCollectionCounter m_CollectionCounter;

	[Header("Bounce Effects")]
	[SerializeField]
	private BouncyScale m_BounceIn;

	[SerializeField]
	private BouncyScale m_BounceOut;

	[Header("Render Texture Banner")]
	[SerializeField]
	private GameObject m_AssetRoot;

	[SerializeField]
	private RenderTextureBanner m_CollectBanner;

	private const string TROPHY_CURRENCY_MESSAGE = "Trophy";

	private Transform m_ParticleTarget;

	private Action<MenuTrophyBanner, int> m_OnCollectBurnEnd;

	private Action m_OnButtonFire;

	private Action m_OnBurnBegin;

	/// <summary>
	/// Scale of the bounce-out target, captured in SetupCollectButton. A press snaps that target to
	/// its bounce start scale, and a cancel restores this value.
	/// </summary>
	private Vector3 m_InitialScale = Vector3.zero;

	public override void Initialize(TrophySystem.Trophy trophy)
	{
		base.Initialize(trophy);
		// An earned but unrevealed trophy starts with an empty bar, so that ShowCollectButtonFill
		// can animate it up from zero.
		if (trophy.IsEarned && !trophy.IsRevealed)
		{
			UpdateProgressBar(0f);
		}
	}

	/// <summary>
	/// Restarts the inherited fill from 0 toward m_TargetCompletionRatio; Update then advances it
	/// and calls OnFillComplete. Marking the trophy revealed makes later Initialize calls skip the
	/// empty-bar reset.
	/// </summary>
	public void ShowCollectButtonFill()
	{
		m_StartCompletionRatio = 0f;
		CompletionRatio = 0f;
		m_UpdateCompletionRatio = true;
		m_Trophy.IsRevealed = true;
	}

	public void SetupCollectButton(Transform particleTarget, Action onBurnBegin, Action<MenuTrophyBanner, int> onCollectBurnEnd, Action onButtonFired)
	{
		// Only earned, uncollected trophies get a visible button; every other trophy has it
		// hidden.
		if (m_Trophy.IsEarned && !m_Trophy.IsCollected)
		{
			m_BounceOut.Initialize(initializeScale: false);
			m_InitialScale = m_BounceOut.ItemToScale.transform.localScale;
			// The bounce-in is prepared (texts refreshed, scale initialized) only for unrevealed
			// trophies, because only they play it after the fill.
			if (!m_Trophy.IsRevealed)
			{
				LocalizedText[] componentsInChildren = m_BounceIn.ItemToScale.GetComponentsInChildren<LocalizedText>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					componentsInChildren[i].RefreshText();
				}
				m_BounceIn.Initialize(initializeScale: true);
			}
			m_ParticleTarget = particleTarget;
			m_CollectButton.gameObject.SetActive(value: true);
			m_OnBurnBegin = onBurnBegin;
			m_OnCollectBurnEnd = onCollectBurnEnd;
			m_OnButtonFire = onButtonFired;
			// Handlers are added with +=, so calling setup again on the same banner subscribes
			// each of them a second time.
			m_CollectButton.ButtonFiredResponse += OnCollectButtonFired;
			m_CollectButton.ButtonDownResponse += OnCollectButtonDown;
			m_CollectButton.ButtonUpResponse += OnCollectButtonUp;
			m_CollectButton.ButtonCancelResponse += OnCollectButtonCancel;
			ToggleButtonAssets(isButtonUp: true);
			// Hides the completed text, the fraction and the reward so that the button takes their
			// place on the banner.
			m_CompletedText.gameObject.SetActive(value: false);
			m_Fraction.gameObject.SetActive(value: false);
			m_RewardAnchor.gameObject.SetActive(value: false);
		}
		else
		{
			m_CollectButton.gameObject.SetActive(value: false);
		}
	}

	protected override void OnFillComplete()
	{
		base.OnFillComplete();
		m_BounceIn.StartBounce(OnBounceInDone);
	}

	private void OnBounceInDone()
	{
		m_Pulse.IsEnabled = true;
	}

	private void OnCollectButtonDown()
	{
		ToggleButtonAssets(isButtonUp: false);
		m_Pulse.IsEnabled = false;
		// While the button is held, the bounce-out target stays at its start scale; a cancel
		// restores m_InitialScale.
		m_BounceOut.ItemToScale.transform.localScale = m_BounceOut.StartScale;
	}

	private void OnCollectButtonUp()
	{
		ToggleButtonAssets(isButtonUp: true);
	}

	private void OnCollectButtonCancel()
	{
		m_Pulse.transform.localScale = Vector3.one;
		m_Pulse.Reset();
		m_Pulse.IsEnabled = true;
		ToggleButtonAssets(isButtonUp: true);
		m_BounceOut.ItemToScale.transform.localScale = m_InitialScale;
	}

	private void OnCollectButtonFired()
	{
		Telemetry.Achievement_Redeemed(m_Trophy.Id);
		ToggleButtonAssets(isButtonUp: true);
		// Disabling the button lets the collection sequence run only once per setup.
		m_CollectButton.SetEnabled(isEnabled: false);
		if (m_OnButtonFire != null)
		{
			m_OnButtonFire();
		}
		// The trophy is marked collected before the embers are granted and before the bounce-out
		// starts.
		m_Trophy.IsCollected = true;
		EmberManager.Instance.GiveEmbers("Trophy", m_Trophy.GetEmberValue());
		m_BounceOut.StartBounce(OnCollectButtonGone);
	}

	private void OnCollectButtonGone()
	{
		// Runs when the bounce-out completes. The counter is optional, and the burn-begin callback
		// fires after the burn has started.
		m_CollectBanner.Initialize(m_AssetRoot, m_ParticleTarget);
		m_CollectBanner.BurnOut(OnBurnOutDone);
		if (m_CollectionCounter != null)
		{
			m_CollectionCounter.Initialize(m_Trophy.GetEmberValue());
		}
		if (m_OnBurnBegin != null)
		{
			m_OnBurnBegin();
		}
	}

	private void OnBurnOutDone()
	{
		if (m_OnCollectBurnEnd != null)
		{
			m_OnCollectBurnEnd(this, m_Trophy.GetEmberValue());
		}
	}

	/// <summary>
	/// Both renderers are optional; whenever both exist, the down renderer is enabled exactly when
	/// the up renderer is disabled.
	/// </summary>
	private void ToggleButtonAssets(bool isButtonUp)
	{
		if (m_ButtonAsset_Up != null)
		{
			m_ButtonAsset_Up.enabled = isButtonUp;
		}
		if (m_ButtonAsset_Down != null)
		{
			m_ButtonAsset_Down.enabled = !isButtonUp;
		}
	}
}
