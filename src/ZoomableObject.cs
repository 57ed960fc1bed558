using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class ZoomableObject
{
	/// <summary>
	/// Gets the parent's transform
	/// </summary>
	public Transform Parent{get {return m_ZoomableObject.parent;}}

	/// <summary>
	/// Gets the GameObject.
	/// </summary>
	/// <value>The GameObject.</value>
	public GameObject GameObject{get {return m_ZoomableObject.gameObject;}}
	
	/// <summary>The object being animated
	/// </summary>
	[SerializeField]
	private Transform m_ZoomableObject;
	
	/// <summary>The originalPosition
	/// </summary>
	private Vector3 m_OriginalPosition;
	/// <summary>The original scale
	/// </summary>
	private Vector3 m_OriginalScale;

	
	[Header("Forward Zoom Values")]
	/// <summary>The forward easing
	/// </summary>
	[SerializeField]
	private iTween.EaseType m_ForwardEasing;

	/// <summary>The forward zoom time
	/// </summary>
	[SerializeField]
	private float m_ForwardZoomTime = 1;


	[Header("Reverse Zoom Values")]

	/// <summary>The reverse easing
	/// </summary>
	[SerializeField]
	private iTween.EaseType m_ReverseEasing;

	/// <summary>The reverse zoom time
	/// </summary>
	[SerializeField]
	private float m_ReverseZoomTime = 1;


	[Header("Zoom Position")]
	
	/// <summary>Whether to zoom to a position.
	/// </summary>
	[SerializeField]
	private bool m_IsPositionable = true;

	/// <summary>The position to zoom to.
	/// </summary>
	[SerializeField]
	private Vector3 m_ZoomPosition = Vector3.zero;


	[Header("Zoom Scale")]

	/// <summary>Whether to zoom to a scale
	/// </summary>
	[SerializeField]
	private bool m_IsScalable = true;

	/// <summary>The scale to zoom to.
	/// </summary>
	[SerializeField]
	private Vector3 m_ZoomScale = Vector3.one;
	
	/// <summary>Animates the object to its zoomed values, or back to its original values
	/// </summary>
	public void Zoom(bool isForwardZoom, System.Action onComplete = null, GameObject callbackTarget = null)
	{
		// Both tweens below share this one table, so keys added for the move are still present
		// when the scale tween is started.
		Hashtable args = new Hashtable();

		args.Add("islocal", true);
		args.Add("time", isForwardZoom?m_ForwardZoomTime:m_ReverseZoomTime);
		args.Add("easetype", isForwardZoom?m_ForwardEasing:m_ReverseEasing);

		// Save local values before applying them:
		if(isForwardZoom)
		{
			// Originals are captured only on a forward zoom, so a reverse zoom with no forward
			// zoom before it returns to whatever was last saved, or to zero vectors if nothing was
			// saved yet.
			m_OriginalPosition = m_ZoomableObject.localPosition;
			m_OriginalScale = m_ZoomableObject.localScale;
		}

		// Apply the new local values with animation:
		if(m_IsPositionable)
		{
			args.Add("position", isForwardZoom?m_ZoomPosition:m_OriginalPosition);
			
			// When scaling also runs, the callback is left to the scale tween, so it fires once
			// and not twice.
			if(callbackTarget != null && onComplete != null && !m_IsScalable)
			{
				// iTween calls the callback by name on the target, so onComplete must be a method
				// of a component on callbackTarget; lambdas and methods of other objects will not
				// be found.
				args.Add("oncomplete", onComplete.Method.Name);
				args.Add("oncompletetarget", callbackTarget);
			}
			
			iTween.MoveTo(m_ZoomableObject.gameObject, args);
		}
		if(m_IsScalable)
		{
			// This table already holds "position" when the object is also positionable, so the
			// scale tween receives that key as well.
			args.Add("scale", isForwardZoom?m_ZoomScale:m_OriginalScale);

			// Hashtable.Add throws on a duplicate key, so this block runs only when the block
			// above skipped adding "oncomplete", which it does whenever scaling is on.
			if(callbackTarget != null && onComplete != null)
			{
				args.Add("oncomplete", onComplete.Method.Name);
				args.Add("oncompletetarget", callbackTarget);
			}
			
			iTween.ScaleTo(m_ZoomableObject.gameObject, args);
		}
	}

	/// <summary>Sets the local position and scale to the zoomed values without animation
	/// </summary>
	public void SnapToZoomValues(bool snapForward)
	{
		// A snap forward overwrites the saved originals just as a forward Zoom does, so two
		// forward calls in a row lose the first originals.
		if(snapForward)
		{
			// Save local values before applying them:
			m_OriginalPosition = m_ZoomableObject.localPosition;
			m_OriginalScale = m_ZoomableObject.localScale;
			
			if(m_IsPositionable)
			{
				// Apply the new local values without animation:
				m_ZoomableObject.localPosition = m_ZoomPosition;
			}
			if(m_IsScalable)
			{
				m_ZoomableObject.localScale = m_ZoomScale;
			}
		}
		else
		{
			if(m_IsPositionable)
			{
				// Apply the new local values without animation:
				m_ZoomableObject.localPosition = m_OriginalPosition;
			}
			if(m_IsScalable)
			{
				m_ZoomableObject.localScale = m_OriginalScale;
			}
		}
		
	}

	/// <summary>Sets the zoom objects' forward and reverse time to the passed value
	/// </summary>
	public void SetZoomTimes(float time)
	{
		SetZoomTimes (time, time);
	}

	/// <summary>
	/// Only stores the times; a tween already running keeps the time it started with.
	/// </summary>
	public void SetZoomTimes(float forwardTime, float reverseTime)
	{
		m_ForwardZoomTime = forwardTime;
		m_ReverseZoomTime = reverseTime;
	}

}
