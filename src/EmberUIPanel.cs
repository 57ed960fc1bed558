/*
 * Shows an ember count that tallies toward a target over time, with a glow, a pulsing ember icon,
 * a looping sound and an optional background panel sized to fit the text. Callers set the target
 * through UpdateEmberTotal, which works out a per-second tally speed and starts the pulse and
 * sound. Update then steps the shown count each frame and redraws it through OnCurrentCountSet.
 * Once the target is reached, Update ends the pulse and sound and fires the OnTallyingDone
 * handlers. Initialize must run first, because it finds the counter renderer, the UIPanel and the
 * glow camera that the later steps rely on.
 */
using System.Collections.Generic;
using JalriZa.Extensions;
using UnityEngine;
using System.Collections;

/// <summary>
/// Base class for ember UI panels
/// Contains the characters/decimal places, plus panel background, and store button
/// </summary>
public class EmberUIPanel : MonoBehaviour
{
	#region Events
	/// <summary>
	/// Occurs when tallying is done
	/// </summary>
	public event System.Action OnTallyingDone
	{
		// Handlers are stored in m_OnTallyingDone, which Update and UpdateEmberTotal invoke
		// directly when a tally finishes.
		add
		{
			m_OnTallyingDone += value;
		} remove
		{
			m_OnTallyingDone -= value;
		}
	}
	#endregion

	#region Constants
	/// <summary>
	/// Together with SPACING_PER_CHARACTER, this sets how far left of the counter's right edge
	/// PlaceEmberAssets puts the ember icon.
	/// </summary>
	private const float DISTANCE_BETWEEN_COUNTER_AND_EMBER = 30;
	private const float SPACING_PER_CHARACTER = 35f;
	private const int MIN_DIGIT_COUNT = 1;
	/// <summary>
	/// Counts with more digits than this are shown as 99999+.
	/// </summary>
	private const int MAX_DIGIT_COUNT = 5;
	/// <summary>
	/// Extra width added to the span from the ember icon to the counter when ResizePanel scales the
	/// background.
	/// </summary>
	private const float PANEL_BG_WIDTH_BUFFER = 35;
	/// <summary>
	/// Number of stacked glow renderers that share one material; InitializeGlowCamera adds this
	/// many minus one copies of the original.
	/// </summary>
	private const int GLOW_INTENSITY = 3;
	/// <summary>
	/// Key that identifies the looping tally sound in AudioManager; the same key is used to start
	/// it, check it and stop it.
	/// </summary>
	private const string EMBER_TALLY_TAG = "Ember_Tally_Sfx";
	private const float PLUS_BUTTON_FADE_TIME = 0.2f;
	/// <summary>
	/// Added to the pulse object's original scale to give the peak of each pulse; its x value also
	/// turns a partial scale into the fraction of a pulse still left.
	/// </summary>
	private static readonly Vector3 EMBER_SCALE_UP_AMOUNT = new Vector3(0.2f, 0.2f, 1);
	#endregion

	#region Member Variables
	#region Color Controller
	protected Renderer m_CounterRenderer;

	/// <summary>
	/// The shown count is a float so it can rise by fractions each frame; Update moves it toward
	/// m_TargetCount.
	/// </summary>
	protected float m_CurrentCount;
	#endregion

	#region Ember Counter
	[Header("Ember Counter")]
	[SerializeField]
	private TextMesh m_CounterText = null;
	#endregion

	#region Glow Camera
	[SerializeField]
	private Camera m_GlowCamera = null;
	/// <summary>
	/// Created in InitializeGlowCamera and released in OnDestroy.
	/// </summary>
	private RenderTexture m_GlowRenderTexture = null;
	[SerializeField]
	private Renderer m_GlowRenderer = null;
	/// <summary>
	/// After setup only the alpha changes: it fades up while the count moves and fades down once
	/// the count rests.
	/// </summary>
	private Color m_GlowColor = Color.white;

	[SerializeField]
	private float m_GlowExpansionSpeed = 1f;
	#endregion

	#region Ember Tally
	[SerializeField]
	private AudioClip m_EmberTallySFXStart = null;
	[SerializeField]
	private AudioClip m_EmberTallySFXLoop = null;
	[SerializeField]
	private AudioClip m_EmberTallySFXEnd = null;
	#endregion

	#region Sfx
	[Header("SFX")]
	[SerializeField]
	private AudioClip m_StoreSFX;
	#endregion

	#region Tally Options
	[Header("Tally Options")]
	[SerializeField]
	private float m_TallySpeed = 1f;
	[SerializeField]
	private string m_TextFormat = "F0";
	#endregion

	#region Panel
	[Header("BG Panel Asset")]
	[SerializeField]
	private LandanoSprite m_PanelAsset = null;
	#endregion

	#region Store Button
	[Header("Ember Store Button")]
	[SerializeField]
	private UIButton m_EmberStoreButton = null;
	#endregion

	#region EmberLocationTransform
	[Header("Transform for Embers")]
	[SerializeField]
	private Transform m_EmberLocationTransform = null;
	[SerializeField]
	private Renderer m_EmberRenderer = null;
	[SerializeField]
	private GameObject m_EmberPulse = null;

	[SerializeField]
	private LandanoSprite m_PlusButton = null;
	/// <summary>
	/// Rest scale of the pulse object, captured in Initialize only when pulsing is on.
	/// </summary>
	private Vector3 m_OriginalScale = Vector3.one;
	/// <summary>
	/// Pulse cycles per timed fill; StartPulse clamps it to at least one.
	/// </summary>
	private int m_NumberOfPulses = 1;
	#endregion

	/// <summary>
	/// Length of one half pulse (one grow or one shrink), set by StartPulse.
	/// </summary>
	private float m_EmberPulseTime;
	/// <summary>
	/// True while EndPulse's final shrink runs, so repeated EndPulse calls do not restart it;
	/// OnEndPulse clears it.
	/// </summary>
	private bool m_EmberScalingDown = false;
	private RenderTexture m_EmberRenderTexture = null;
	private bool m_PulseIcon = false;
	private UIPanel m_UIPanel;
	/// <summary>
	/// One-shot callback for the next show or hide animation; a later ShowPanel or HidePanel call
	/// replaces any callback still pending.
	/// </summary>
	private System.Action m_OnPanelAnimationComplete;

	private int m_TargetCount;
	private System.Action m_OnTallyingDone;

	private ParticleSystem[] m_EmberParticles;
	#endregion

	#region Properties
	/// <summary>
	/// Gets the ember transform to ember location.
	/// </summary>
	public Transform EmberTransform
	{
		get
		{
			return m_EmberLocationTransform;
		}
	}

	public int TargetCount
	{
		get
		{
			return m_TargetCount;
		}
	}

	/// <summary>
	/// Gets the ember button.
	/// </summary>
	/// <value>
	/// The ember button.
	/// </value>
	public UIButton EmberButton
	{
		get
		{
			return m_EmberStoreButton;
		}
	}
	#endregion

	#region Unity Methods

	/// <summary>
	/// Update handles three cases: counting up, counting down (m_TallySpeed is negative), or
	/// resting while the glow is still visible, which fades the glow out. If a moving count passes
	/// the target, it is clamped back to the target, the pulse and sound stop, and the done
	/// callback fires. For example, at 40 per second from 19.8 toward 20, a 0.02 s frame reaches
	/// 20.6, which is clamped to 20. After that the count equals the target, so neither moving
	/// branch runs until a new target is set.
	/// </summary>
	private void Update()
	{
		if (m_CurrentCount < m_TargetCount)
		{
			m_CurrentCount += Time.deltaTime * m_TallySpeed;

			if (m_CurrentCount > m_TargetCount)
			{
				EndPulse();

				StopEmberSfx();

				m_CurrentCount = m_TargetCount;

				if (m_OnTallyingDone != null)
				{
					m_OnTallyingDone();
				}
			}
			OnCurrentCountUpdated();
		}
		else if (m_CurrentCount > m_TargetCount)
		{
			m_CurrentCount += Time.deltaTime * m_TallySpeed;
			if (m_CurrentCount < m_TargetCount)
			{
				StopEmberSfx();
				EndPulse();

				m_CurrentCount = m_TargetCount;
				if (m_OnTallyingDone != null)
				{
					m_OnTallyingDone();
				}
			}
			OnCurrentCountUpdated();
		}
		else if (m_GlowColor.a > 0)
		{
			EndPulse();

			StopEmberSfx();

			m_GlowColor.a = Mathf.Clamp01(m_GlowColor.a - Time.deltaTime * m_GlowExpansionSpeed);
			UpdateGlowRenderer();
		}
	}

	private void OnDestroy()
	{
		if (m_EmberStoreButton != null)
		{
			m_EmberStoreButton.ButtonFiredResponse -= OnButtonFired;
		}

		if (m_UIPanel)
		{
			m_UIPanel.PanelAnimationComplete -= OnPanelAnimationComplete;
		}

		if (m_GlowRenderTexture != null)
		{
			m_GlowRenderTexture.Release();
			m_GlowRenderTexture = null;
		}

		if (m_EmberRenderTexture != null)
		{
			m_EmberRenderTexture.Release();
			m_EmberRenderTexture = null;
		}

		if (m_EmberPulse != null)
		{
			iTween.Stop(m_EmberPulse);
		}

		// Stops the looping tally sound so it does not keep playing once this panel is destroyed.
		StopEmberSfx();
	}
	#endregion

	#region Public Functions

	/// <summary>
	/// Initializes this instance of the ember panel.
	/// </summary>
	public virtual void Initialize(int startingEmbers, bool showPanelAsset, bool hidePanel, bool enableEmberStore, bool pulseIconOnCollect, int numPulses = 1)
	{
		// This must run before any count update. It wires the store button and UIPanel events,
		// caches the counter renderer that placement and resizing need, shows the starting count
		// at once, and sets up the glow last.
		if (m_PanelAsset != null)
		{
			m_PanelAsset.gameObject.SetActive(showPanelAsset);
		}

		if (m_EmberStoreButton != null)
		{
			m_EmberStoreButton.ButtonFiredResponse += OnButtonFired;
		}

		m_UIPanel = GetComponent<UIPanel>();
		if (m_UIPanel != null)
		{
			m_UIPanel.Initialize();

			if (hidePanel)
			{
				m_UIPanel.HideImmediate();
			}

			m_UIPanel.PanelAnimationComplete += OnPanelAnimationComplete;
		}

		if (m_CounterText != null)
		{
			// This must be set before UpdateEmberTotal below, because PlaceEmberAssets and
			// ResizePanel do nothing while it is null.
			m_CounterRenderer = m_CounterText.GetComponent<Renderer>();
		}

		m_EmberParticles = GetComponentsInChildren<ParticleSystem>(true);

		//Since each ember pickup effect needs a unique trail renderer, go through the collection of particle systems and give each a unique trail material if needed
		if (m_EmberLocationTransform != null)
		{
			Dictionary<Material, Material> materialReplacements = new Dictionary<Material, Material>();//Keep a record of every new material used, so each regular ember effect has similar trails
			for (int i = 0; i < m_EmberParticles.Length; i++)
			{
				ParticleSystemRenderer particles = m_EmberParticles[i].GetComponent<ParticleSystemRenderer>();
				if (particles != null && particles.trailMaterial != null)
				{
					// Each original trail material maps to a single clone, so three systems that
					// shared one material end up sharing one new copy.
					if (!materialReplacements.ContainsKey(particles.trailMaterial))
					{
						materialReplacements.Add(particles.trailMaterial, Object.Instantiate(particles.trailMaterial));
					}
					particles.trailMaterial = materialReplacements[particles.trailMaterial];
				}
			}
		}


		BoxCollider storeCollider = m_EmberStoreButton.GetComponent<BoxCollider>();
		if (storeCollider != null)
		{
			storeCollider.enabled = enableEmberStore;
		}

		m_CurrentCount = startingEmbers;
		// A fill time of 0 takes UpdateEmberTotal's instant path, so the starting count is drawn
		// with no tally, pulse or sound.
		UpdateEmberTotal((int)m_CurrentCount, 0, false);
		if (showPanelAsset)
		{
			ResizePanel();
		}

		m_PulseIcon = pulseIconOnCollect;
		if (m_PulseIcon && m_EmberPulse != null)
		{
			m_OriginalScale = m_EmberPulse.transform.localScale;
			m_NumberOfPulses = numPulses;
		}


		// Runs last and sets the glow alpha to zero, so the panel starts without glow.
		InitializeGlowCamera();
	}

	/// <summary>
	/// Updates the ember total.
	/// </summary>
	/// <param name="emberTotal">The ember total.</param>
	/// <param name="timeToFill">The time to fill.</param>
	public void UpdateEmberTotal(int emberTotal, float timeToFill, bool sfx, int numberOfPulses = 1)
	{
		// The tally speed is the count gap divided by the fill time: going from 10 to 20 over 0.25
		// s gives 40 per second, and a drop gives a negative speed. An unchanged target fires
		// OnTallyingDone at once. A fill time of zero or less snaps the count and redraws it.
		m_TargetCount = emberTotal;

		if (timeToFill > 0)
		{
			float totalCountDifference = emberTotal - m_CurrentCount;
			if (totalCountDifference == 0)
			{
				StopEmberSfx();
				EndPulse();
				if (m_OnTallyingDone != null)
				{
					m_OnTallyingDone();
				}
				return;
			}
			m_TallySpeed = totalCountDifference / timeToFill;

			if (sfx)
			{
				// Plays the start, loop and end clips under one tag; StopEmberSfx ends the sound
				// when the tally finishes.
				AudioManager.Instance.PlayLoopingUISFX(EMBER_TALLY_TAG, m_EmberTallySFXStart, m_EmberTallySFXLoop, m_EmberTallySFXEnd);
			}

			// Clears the shrink flag so that EndPulse can later end this new pulse.
			m_EmberScalingDown = false;
			StartPulse(timeToFill);
		}
		else
		{
			m_CurrentCount = m_TargetCount;
			OnCurrentCountSet();
		}
	}


	/// <summary>
	/// Shows the panel.
	/// </summary>
	public void ShowPanel(System.Action onShowing = null)
	{
		if (m_UIPanel != null)
		{
			// OnPanelAnimationComplete runs this once when the show animation ends, then clears
			// it.
			m_OnPanelAnimationComplete = onShowing;

			m_UIPanel.Show(true);
		}

		if (m_EmberStoreButton != null)
		{
			m_EmberStoreButton.m_IsEnabled = true;
		}
	}

	/// <summary>
	/// Hides the panel.
	/// </summary>
	public void HidePanel(System.Action onHidden = null, bool immediate = false)
	{
		if (m_UIPanel != null)
		{
			if (immediate)
			{
				// An immediate hide has no animation to wait for, so the callback runs right here.
				m_UIPanel.HideImmediate();

				if (onHidden != null)
				{
					onHidden();
				}
			}
			else
			{
				m_OnPanelAnimationComplete = onHidden;
				m_UIPanel.Hide(true);
			}
		}

		if (m_EmberStoreButton != null)
		{
			m_EmberStoreButton.m_IsEnabled = false;
		}
	}

	public void ShowPlusButton(bool show = true)
	{
		float alpha = show ? 1 : 0;
		// Fades the plus sprite over 0.2 s to fully shown or fully hidden; the coroutine runs on
		// this component.
		StartCoroutine(m_PlusButton.FadeLandanoSprite(PLUS_BUTTON_FADE_TIME, alpha));
	}
	#endregion

	protected virtual void OnCurrentCountSet()
	{
		// Counts the decimal digits of the whole count. For example, 123456 has 6 digits, which is
		// more than MAX_DIGIT_COUNT, so the text becomes 99999+. A count of 0 has zero digits and
		// is formatted normally with m_TextFormat.
		int characterCount = (int)m_CurrentCount;
		int numberOfDigits = 0;
		while (characterCount > 0)
		{
			characterCount /= 10;
			numberOfDigits++;
		}

		string emberCountString = string.Empty;
		if (numberOfDigits > MAX_DIGIT_COUNT)
		{
			for (int i = 0; i < MAX_DIGIT_COUNT; i++)
			{
				emberCountString += "9";
			}
			emberCountString += "+";
		}
		else
		{
			emberCountString = m_CurrentCount.ToString(m_TextFormat);
		}

		numberOfDigits = Mathf.Min(numberOfDigits, MAX_DIGIT_COUNT + 1);
		numberOfDigits = Mathf.Max(0, numberOfDigits - 1);

		if (m_CounterText != null)
		{
			m_CounterText.text = emberCountString;
		}

		// The icon is moved first, because ResizePanel measures the gap between the icon and the
		// counter.
		PlaceEmberAssets();
		ResizePanel();
	}

	protected void StopEmberSfx()
	{
		// Checks IsInstanceNull first, so the call does nothing when no AudioManager exists.
		if (!AudioManager.IsInstanceNull && AudioManager.Instance.IsLoopingUISFXPlaying(EMBER_TALLY_TAG))
		{
			AudioManager.Instance.StopLoopingUISFX(EMBER_TALLY_TAG);
		}
	}

	private void OnCurrentCountUpdated()
	{
		OnCurrentCountSet();

		// The glow rises while the count moves, at m_GlowExpansionSpeed per second, until alpha
		// reaches 1.
		if (m_GlowColor.a < 1)
		{
			m_GlowColor.a = Mathf.Clamp01(m_GlowColor.a + Time.deltaTime * m_GlowExpansionSpeed);
			UpdateGlowRenderer();
		}
	}

	private void PlaceEmberAssets()
	{
		if (m_CounterRenderer != null && m_EmberRenderer != null)
		{
			Vector3 updatedPosition = m_EmberRenderer.transform.position;

			// Only x changes. The icon sits text length × 35 + 30 left of the counter's right
			// bound, so three characters place it 135 units left.
			updatedPosition.x = m_CounterRenderer.bounds.max.x - (m_CounterText.text.Length * SPACING_PER_CHARACTER + DISTANCE_BETWEEN_COUNTER_AND_EMBER);
			m_EmberRenderer.transform.position = updatedPosition;
		}
	}

	private void ResizePanel()
	{
		if (m_PanelAsset.gameObject.activeSelf && m_CounterRenderer != null && m_EmberRenderer != null)
		{
			// Half the width of the GUI camera's orthographic view; the panel's right edge is
			// moved to this x value.
			float cameraRightBoundary = CameraManager.Instance.GUICamera.orthographicSize * CameraManager.Instance.GUICamera.aspect;

			float spaceBetweenEmberAndCounter = m_CounterRenderer.bounds.max.x - m_EmberRenderer.bounds.min.x;
			float bgWidth = spaceBetweenEmberAndCounter + PANEL_BG_WIDTH_BUFFER;
			// Scaling x by the target width over the current width makes the mesh exactly that
			// wide. For example, a 170-unit span plus the 35 buffer on a 100-unit mesh gives a
			// factor of 2.05.
			float scaleFactor = bgWidth / m_PanelAsset.MeshRenderer.bounds.size.x;
			m_PanelAsset.transform.localScale = new Vector3(m_PanelAsset.transform.localScale.x * scaleFactor,
				m_PanelAsset.transform.localScale.y,
				m_PanelAsset.transform.localScale.z);

			// Shifts the panel so that its right bound lands on cameraRightBoundary.
			m_PanelAsset.transform.position = new Vector3(m_PanelAsset.transform.position.x + cameraRightBoundary - m_PanelAsset.MeshRenderer.bounds.max.x,
				m_PanelAsset.transform.position.y,
				m_PanelAsset.transform.position.z);
		}
	}

	private void OnPanelAnimationComplete(bool isHidden)
	{
		// isHidden is ignored, so the single pending callback runs after either a show or a hide.
		if (m_OnPanelAnimationComplete != null)
		{
			m_OnPanelAnimationComplete();
			m_OnPanelAnimationComplete = null;
		}
	}

	private void OnButtonFired()
	{
		AudioManager.Instance.PlaySFX(m_StoreSFX);

		// The flag travels with the flow action that opens the store popup, which is loaded
		// additively.
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("SKIP_EMBER_STORE_VO", true);
		FlowManager.Instance.TriggerAction("GO_TO_EMBER_STORE_POPUP", parameters, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}
	#region Glow

	private void InitializeGlowCamera()
	{
		if (m_GlowCamera != null && m_GlowRenderer != null)
		{
			// A 128×64 texture with no depth buffer, which the glow camera renders into.
			m_GlowRenderTexture = RenderTexture.GetTemporary(128, 64, 0, RenderTextureFormat.ARGB32);
			// The material is cloned so the colour and texture set below change only this panel's
			// glow, not every renderer that uses the asset material.
			m_GlowRenderer.sharedMaterial = Instantiate(m_GlowRenderer.sharedMaterial) as Material;
			m_GlowRenderer.sharedMaterial.mainTexture = m_GlowRenderTexture;
			m_GlowColor = m_GlowRenderer.sharedMaterial.color;

			m_GlowCamera.targetTexture = m_GlowRenderTexture;

			float width = m_GlowRenderer.transform.lossyScale.x;
			float height = m_GlowRenderer.transform.lossyScale.y;

			// Fits the camera view to the glow quad: the ortho size is half the quad's world
			// height, and the aspect is its width over its height.
			m_GlowCamera.orthographicSize = height / 2;
			m_GlowCamera.aspect = width / height;

			GameObject copy = null;
			// The loop starts at 1 because the original renderer counts as one layer, so an
			// intensity of 3 adds two copies. The copies share the cloned material, so alpha
			// changes reach all of them.
			for (int i = 1; i < GLOW_INTENSITY; i++)
			{
				copy = Instantiate(m_GlowRenderer.gameObject) as GameObject;
				copy.name = m_GlowRenderer.name + i;
				copy.transform.parent = m_GlowRenderer.transform.parent;
				copy.transform.localPosition = m_GlowRenderer.transform.localPosition;
				copy.transform.localEulerAngles = m_GlowRenderer.transform.localEulerAngles;
				copy.transform.localScale = m_GlowRenderer.transform.localScale;
				copy.GetComponent<Renderer>().sharedMaterial = m_GlowRenderer.sharedMaterial;
			}
		}

		// The glow starts invisible whether or not the camera and renderer exist.
		m_GlowColor.a = 0;
		UpdateGlowRenderer();
	}

	private void UpdateGlowRenderer()
	{
		if (m_GlowRenderer != null)
		{
			m_GlowRenderer.sharedMaterial.color = m_GlowColor;
		}

		if (m_GlowCamera != null)
		{
			// Camera.Render draws one frame into the glow texture at each colour change.
			m_GlowCamera.Render();
		}
	}
	#endregion

	#region Pulsating
	private void StartPulse(float time = 0)
	{
		if (m_EmberPulse != null && m_PulseIcon)
		{
			// Clamped to at least 1 for the division below. The half-pulse time is fill time ÷
			// pulses ÷ 2, so a 1 s fill with 2 pulses gives 0.25 s per grow or shrink.
			m_NumberOfPulses = (int)Mathf.Clamp(m_NumberOfPulses, 1, float.PositiveInfinity);
			m_EmberPulseTime = time / m_NumberOfPulses / 2;

			ScaleUp();
		}
	}

	private void ScaleUp()
	{
		m_EmberScalingDown = false;
		iTween.Stop(m_EmberPulse);

		// The tween time is scaled by the fraction of the grow still left. With an original x of
		// 1, a peak of 1.2 and a current x of 1.1, (1.2 − 1.1) / 0.2 = 0.5, so the grow takes half
		// the time.
		float percentToDest = (m_OriginalScale.x + EMBER_SCALE_UP_AMOUNT.x - m_EmberPulse.transform.localScale.x) / EMBER_SCALE_UP_AMOUNT.x;

		Hashtable hash = new Hashtable();
		hash.Add("time", m_EmberPulseTime * percentToDest);
		hash.Add("scale", m_OriginalScale + EMBER_SCALE_UP_AMOUNT);
		hash.Add("easetype", iTween.EaseType.easeInOutQuad);
		// iTween calls ScaleDown on this object by name when the grow ends, and ScaleDown calls
		// ScaleUp in turn. This loops until EndPulse stops it, and renaming either method breaks
		// the loop.
		hash.Add("oncomplete", "ScaleDown");
		hash.Add("oncompletetarget", this.gameObject);

		iTween.ScaleTo(m_EmberPulse, hash);
	}

	private void ScaleDown()
	{
		iTween.Stop(m_EmberPulse);

		// The fraction of the shrink still left; a current x of 1.2 over an original of 1 gives 1,
		// a full half pulse.
		float percentToDest = (m_EmberPulse.transform.localScale.x - m_OriginalScale.x) / EMBER_SCALE_UP_AMOUNT.x;

		Hashtable hash = new Hashtable();
		hash.Add("time", m_EmberPulseTime * percentToDest);
		hash.Add("scale", m_OriginalScale);
		hash.Add("easetype", iTween.EaseType.easeInOutQuad);
		hash.Add("oncomplete", "ScaleUp");
		hash.Add("oncompletetarget", this.gameObject);

		iTween.ScaleTo(m_EmberPulse, hash);
	}

	private void EndPulse()
	{
		// Skipped while a final shrink is already under way, so Update's repeated calls do not
		// restart it.
		if (m_EmberPulse != null && !m_EmberScalingDown && m_PulseIcon)
		{
			m_EmberScalingDown = true;
			iTween.Stop(m_EmberPulse);

			float percentToDest = (m_EmberPulse.transform.localScale.x - m_OriginalScale.x) / EMBER_SCALE_UP_AMOUNT.x;

			Hashtable hash = new Hashtable();
			hash.Add("time", percentToDest * m_EmberPulseTime);
			hash.Add("scale", m_OriginalScale);
			hash.Add("easetype", iTween.EaseType.easeOutQuad);
			// OnEndPulse clears the flag once the icon is back at its rest scale.
			hash.Add("oncomplete", "OnEndPulse");
			hash.Add("oncompletetarget", this.gameObject);

			iTween.ScaleTo(m_EmberPulse, hash);
		}
	}

	private void OnEndPulse()
	{
		m_EmberScalingDown = false;
	}
	#endregion
}
