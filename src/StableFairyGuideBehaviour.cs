/*
 * Drives a guide fairy through stable tutorial routines: fading in at an anchor, turning the
 * scroll wheel, brushing, pointing, carrying an item and flying to a target. Wheel and brush
 * routines chain through callbacks. FadeInIdle fades the renderers in, and its completion sets the
 * animation state and starts the behaviour timer. When the timer ends, FairyGuideFadeOut fades the
 * fairy out, and AnimationDone returns it to idle and runs the caller's callback. Movement and
 * animation entry points stop the behaviour timer first so a pending routine cannot fade the fairy
 * out in the middle of a new action.
 */
using UnityEngine;
using System;
using System.Collections;
using TelraTia.Extensions;
using JalriZa.Extensions;

public class StableFairyGuideBehaviour : HintFairyGuideBehaviour
{
	#region Consts
	private const float ANIMATION_TIME_WHEEL = 2.0f;
	private const float ANIMATION_TIME_BRUSH = 2.1f;
	private const float FADE_IN_IDLE = 0.4f;
	private const float BEHIND_Z_VALUE = 5.0f;
	#endregion

	#region Inspector Variables
	[Header("Positions")]
	[SerializeField] private Transform m_OffscreenAnchor = null;
	[SerializeField] private Transform m_ScrollWheelAnchor = null;
	#endregion

	#region Member Variables
	private Timer m_BehaviourTimer = new Timer(0);
	/// <summary>
	/// Offset of a carried item from the fairy: with the fairy at the origin, the item sits at (70,
	/// 0, -50).
	/// </summary>
	private Vector3 m_DraggOffset = new Vector3(70, 0, -50);
	private bool m_isPlaying = false;
	private Action m_OnFadeOutDone = null;
	private Action m_OnRoutineDone = null;
	#endregion

	#region Properties
	public bool IsPlaying
	{
		get { return m_isPlaying; }
	}
	#endregion

	#region Main
	public void Update()
	{
		m_BehaviourTimer.Update();
	}
	#endregion

	#region Overrides
	public override void Initialize()
	{
		base.Initialize();
		m_BehaviourTimer.IsHandlingPauseManager = true;
	}
	#endregion

	#region Setters/Getters
	public void SetFairyGuideSpeed(float speed)
	{
		m_FairyGuide.FlightSpeed = speed;
	}

	public void MoveOffscreen(bool snapToPosition = false)
	{
		m_BehaviourTimer.Stop();
		m_FairyGuide.IdleAt(m_OffscreenAnchor.position, snapToPosition);
	}
	
	public void MoveFairyZPostion(bool behind, bool snapToPosition = false)
	{
		m_BehaviourTimer.Stop();
		// Keeps the current x and y; z becomes 5 when behind, otherwise the offscreen anchor's z.
		m_FairyGuide.IdleAt(new Vector3(FairyGuide.transform.position.x, FairyGuide.transform.position.y, behind ? BEHIND_Z_VALUE : m_OffscreenAnchor.position.z), false);
	}

	public void EnableFairyBody(bool enable)
	{
		m_FairyGuide.EnableFairyBody(enable);
	}
	#endregion

	#region FairyGuide Behaviour
	public void PlayScrollWheelAnimation(bool snapToPosition = false, Action onDone = null)
	{
		m_isPlaying = true;
		m_BehaviourTimer.Stop();
		// Held until the wheel routine's timer ends, then handed to the fade-out.
		m_OnRoutineDone = onDone;
		FadeInIdle(m_ScrollWheelAnchor.position, snapToPosition, OnFairyGuideFadeInWheel);
	}

	public void PlayPointAt(Vector3 position, FairyGuideContext.ePointDirection direction, bool snapTo = true, Action onDone = null)
	{
		m_BehaviourTimer.Stop();
		m_FairyGuide.TapMeAt(position, snapTo, direction, onDone);
		this.StartStoppableCoroutine(FadeExtensions.FadeRenderer(m_FairyRenderers, 1, FAIRY_FADE_TIME));
	}

	public void PlayBrushCharacter(Vector3 position, bool snapToPosition = false)
	{
		m_BehaviourTimer.Stop();
		m_isPlaying = true;
		// The brush routine ends with no caller callback.
		m_OnRoutineDone = null;
		FadeInIdle(position, snapToPosition, OnFairyGuideFadeInBrush);
	}

	public void PlayDragItem(GameObject item, Vector3 endPosition, FairyGuideContext.ePointDirection pointDirection = FairyGuideContext.ePointDirection.RIGHT, Action onDone = null, GameObject onDoneGameObject = null)
	{
		m_BehaviourTimer.Stop();
		iTween.Stop(FairyGuide.gameObject);
		iTween.Stop(item);
		item.transform.SetParent(m_FairyGuide.transform);
		item.transform.position = FairyGuide.gameObject.transform.position + m_DraggOffset;
		item.SetActive(true);

		//Animate item
		m_FairyGuide.SetTapMeState(pointDirection);
		Hashtable moveArgs = new Hashtable();
		moveArgs.Add("position", endPosition + m_DraggOffset);
		// Half the flight speed, shared by the item tween and the fairy tween so they move
		// together.
		moveArgs.Add("speed", m_FairyGuide.FlightSpeed / 2);
		moveArgs.Add("easetype", iTween.EaseType.easeInOutQuad);
		iTween.MoveTo(item, moveArgs);

		//Moving fairyguide
		if (onDone != null)
		{
			// The completion keys are added after the item tween has started, so only the fairy's
			// move calls onDone, by name on onDoneGameObject.
			moveArgs.Add("oncomplete", onDone.Method.Name);
			moveArgs.Add("oncompletetarget", onDoneGameObject);
		}
		moveArgs.Remove("position");
		moveArgs.Add("position", endPosition);
		iTween.MoveTo(FairyGuide.gameObject, moveArgs);
	}

	#endregion

	#region FairyGuide Behaviour Methods
	public void FairyGuideFadeOut(Action onDone = null, bool immidiate = false)
	{
		m_OnFadeOutDone = onDone;

		StopHint(AnimationDone, immidiate);
		m_BehaviourTimer.Stop();
		// Each fade-in handler subscribes OnBehaviourTimerDone with +=, so it is removed here to
		// keep subscriptions from stacking and firing the fade-out more than once.
		m_BehaviourTimer.m_OnDone -= OnBehaviourTimerDone;
	}

	public void FadeInIdle(Vector3 position, bool snapToPosition = false, Action onDone = null)
	{
		m_BehaviourTimer.Stop();
		m_FairyGuide.FairyGuide.IsHovering = false;
		m_FairyGuide.IdleAt(position, snapToPosition);
		// The passed onDone runs once the renderers finish fading in, which is how the wheel and
		// brush handlers get started.
		this.StartStoppableCoroutine(FadeExtensions.FadeRenderer(m_FairyRenderers, 1, FADE_IN_IDLE, onDone));
	}

	public void FairyGuideFlyStraight(Transform endPosition, Action onDone = null, GameObject onDoneGameObject = null, bool fairyGlow = false)
	{
		// A zero-length fade makes the fairy fully visible at once before it flies.
		this.StartStoppableCoroutine(FadeExtensions.FadeRenderer(m_FairyRenderers, 1, 0));
		m_BehaviourTimer.Stop();
		m_FairyGuide.FairyGuide.IsHovering = false;
		m_FairyGuide.SetLookAt(endPosition);
		m_FairyGuide.SetLookAtState(true);

		Hashtable args = new Hashtable();
		args.Add("position", endPosition.position);
		args.Add("speed", m_FairyGuide.FlightSpeed / 2);
		args.Add("easetype", iTween.EaseType.easeInOutQuad);
		if (onDone != null)
		{
			// iTween calls the callback by method name on onDoneGameObject, so onDone must be a
			// method of a component on that object.
			args.Add("oncomplete", onDone.Method.Name);
			args.Add("oncompletetarget", onDoneGameObject);
		}

		iTween.MoveTo(FairyGuide.gameObject, args);
	}

	public void SetLookAt(Transform lookAt)
	{
		m_FairyGuide.SetLookAt(lookAt);
	}
	#endregion

	#region Stable Guide Event Handlers
	private void OnFairyGuideFadeInWheel()
	{
		m_FairyGuide.ScrollWheelAt();
		m_BehaviourTimer.StartTime = ANIMATION_TIME_WHEEL;
		m_BehaviourTimer.m_OnDone += OnBehaviourTimerDone;
		m_BehaviourTimer.Start();
	}

	private void OnFairyGuideFadeInBrush()
	{
		m_FairyGuide.SetBrushState();
		m_BehaviourTimer.StartTime = ANIMATION_TIME_BRUSH;
		m_BehaviourTimer.m_OnDone += OnBehaviourTimerDone;
		m_BehaviourTimer.Start();
	}

	private void AnimationDone()
	{
		m_FairyGuide.SetIdleState();
		m_isPlaying = false;

		if (m_OnFadeOutDone != null)
		{
			// Cleared after invoking so a later fade-out without a callback does not repeat it.
			m_OnFadeOutDone.Invoke();
			m_OnFadeOutDone = null;
		}
	}

	private void OnBehaviourTimerDone()
	{
		// Copied and cleared before fading out, so the callback moves from the routine slot to the
		// fade-out slot and runs once.
		Action onDone = m_OnRoutineDone;
		m_OnRoutineDone = null;
		FairyGuideFadeOut(onDone);
	}
	#endregion
}
