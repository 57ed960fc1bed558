/*
 * Animates the stable screen's happiness meter for one character. SetMeter reads the character's
 * happiness points from StableDataManager and either snaps the meter through the inherited
 * parameterless SetMeter or starts a fill animation. While m_IsAnimating is set, Update moves
 * m_CurrentRatio toward m_TargetRatio on each unpaused frame and slides the horse head along the
 * meter renderer's bounds. On arrival, a target of 1 or more runs the full-meter sequence
 * (voiceover event, outline, particles, speed text, shine sweep); any lower target scales the
 * meter and horse back down. iTween completion callbacks are passed as method names with this
 * GameObject as their target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using JalriZa.Extensions;
using UnityEngine;

/// <summary>
/// Handles the animation of the happiness meter in the Stable Screen.
/// </summary>
public class StableHappinessMeterController : HappinessMeterController
{
	/// <summary>
	/// Event to be fired for first time you get happy
	/// </summary>
	public const string FIRST_TIME_HAPPY_VO_EVENT = "FIRST_TIME_HAPPY_VO_EVENT";

	/// <summary>
	/// Peak scale of the low-energy exclamation pop-in; the pulse that follows ping-pongs between
	/// this and Vector3.one.
	/// </summary>
	private static readonly Vector3 EXCLAMATION_SCALED_UP = new Vector3(1.4f, 1.4f, 1f);
	private const float METER_SCALE_TIME = 0.5f;
	private const float METER_SCALE_TIME_BEGIN_SCALE_UP_TIME = 0.2f;
	private const float METER_HIGHLIGHT_SCALE_TIME = 1f;
	private const float HORSE_HEAD_START_OFFSET = 0.05f;
	private const float OUTLINE_FADE_TIME = 0.3f;
	private const float TEXT_SHOW_TIME = 0.2f;
	private const float SHINE_SHOW_TIME = 0.2f;
	private const float SHINE_TIMER = 0.3f;
	private const float EXCLAMATION_SCALE_UP_TIME = 0.6f;
	private const float EXCLAMATION_PULSE_TIME = 0.5f;

	/// <summary>
	/// The duration of the animation of the meter filling up.
	/// </summary>
	[Header("Time")]
	[SerializeField]
	protected float m_MeterDuration = 2f;

	[SerializeField]
	protected int m_PulseAmounts = 4;

	[SerializeField]
	protected GameObject m_HorseHead = null;
	[SerializeField]
	protected GameObject m_Container = null;

	[Header("Low Energy")]
	[SerializeField]
	protected LandanoSprite m_RedOutline = null;

	[SerializeField]
	protected GameObject m_ExclamationMark = null;

	[SerializeField]
	protected Renderer m_ShineElement = null;

	[SerializeField]
	protected List<ParticleSystem> m_Particles = new List<ParticleSystem>();

	[SerializeField]
	protected Transform m_ShineStart = null;

	[SerializeField]
	protected Transform m_ShineEnd = null;

	[SerializeField]
	protected StableRunUIButton m_PlayButton = null;

	[SerializeField]
	protected Renderer m_SpeedText = null;

	[Header("FTUX")]
	[SerializeField]
	protected BouncyScale m_FtuxBouncyScale = null;

	[Header("SFX")]
	[SerializeField]
	protected AudioClip m_MeterFillSFX = null;

	[SerializeField]
	protected AudioClip m_MeterFullSFX = null;

	protected float m_IncrementAmount = .1f;

	/// <summary>
	/// Starts at a value no clamped ratio can equal, so the stall check in Update cannot fire on
	/// the first animating frame.
	/// </summary>
	private float m_LastRatio = -10f;
	private float m_TargetRatio = 0f;
	/// <summary>
	/// Drives the full-meter shine sweep; Awake hooks UpdateShine to it and Update ticks it only
	/// while the game is not paused.
	/// </summary>
	private Timer m_ShineTimer = new Timer(0f);
	private bool m_IsAnimating = false;
	private bool m_FadingShine = false;
	private float m_DistancecBetween = 0f;
	private float m_CurrentPosOfHorse = 0f;
	private float m_CurrentPulseNumber = 0f;
	private Vector3 m_MeterScaleUpValue = new Vector3(1.3f, 1.3f, 1f);
	private Vector3 m_MeterFilledScaledUpValue = new Vector3(1.5f, 1.5f, 1f);
	private Vector3 m_TextPunchScale = new Vector3(1.8f, 1.8f, 1f);
	private Vector3 m_HorsePostion = Vector3.zero;
	private bool m_IsWarning = false;
	private Action m_TweenCallBack;
	private List<StoppableCoroutine> m_RunningCoroutines = new List<StoppableCoroutine>();

	protected override void Awake()
	{
		base.Awake();
		// The shine and speed text stay hidden until OnMaxReached shows them.
		m_ShineElement.enabled = false;
		m_SpeedText.enabled = false;
		m_ShineTimer.IsHandlingPauseManager = true;
		m_ShineTimer.m_OnUpdate += UpdateShine;
	}

	protected void Update()
	{
		if (PauseManager.Instance.IsPaused)
		{
			return;
		}

		if (m_IsAnimating)
		{
			m_NotFullMeterAsset.gameObject.SetActive(true);
			if (m_CurrentRatio < m_TargetRatio)
			{
				// The ratio is written to the shared material only if its shader exposes the
				// property.
				if (m_NotFullMeterAsset.sharedMaterial.HasProperty(RATIO_PROPERTY))
				{
					m_NotFullMeterAsset.sharedMaterial.SetFloat(RATIO_PROPERTY, m_CurrentRatio);
				}

				// When IncreaseMeter left the horse hidden (ratio at or below
				// HORSE_HEAD_START_OFFSET), it is shown on the first animating frame.
				if (!m_HorseHead.activeInHierarchy)
				{
					EnableHorse();
				}

				m_DistancecBetween = m_NotFullMeterAsset.bounds.size.x;
				// Maps the ratio onto the meter's world-space width, e.g. bounds min.x -2 and
				// width 4 at ratio 0.25 give x = -1.
				m_CurrentPosOfHorse = (m_CurrentRatio * m_DistancecBetween) + m_NotFullMeterAsset.bounds.min.x;

				m_HorsePostion.x = m_CurrentPosOfHorse;
				m_HorsePostion.y = m_HorseHead.transform.position.y;
				m_HorsePostion.z = m_HorseHead.transform.position.z;

				m_HorseHead.transform.position = m_HorsePostion;
				m_CurrentRatio += m_IncrementAmount * Time.deltaTime;
				// If a frame's step leaves the ratio unchanged, such as a zero increment, the
				// ratio jumps to the target so the animation cannot stall.
				if (m_LastRatio == m_CurrentRatio)
				{
					m_CurrentRatio = m_TargetRatio;
				}

				m_LastRatio = m_CurrentRatio;
				// Clamping removes overshoot, so the next frame takes the else branch with
				// m_CurrentRatio equal to m_TargetRatio.
				m_CurrentRatio = Mathf.Clamp(m_CurrentRatio, 0f, m_TargetRatio);
			}
			else
			{
				m_DistancecBetween = m_NotFullMeterAsset.bounds.size.x;
				m_CurrentPosOfHorse = (m_CurrentRatio * m_DistancecBetween) + m_NotFullMeterAsset.bounds.min.x;
				m_IsAnimating = false;

				// A target of 1 or more counts as a full meter; anything lower only reverses the
				// scale-up from IncreaseMeter.
				if (m_TargetRatio >= 1)
				{
					DisableHorse();
					OnMaxReached();
				}
				else
				{
					AnimationScaleDown();
					ScaleDownHorse();
				}
			}
		}

		m_ShineTimer.Update();
	}

	/// <summary>
	/// Unhooks the shine timer, stops the iTweens on the container, speed text and exclamation
	/// mark, and stops the listed stoppable coroutines and all coroutines run by this component.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_ShineTimer.m_OnUpdate -= UpdateShine;
		iTween.Stop(m_Container);
		iTween.Stop(m_SpeedText.gameObject);
		iTween.Stop(m_ExclamationMark);
		ClearRoutines();
		StopAllCoroutines();
	}

	/// <summary>
	/// Snaps the meter to the stored value without effects and hides the horse until a fill
	/// animation shows it.
	/// </summary>
	public override void Initialize(eCharacterId character)
	{
		base.Initialize(character);
		SetMeter(false);
		m_IsAnimating = false;
		m_HorseHead.SetActive(false);
	}

	public void SetMeter(bool visualEffect)
	{
		// Allows UpdateShine to start a fresh fade-out on the next full-meter sequence.
		m_FadingShine = false;

		// Appetite is lowered by 1 when the ratio is below the minimum shown value and raised by 1
		// when it is above the maximum.
		if (StableDataManager.Instance.RatioLessThanMinShowingMeterValue(m_Character))
		{
			StableDataManager.Instance.DecreaseAppetite(m_Character, (float)1);
		}
		if (StableDataManager.Instance.RatioMoreThanMaxShowingMeterValue(m_Character))
		{
			StableDataManager.Instance.IncreaseAppetite(m_Character, (float)1);
		}

		var ratio = StableDataManager.Instance.GetHappinessPoints(m_Character);
		// Only an exact zero shows the red low-energy outline, at full alpha.
		if (ratio == 0f)
		{
			m_RedOutline.Alpha = 1f;
			m_RedOutline.gameObject.SetActive(true);
		}
		else
		{
			m_RedOutline.gameObject.SetActive(false);
		}

		if (m_PlayButton != null)
		{
			m_PlayButton.LowEnergy(ratio != 0f);
		}

		// While the poss hasn't changed yet the happyness bar doesn't need to be animated
		if (!visualEffect || ratio < m_CurrentRatio)
		{
			// Reaching here with the meter already at zero also shrinks any exclamation mark away.
			if (m_CurrentRatio == 0f)
			{
				RemoveExclamationMark();
			}

			SetMeter();
			return;
		}

		m_TargetRatio = ratio;
		// Speed is chosen so the fill takes m_MeterDuration seconds: from 0.2 to 0.8 over 2
		// seconds gives 0.3 per second, about 0.005 per frame at 60 frames per second.
		m_IncrementAmount = (m_TargetRatio - m_CurrentRatio) / m_MeterDuration;
		// A call during an animation only retargets it; sound and scale-up start only for a new
		// animation.
		if (!m_IsAnimating)
		{
			AudioManager.Instance.PlaySFX(m_MeterFillSFX);
			IncreaseMeter();
		}
	}

	public void LowEnergy()
	{
		// Restarts the count OnPulseDone uses to end the pulsing.
		m_CurrentPulseNumber = 0;
		// m_IsWarning blocks a second pop-in until RemoveExclamationMark clears it.
		if (m_ExclamationMark != null && !m_IsWarning)
		{
			iTween.Stop(m_ExclamationMark);
			m_ExclamationMark.transform.localScale = Vector3.zero;
			m_ExclamationMark.SetActive(true);

			Hashtable tweenHash = new Hashtable();
			tweenHash.Add("time", EXCLAMATION_SCALE_UP_TIME);
			tweenHash.Add("scale", EXCLAMATION_SCALED_UP);
			tweenHash.Add("easetype", iTween.EaseType.easeInOutQuad);
			m_TweenCallBack = PulseExclamationMark;
			// iTween finds the callback by its method name on the oncompletetarget object, so the
			// delegate keeps that name in step with the method.
			tweenHash.Add("oncomplete", m_TweenCallBack.Method.Name);
			tweenHash.Add("oncompletetarget", gameObject);
			iTween.ScaleTo(m_ExclamationMark, tweenHash);
			m_IsWarning = true;
		}
	}

	/// <summary>
	/// Stops any warning, bounces the meter, fades the max outline in and the red outline out, and
	/// hides the not-full outline.
	/// </summary>
	public void HighLightMeter()
	{
		RemoveExclamationMark();

		// PLAY ANIMATION
		m_FtuxBouncyScale.Initialize(false);
		m_FtuxBouncyScale.StartBounce(null);

		//fade in green outline and fade out red outline
		m_MaxOutlineAsset.Alpha = 0;
		StartCoroutine(m_MaxOutlineAsset.FadeLandanoSprite(0.5f, 1f, null));
		StartCoroutine(m_RedOutline.FadeLandanoSprite(0.2f, 0f, null));
		m_MaxOutlineAsset.gameObject.SetActive(true);
		m_RedOutline.gameObject.SetActive(false);
		m_NotFullOutlineAsset.SetActive(false);
	}

	public void StopMeterHighLight()
	{
		// Resets the meter without effects, then shrinks the container back to normal size over
		// half of METER_HIGHLIGHT_SCALE_TIME.
		SetMeter(false);
		iTween.Stop(m_Container);
		Hashtable hTable = new Hashtable();
		hTable.Add("scale", Vector3.one);
		hTable.Add("time", METER_HIGHLIGHT_SCALE_TIME / 2f);
		hTable.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(m_Container, hTable);
	}

	/// <summary>
	/// Ping-pongs the mark between its peak scale and Vector3.one, with OnPulseDone as the
	/// completion callback.
	/// </summary>
	private void PulseExclamationMark()
	{
		Hashtable tweenHash = new Hashtable();
		tweenHash.Add("time", EXCLAMATION_PULSE_TIME);
		tweenHash.Add("scale", Vector3.one);
		tweenHash.Add("looptype", iTween.LoopType.pingPong);
		tweenHash.Add("easetype", iTween.EaseType.easeInOutQuad);
		m_TweenCallBack = OnPulseDone;
		tweenHash.Add("oncomplete", m_TweenCallBack.Method.Name);
		tweenHash.Add("oncompletetarget", gameObject);
		iTween.ScaleTo(m_ExclamationMark, tweenHash);
	}

	/// <summary>
	/// Removes the exclamation mark that gives error that the horse has no fuel.
	/// </summary>
	protected void RemoveExclamationMark()
	{
		// The running pulse is stopped first so it does not work against the shrink to zero.
		iTween.Stop(m_ExclamationMark);
		Hashtable tweenHash = new Hashtable();
		tweenHash.Add("time", EXCLAMATION_PULSE_TIME);
		tweenHash.Add("scale", Vector3.zero);
		tweenHash.Add("easetype", iTween.EaseType.easeInOutQuad);
		iTween.ScaleTo(m_ExclamationMark, tweenHash);
		m_IsWarning = false;
	}

	protected void OnPulseDone()
	{
		// Each call is counted. With m_PulseAmounts 4, the count is 5 on the sixth call, so that
		// call removes the mark.
		if (m_CurrentPulseNumber > m_PulseAmounts)
		{
			RemoveExclamationMark();
		}

		m_CurrentPulseNumber++;
	}

	/// <summary>
	/// Puts the horse at the current ratio position with zero scale, shows the max outline, grows
	/// the container and hands the rest of the fill to Update.
	/// </summary>
	private void IncreaseMeter()
	{
		iTween.Stop(m_Container);

		m_DistancecBetween = m_NotFullMeterAsset.bounds.size.x;
		m_CurrentPosOfHorse = (m_CurrentRatio * m_DistancecBetween) + m_NotFullMeterAsset.bounds.min.x;

		m_HorsePostion.x = m_CurrentPosOfHorse;
		m_HorsePostion.y = m_HorseHead.transform.position.y;
		m_HorsePostion.z = m_HorseHead.transform.position.z;

		m_HorseHead.transform.position = m_HorsePostion;
		m_HorseHead.transform.localScale = Vector3.zero;

		// Near-empty meters keep the horse hidden here; Update shows it later.
		if (m_CurrentRatio > HORSE_HEAD_START_OFFSET)
		{
			EnableHorse();
		}

		m_MaxOutlineAsset.Alpha = 1;
		m_MaxOutlineAsset.gameObject.SetActive(true);
		ScaleMeterUp();
		m_IsAnimating = true;
	}

	private void ScaleMeterUp()
	{
		iTween.Stop(m_Container);
		Hashtable hTable = new Hashtable();
		hTable.Add("scale", m_MeterScaleUpValue);
		hTable.Add("time", METER_SCALE_TIME_BEGIN_SCALE_UP_TIME);
		hTable.Add("easetype", iTween.EaseType.easeInOutCubic);
		iTween.ScaleTo(m_Container, hTable);
	}

	private void EnableHorse()
	{
		m_HorseHead.SetActive(true);
		var renderers = new List<Renderer>();
		renderers.AddRange(m_HorseHead.GetComponentsInChildren<Renderer>());
		// The zero-duration fade makes the horse transparent at once, and the second fade brings
		// it in while it scales up from zero.
		StartStoppableCoroutine(renderers.FadeRenderer(0f, 0, null), true);
		Hashtable hTable = new Hashtable();
		hTable.Add("scale", Vector3.one);
		hTable.Add("time", METER_SCALE_TIME / 2f);
		hTable.Add("easetype", iTween.EaseType.easeInOutCubic);
		iTween.ScaleTo(m_HorseHead, hTable);

		StartStoppableCoroutine(renderers.FadeRenderer(1f, METER_SCALE_TIME / 2f, null), true);
	}

	private void AnimationScaleDown()
	{
		Hashtable hTable = new Hashtable();
		// Below full, the max outline fades out and DisableFullOutline hides it. At full,
		// ClearRoutines runs when the container finishes scaling back.
		if (m_CurrentRatio < 1f)
		{
			Renderer renderer = m_MaxOutlineAsset.GetComponentInChildren<Renderer>();
			if (renderer != null)
			{
				StartStoppableCoroutine(renderer.FadeRenderer(0f, OUTLINE_FADE_TIME, DisableFullOutline), true);
			}
		}
		else
		{
			Action callBack = ClearRoutines;
			hTable.Add("oncomplete", callBack.Method.Name);
			hTable.Add("oncompletetarget", gameObject);
		}

		iTween.Stop(m_Container);
		hTable.Add("scale", Vector3.one);
		hTable.Add("time", METER_SCALE_TIME / 2f);
		hTable.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(m_Container, hTable);
	}

	private void ScaleDownHorse()
	{
		Hashtable hTable = new Hashtable();
		hTable.Add("scale", Vector3.zero);
		hTable.Add("time", METER_SCALE_TIME / 2f);
		Action callBack = DisableHorse;
		hTable.Add("oncomplete", callBack.Method.Name);
		hTable.Add("oncompletetarget", gameObject);
		hTable.Add("easetype", iTween.EaseType.easeInOutCubic);
		iTween.ScaleTo(m_HorseHead, hTable);
	}

	/// <summary>
	/// SaveManager's flag picks the first-time voiceover event once, then sets itself; later fills
	/// send HAPPINESS_VO_EVENT with the ratio.
	/// </summary>
	private void OnMaxReached()
	{
		if (SaveManager.Instance.HasEnergyBeenFull)
		{
			NotifyObservers(VoiceoverEventHandler.BuildParameters("HAPPINESS_VO_EVENT", m_CurrentRatio, null, null));
		}
		else
		{
			SaveManager.Instance.HasEnergyBeenFull = true;
			NotifyObservers(VoiceoverEventHandler.BuildParameters(FIRST_TIME_HAPPY_VO_EVENT, null, null, null));
		}

		AudioManager.Instance.PlaySFX(m_MeterFullSFX);
		//fade in full outline
		var renderers = m_MaxMeterAsset.GetComponentInChildren<Renderer>();
		if (renderers != null)
		{
			StartStoppableCoroutine(renderers.FadeRenderer(0f, 0, null), true);
			m_MaxMeterAsset.SetActive(true);
			StartStoppableCoroutine(renderers.FadeRenderer(1f, METER_SCALE_TIME / 2f, null), true);
		}
		for (int i = 0; i < m_Particles.Count; i++)
		{
			m_Particles[i].Play();
		}

		// The speed text starts at zero scale and alpha, fades and scales in, then BounceText and
		// OnPunchDone chain on in turn.
		m_SpeedText.gameObject.transform.localScale = Vector3.zero;
		Color savedColor = m_SpeedText.material.color;
		savedColor.a = 0f;
		m_SpeedText.material.color = savedColor;
		m_SpeedText.enabled = true;
		StartStoppableCoroutine(m_SpeedText.FadeRenderer(1f, TEXT_SHOW_TIME, null), true);
		Hashtable hTable = new Hashtable();
		hTable.Add("scale", Vector3.one);
		hTable.Add("time", METER_SCALE_TIME / 2f);
		hTable.Add("easetype", iTween.EaseType.easeInOutCubic);
		Action callBack = BounceText;
		hTable.Add("oncomplete", callBack.Method.Name);
		hTable.Add("oncompletetarget", gameObject);
		iTween.ScaleTo(m_SpeedText.gameObject, hTable);
		// Starts the shine sweep at the meter's start point; UpdateShine moves it with the timer's
		// ratio.
		m_ShineTimer.StartTime = SHINE_TIMER;
		m_ShineTimer.Start();
		m_ShineElement.transform.position = m_ShineStart.position;
		m_ShineElement.enabled = true;
		Color shineColor = m_ShineElement.material.color;
		shineColor.a = 0f;
		m_ShineElement.material.color = shineColor;
		StartStoppableCoroutine(m_ShineElement.FadeRenderer(1f, SHINE_SHOW_TIME, null), true);
		Hashtable hashTable = new Hashtable();
		// Grows the container past its fill-time scale for the full-meter moment; OnPunchDone
		// later brings it back to normal size.
		hashTable.Add("scale", m_MeterFilledScaledUpValue);
		hashTable.Add("time", METER_SCALE_TIME / 2f);
		hashTable.Add("easetype", iTween.EaseType.easeInOutCubic);
		iTween.ScaleTo(m_Container, hashTable);
	}

	private void DisableHorse()
	{
		m_HorseHead.SetActive(false);
	}

	private void DisableFullOutline()
	{
		ClearRoutines();
		m_MaxOutlineAsset.gameObject.SetActive(false);
	}

	private void BounceText()
	{
		Hashtable hTable = new Hashtable();
		hTable.Add("amount", m_TextPunchScale);
		hTable.Add("time", 1);
		// The callback name is a plain string and must match the OnPunchDone method below.
		hTable.Add("oncomplete", "OnPunchDone");
		hTable.Add("oncompletetarget", gameObject);

		iTween.PunchScale(m_SpeedText.gameObject, hTable);
	}

	private void UpdateShine()
	{
		m_ShineElement.transform.position = Vector3.Lerp(m_ShineStart.position, m_ShineEnd.position, m_ShineTimer.Ratio);
		// The fade-out starts once, after 70% of the sweep; m_FadingShine blocks repeat starts
		// until SetMeter(bool) clears it.
		if (m_ShineTimer.Ratio > .7f && !m_FadingShine)
		{
			m_FadingShine = true;
			StartStoppableCoroutine(m_ShineElement.FadeRenderer(0f, SHINE_SHOW_TIME, DisableShine), true);
		}
	}

	private void DisableShine()
	{
		m_ShineElement.enabled = false;
	}

	/// <summary>
	/// Ends the full-meter sequence: fades and shrinks the speed text, stops the particles, scales
	/// the container down and snaps the meter to the stored value.
	/// </summary>
	private void OnPunchDone()
	{
		StartStoppableCoroutine(m_SpeedText.FadeRenderer(0f, METER_SCALE_TIME, null), true);

		Hashtable hTable = new Hashtable();
		hTable.Add("scale", Vector3.zero);
		hTable.Add("time", 1f);
		hTable.Add("easetype", iTween.EaseType.easeInOutCubic);
		iTween.ScaleTo(m_SpeedText.gameObject, hTable);
		for (int i = 0; i < m_Particles.Count; i++)
		{
			m_Particles[i].Stop();
		}

		AnimationScaleDown();
		SetMeter();
	}

	private void ClearRoutines()
	{
		// Null entries are skipped, and the list is emptied even if some entries were null.
		for (int index = 0; index < m_RunningCoroutines.Count; index++)
		{
			if (m_RunningCoroutines[index] != null)
			{
				m_RunningCoroutines[index].Stop();
			}
		}

		m_RunningCoroutines.Clear();
	}
}
