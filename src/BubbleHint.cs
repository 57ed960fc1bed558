/*
 * Shows a chain of thought bubbles carrying a copy of an item, keeps them up for a set time, then
 * shrinks them away. Show places the item and scales the bubbles in one after another through
 * iTween, and the last bubble's completion starts the shared timer. When the timer ends, Hide
 * shrinks the bubbles in reverse order, and the first bubble's completion runs OnHidden, which
 * fires the caller's callback once. iTween calls these completion methods by name on this
 * GameObject, so their names must match methods here.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BubbleHint : MonoBehaviour
{
	#region Consts
	private readonly static Vector3 MIN_SCALE = new Vector3(0.0f, 0.0f, 0.0f);
	private readonly static Vector3 MAX_SCALE = new Vector3(1.0f, 1.0f, 1.0f);
	private readonly static Vector3 PUNCH_SCALE = new Vector3(0.5f, 0.5f, 1.0f);
	private const float DEFAULT_DURATION = 5.0f;
	private const float SCALE_TIME = 0.3f;
	private const float PUNCH_TIME = 1.0f;
	#endregion

	#region Inner and anchor references
	[SerializeField] protected ParticleSystem m_PoofParticles;
	[SerializeField] protected List<Transform> m_ItemAnchors = new List<Transform>();
	[SerializeField] protected List<Hover> m_Bubbles = new List<Hover>();
	#endregion

	#region Member Variables
	/// <summary>
	/// Counts the display duration. It only starts after the last bubble has scaled in, and Update
	/// advances it each frame.
	/// </summary>
	private Timer m_Timer = new Timer(0);
	private Action m_OnBubbleDone = null;

	private bool m_IsShowing = false;
	private GameObject m_CurrentItem = null;
	private string m_CurrentItemID = null;
	#endregion

	#region Properties
	public bool IsShowing
	{
		get { return m_IsShowing; }
	}
	#endregion

	#region Unity Messages
	protected void Awake()
	{
		m_Timer.m_OnDone += OnTimerDone;
		m_Timer.IsHandlingPauseManager = true;
		m_IsShowing = false;
		// Bubbles start at zero scale so nothing shows before Show.
		ScaleDown();
	}

	protected void OnDestroy()
	{
		m_Timer.m_OnDone -= OnTimerDone;
		for (int i = 0; i < m_Bubbles.Count; i++)
		{
			if (m_Bubbles[i].gameObject != null)
			{
				iTween.Stop(m_Bubbles[i].gameObject);
			}
		}
	}

	protected void Update()
	{
		m_Timer.Update();
	}
	#endregion

	#region Methods
	protected void ScaleDown()
	{
		for (int i = 0; i < m_Bubbles.Count; i++)
		{
			iTween.Stop(m_Bubbles[i].gameObject);
			m_Bubbles[i].gameObject.transform.localScale = Vector3.zero;
		}
	}
	#endregion

	#region UI
	public void Show(GameObject itemToBeDisplayed, Vector3 position, float duration, string itemId = null, int anchorIndex = 0, Action onDone = null)
	{
		ScaleDown();
		// The displayed item is reused only when a non-null itemId equals the current one;
		// otherwise the old copy is destroyed and a fresh one is made.
		if (m_CurrentItem != null)
		{
			if (itemId == null || itemId.CompareTo(m_CurrentItemID) != 0)
			{
				GameObject.Destroy(m_CurrentItem);
				m_CurrentItem = null;
			} 
		}

		if (m_CurrentItem == null)
		{
			m_CurrentItem = GameObject.Instantiate(itemToBeDisplayed);

			// An anchor index that is out of range falls back to anchor 0; with no anchors the
			// item is left unparented.
			if(anchorIndex < m_ItemAnchors.Count)
			{
				m_CurrentItem.transform.SetParent(m_ItemAnchors[anchorIndex]);
			}
			else if(m_ItemAnchors.Count>0)
			{
				 m_CurrentItem.transform.SetParent(m_ItemAnchors[0]);
			}
			m_CurrentItem.transform.localPosition = Vector3.zero;
			m_CurrentItem.transform.localScale = Vector3.one;
			m_CurrentItem.SetActive(true); 
		}

		m_CurrentItemID = itemId;

		m_OnBubbleDone = onDone;
		m_Timer.StartTime = duration;

		transform.position = position;

		Hashtable args = new Hashtable();
		for (int i = 0; i < m_Bubbles.Count; i++)
		{
			args.Clear();
			args.Add("scale", MAX_SCALE);
			args.Add("time", SCALE_TIME);
			// Staggered delays make the bubbles appear in sequence: with three bubbles they start
			// at 0, 0.3 and 0.6 seconds, so the last one finishes at 0.9 seconds.
			args.Add("delay", SCALE_TIME * i);
			args.Add("easetype", iTween.EaseType.easeInQuad);

			Action<object> scaleIn;
			if (i == m_Bubbles.Count - 1)
			{
				scaleIn = OnLastBubbleScaleIn;
			}
			else
			{
				scaleIn = PunchBubbleScale;
			}

			args.Add("oncomplete", scaleIn.Method.Name);
			args.Add("oncompleteparams", i);
			args.Add("oncompletetarget", gameObject);
			iTween.ScaleTo(m_Bubbles[i].gameObject, args);
		}

		m_IsShowing = true;
	}

	/// <summary>
	/// Clears the callback first so the hide that follows does not run it.
	/// </summary>
	public void StopBubbleHint(bool immediate = false)
	{
		m_OnBubbleDone = null;
		Hide(immediate);
	}

	public void Hide(bool immediate = false)
	{
		// Hiding when nothing is showing does nothing, so no callback fires.
		if(!m_IsShowing)
			return;
		Hashtable args = new Hashtable();
		Action onDone = OnHidden;
		Action<object> stopHover = StopHover;

		for (int i = m_Bubbles.Count - 1; i >= 0; i--)
		{
			iTween.Stop(m_Bubbles[i].gameObject);

			if (immediate)
			{
				//Play a poof
				if (m_PoofParticles != null)
				{
					m_PoofParticles.Play();
				}
				m_Bubbles[i].gameObject.transform.localScale = MIN_SCALE;
				if (i == 0)
				{
					// Bubble 0 is handled last in this loop, so the callback runs after every
					// bubble is already at zero scale.
					onDone();
				}
			}
			else
			{
				args.Clear();
				args.Add("scale", MIN_SCALE);
				args.Add("time", SCALE_TIME);
				// The stagger runs in reverse: the last bubble shrinks first and bubble 0 shrinks
				// last, each delayed by (Count - 1 - i) times 0.3 seconds.
				args.Add("delay", SCALE_TIME * (m_Bubbles.Count - 1 - i));
				args.Add("easetype", iTween.EaseType.easeInQuad);

				//Only hide when the first bubble is done hiding
				if (i == 0)
				{
					args.Add("oncomplete", onDone.Method.Name);
				}
				else
				{
					args.Add("oncomplete", stopHover.Method.Name);
					args.Add("oncompleteparams", i);
				}
				args.Add("oncompletetarget", gameObject);

				iTween.ScaleTo(m_Bubbles[i].gameObject, args);
			}
		}
		m_IsShowing = false;
	}
	#endregion

	#region Timers and callbacks
	private void OnScaleIn()
	{
		m_Timer.Start();
	}

	private void OnTimerDone()
	{
		Hide();
	}

	private void OnHidden()
	{
		StopHover(0);
		if (m_OnBubbleDone != null)
		{
			m_OnBubbleDone();
			m_OnBubbleDone = null;
		}
	}

	private void StopHover(object bubbleIndex)
	{
		int index = (int)((float)bubbleIndex);
		StopHover(index);
	}

	private void StopHover(int index)
	{
		m_Bubbles[index].IsHovering = false;
	}

	private void PunchBubbleScale(object bubble)
	{
		int index = (int)((float)bubble);
		iTween.Stop(m_Bubbles[index].gameObject);

		Hashtable args = new Hashtable();
		args.Add("amount", PUNCH_SCALE);
		args.Add("time", PUNCH_TIME);
		iTween.PunchScale(m_Bubbles[index].gameObject, args);

		m_Bubbles[index].IsHovering = true;
	}

	/// <summary>
	/// The last bubble both punches and starts the display timer.
	/// </summary>
	private void OnLastBubbleScaleIn(object bubble)
	{
		PunchBubbleScale(bubble);
		OnScaleIn();
	}
	#endregion
}
