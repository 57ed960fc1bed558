/*
 * Drives one heart in the player health display: a fill sprite that scales and fades in or out
 * when the heart's filled state changes, a texture-offset shine sweep, and an optional armor
 * overlay with its own spinning shine and particles. Initialize records whether armor is present,
 * and UpdateHeartState is then called with each new state. It starts m_SequenceTimer sequences
 * whose update and done callbacks chain the gaining animation into the shine sweep.
 * m_RideIntroTimer chains ShowArmor into HideShine, while armor loss is a short countdown kept in
 * Update. Update returns early while PauseManager reports a pause.
 */
using UnityEngine;
using JalriZa.Extensions;

public class PlayerHealthUIElement : MonoBehaviour
{
	private const string TEXTURE_PROPERTY = "_MainTex";

	private const float SHINE_FADE_TIME = 0.25f;
	private const float SHINE_SHOW_TIME = 0.75f;

	private const float ARMOR_FADE_TIME = 0.75f;

	private const float ARMOUR_EFFECT_TIME = 0.2f;

	[SerializeField]
	private LandanoSprite m_FillingSprite = null;

	[SerializeField]
	private Renderer m_Socket = null;

	[Header("Armor")]

	[SerializeField]
	private LandanoSprite m_HeartArmor = null;

	[SerializeField]
	private ParticleSystem m_HeartArmorParticles = null;
		
	[SerializeField]
	private Renderer m_ShineSprite = null;

	[SerializeField]
	private ParticleSystem m_ArmourLossEffect = null;

	[SerializeField]
	private float m_TurnSpeed = 50.0f;
	private Vector3 m_TempRotation = Vector3.zero;

	/// <summary>
	/// A negative value means no armor-loss countdown is running. UpdateHeartState sets it to 0 to
	/// start one, and Update counts it up to ARMOUR_EFFECT_TIME.
	/// </summary>
	private float m_CurrentArmourEffectTime = -1.0f;

    [Header("Heart Effects")]

	[SerializeField]
	private Renderer m_ShineElement = null;

	[SerializeField]
	private ParticleSystem m_RevealSparkles = null;

	bool m_IsArmored;

	[Header("Animation Times")]

	[SerializeField]
	private float m_ScaleHeartTime = 0.8f;

	[SerializeField]
	private float m_ShineEffectTime = 0.6f;

	[Header("Heart Transform Values")]

	[SerializeField]
	private Vector3 m_MaxScale = new Vector3(2.0f, 2.0f, 1.0f);

	private Vector3 m_OriginalScale = Vector3.one;

	/// <summary>
	/// This starts as true, so a first UpdateHeartState with isFilled true does nothing, while
	/// false plays the losing animation.
	/// </summary>
	private bool m_PreviousFillValue = true;

	private Timer m_SequenceTimer = new Timer();
	private Timer m_RideIntroTimer = new Timer();

	private static readonly Vector2 START_SHINE_OFFSET = new Vector2(0.5f, 0.0f);
	private static readonly Vector2 END_SHINE_OFFSET = new Vector2(-0.6f, 0.0f);
	/// <summary>
	/// The flag is static across all instances, so only the first Awake replaces its renderer's
	/// material with a copy. Later instances keep the material they were loaded with.
	/// </summary>
	private static bool m_HasInstantiatedSharedMaterial = false;

	#region Properties

	public float RendererWidth { get { return m_Socket.bounds.size.x; } }

	public Vector3 RendererMax { get { return m_Socket.bounds.max; } }

	public Vector3 RendererMin { get { return m_Socket.bounds.min; } }

	#endregion

	#region Public Methods

	private void Awake() 
	{
		m_OriginalScale = m_FillingSprite.transform.localScale;

		if (!m_HasInstantiatedSharedMaterial)
		{
			m_HasInstantiatedSharedMaterial = true;
			m_ShineElement.sharedMaterial = Instantiate(m_ShineElement.sharedMaterial);
		}
		m_ShineElement.sharedMaterial.SetTextureOffset(TEXTURE_PROPERTY, START_SHINE_OFFSET);

		m_ShineElement.enabled = false;

		m_SequenceTimer.IsHandlingPauseManager = true;
	}

	private void Update()
	{
		if (PauseManager.Instance.IsPaused)
		{
			return;
		}

		if (m_SequenceTimer != null)
		{
			m_SequenceTimer.Update();
		}

		if(m_CurrentArmourEffectTime >= 0.0f)
		{
			m_CurrentArmourEffectTime += Time.deltaTime;

			if(m_CurrentArmourEffectTime >= ARMOUR_EFFECT_TIME)
			{
				// Once 0.2 s of unpaused frames have passed after the loss, the burst plays, the
				// armor object is hidden and the countdown is disarmed.
				m_HeartArmorParticles.Play();
				m_HeartArmor.gameObject.SetActive(false);

				m_CurrentArmourEffectTime = -1.0f;
			}
		}

		if(m_IsArmored)
		{
			// The ride-intro timer and the shine spin only advance while armored, so after
			// UpdateHeartState clears m_IsArmored, a pending callback on that timer is no longer
			// reached from here.
			m_RideIntroTimer.Update();

			m_TempRotation = m_ShineSprite.transform.localEulerAngles;
			m_TempRotation.z += m_TurnSpeed * Time.deltaTime;
			m_ShineSprite.transform.localEulerAngles = m_TempRotation;
		}
	}

	private void OnDestroy()
	{
		if (m_SequenceTimer != null)
		{
			// Clearing the callbacks leaves the timer holding no delegates into this destroyed
			// component.
			m_SequenceTimer.m_OnUpdate = null;
			m_SequenceTimer.m_OnDone = null;
		}
	}
		
	public void Initialize(bool isArmored)
	{
		m_IsArmored = isArmored;

		m_HeartArmor.gameObject.SetActive(false);
		m_ShineSprite.gameObject.SetActive(false);
        
		if (isArmored)
		{
			// Alpha is also forced to zero directly in the block below.
			StartCoroutine(m_ShineSprite.FadeRenderer(0.0f, 0.0f));
			StartCoroutine(m_HeartArmor.FadeLandanoSprite(0.0f, 0.0f));
		}

		if (m_IsArmored)
		{
			Color incColor = m_HeartArmor.color;
			incColor.a = 0.0f;
			m_HeartArmor.color = incColor;

			incColor = m_ShineSprite.material.color;
			incColor.a = 0.0f;
			m_ShineSprite.material.color = incColor;
		}
	}

	public void UpdateHeartState(bool isFilled, bool hasArmour)
	{
		// Armor is lost once: the first call with hasArmour false while armored starts the
		// countdown and clears m_IsArmored, so later calls skip this block.
		if(m_IsArmored && !hasArmour)
		{
			m_CurrentArmourEffectTime = 0.0f;

			if(m_ArmourLossEffect != null)
			{
				m_ArmourLossEffect.Play();
			}

			m_IsArmored = false;
		}

		// Only a change in the filled state starts an animation. Repeating the same value does
		// nothing here.
		if (m_PreviousFillValue != isFilled)
		{
			m_FillingSprite.gameObject.SetActive(true);

			if (isFilled)
			{
				// Alpha starts at 0 so that the gaining sequence fades the sprite in from
				// transparent.
				m_FillingSprite.Alpha = 0.0f;
				StartUpdateSequence(m_ScaleHeartTime, UpdateHeartGainingSequence, OnHeartGained);

				if (m_RevealSparkles != null)
				{
					m_RevealSparkles.Play();
				}
			}
			else
			{
				StartUpdateSequence(m_ScaleHeartTime, UpdateHeartLosingSequence, OnHeartLost);
			}

			m_PreviousFillValue = isFilled;
		}
	}

	public void ShowArmor(float delay)
	{
		if (m_IsArmored)
		{
			if (delay > 0.0f)
			{
				// This binds the private parameterless ShowArmor overload, which then runs once
				// the delay has elapsed.
				m_RideIntroTimer.m_OnDone = ShowArmor;
				m_RideIntroTimer.Start(delay);
			}
			else
			{
				ShowArmor();
			}
		}
	}
		
	public void HideShine()
	{
		// HideShine runs as this timer's done callback, and clearing the callback keeps it from
		// being invoked again.
		m_RideIntroTimer.m_OnDone = null;
		StartCoroutine(m_ShineSprite.FadeRenderer(0.0f, SHINE_FADE_TIME, OnShineFadedOut));
	}

	#endregion

	#region Private Methods

	private void ShowArmor()
	{
		Color incColor = m_HeartArmor.color;
		incColor.a = 0.0f;
		m_HeartArmor.color = incColor;

		incColor = m_ShineSprite.material.color;
		incColor.a = 0.0f;
		m_ShineSprite.material.color = incColor;

		m_ShineSprite.gameObject.SetActive(true);
		m_HeartArmor.gameObject.SetActive(true);

		StartCoroutine(m_ShineSprite.FadeRenderer(1.0f, SHINE_FADE_TIME));
		// The armor fades to full alpha over ARMOR_FADE_TIME. The shine reaches full alpha in
		// SHINE_FADE_TIME.
		StartCoroutine(m_HeartArmor.FadeLandanoSprite(ARMOR_FADE_TIME, 1.0f));

		// The same timer is reused: after SHINE_SHOW_TIME, HideShine fades the shine out over
		// SHINE_FADE_TIME and then deactivates it.
		m_RideIntroTimer.m_OnDone = HideShine;
		m_RideIntroTimer.Start(SHINE_SHOW_TIME);
	}

	private void StartUpdateSequence(float time, Timer.OnUpdate onupdate, Timer.OnDone ondone)
	{
		if (m_SequenceTimer.IsStarted)
		{
			// A sequence still running is stopped and its shine offset and sparkles are reset, so
			// a state change in mid-animation restarts from a known state.
			m_SequenceTimer.Stop();
			m_ShineElement.sharedMaterial.SetTextureOffset(TEXTURE_PROPERTY, START_SHINE_OFFSET);

			if (m_RevealSparkles != null)
			{
				m_RevealSparkles.Stop();
			}
		}

		m_SequenceTimer.m_OnUpdate = onupdate;
		m_SequenceTimer.m_OnDone = ondone;
		m_SequenceTimer.Start(time);
	}

	private void UpdateHeartGainingSequence()
	{
		// With m_MaxScale (2, 2, 1) and an original scale of (1, 1, 1), a Ratio of 0.5 gives scale
		// (1.5, 1.5, 1) and alpha 0.5.
		m_FillingSprite.transform.localScale = Vector3.Lerp(m_MaxScale, m_OriginalScale, m_SequenceTimer.Ratio);
		m_FillingSprite.Alpha = m_SequenceTimer.Ratio;
	}

	private void OnHeartGained()
	{
		m_FillingSprite.transform.localScale = m_OriginalScale;
		m_FillingSprite.Alpha = 1.0f;

		m_ShineElement.enabled = true;
		// Gaining chains into the shine sweep on the same timer, so the heart first shrinks into
		// place and then the shine runs for m_ShineEffectTime.
		StartUpdateSequence(m_ShineEffectTime, UpdateShineSequence, OnShineDone);
	}

	private void UpdateShineSequence()
	{
		// The offset x moves from 0.5 to -0.6, so at Ratio 0.5 it is 0.5 + (-1.1 × 0.5) = -0.05.
		m_ShineElement.sharedMaterial.SetTextureOffset(TEXTURE_PROPERTY, Vector2.Lerp(START_SHINE_OFFSET, END_SHINE_OFFSET, m_SequenceTimer.Ratio));
	}

	private void OnShineDone()
	{
		m_ShineElement.enabled = false;
		m_ShineElement.sharedMaterial.SetTextureOffset(TEXTURE_PROPERTY, START_SHINE_OFFSET);
	}

	private void UpdateHeartLosingSequence()
	{
		m_FillingSprite.transform.localScale = Vector3.Lerp(m_OriginalScale, m_MaxScale, m_SequenceTimer.Ratio);
		// The alpha falls as Ratio rises, while the sprite grows toward m_MaxScale.
		m_FillingSprite.Alpha = 1.0f - m_SequenceTimer.Ratio;
	}

	private void OnHeartLost()
	{
		m_FillingSprite.gameObject.SetActive(false);
	}

	private void OnShineFadedOut()
	{
		m_ShineSprite.gameObject.SetActive(false);
	}
	#endregion
}
