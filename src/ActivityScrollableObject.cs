/*
 * One activity button on the rotating wheel. It wraps a UIButton, reports taps to registered
 * observers, and fades its highlight sprites in or out as the wheel focuses or unfocuses it.
 * Observer bookkeeping is handed to a BaseSubject that is created on first use. Highlights are set
 * to zero alpha in Awake and again whenever the object is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using TelraTia.Extensions;
using JalriZa.Extensions;
using Scroller.Rotation;

public class ActivityScrollableObject : ScrollableObject, ISubject
{
    /// <summary>
    /// BRUSH to ARMOR are fixed at 0 to 3, and NONE follows as 4 to mean no selection.
    /// </summary>
    public enum eActivity
    {
        BRUSH = 0,
        FOOD = 1,
        DECOR = 2,
        ARMOR = 3,
        NONE
    }

    [SerializeField]
    protected UIButton m_UIButton;
    [SerializeField]
    protected eActivity m_ActivityName = eActivity.NONE;
    [SerializeField]
    protected List<LandanoSprite> m_HighlightLandanoSprites = new List<LandanoSprite>();

    protected BaseSubject m_BaseSubject; //Observer pattern

    /// <summary>
    /// Created on first access, so observers can register before or after Awake. OnDestroy drops
    /// it, and any later access builds a new, empty one.
    /// </summary>
    protected BaseSubject BaseSubject
    {
        get
        {
            if (m_BaseSubject == null)
            {
                m_BaseSubject = new BaseSubject(this);
            }

            return m_BaseSubject;
        }
    }

    public eActivity ActivityName
    {
        get
        {
            return m_ActivityName;
        }
    }

    #region Mono
    protected override void Awake()
    {
        base.Awake();
        // Falls back to a UIButton found in the children when none was assigned in the inspector.
        if (m_UIButton == null)
        {
            m_UIButton = gameObject.GetComponentInChildren<UIButton>();
        }
        if (m_UIButton != null)
        {
            m_UIButton.ButtonFiredResponse += OnActivityTapped;
        }
        TurnOffHighLights();
    }

    protected void OnDestroy()
    {
        m_BaseSubject = null;
        if (m_UIButton != null)
        {
            m_UIButton.ButtonFiredResponse -= OnActivityTapped;
        }
    }

    protected void OnDisable()
    {
        // Stops any running fade before forcing alpha to zero, so a fade cannot raise it again
        // afterwards.
        StopAllCoroutines();
        TurnOffHighLights();
    }
    #endregion

    public void CancelButtons()
    {
        if (m_UIButton != null)
        {
            m_UIButton.CancelButton();
        }
    }

    public void OnMove(bool isFocused)
    {
        // Every highlight fades to 1 when focused and to 0 otherwise, with 0.3 passed as the
        // duration.
        float alpha = isFocused ? 1 : 0;
        MonoBehaviourExtensions.StartStoppableCoroutine(this, m_HighlightLandanoSprites.FadeLandanoSprites(0.3f, alpha), true);
    }

    private void OnActivityTapped()
    {
        // Sends null as the argument; the rotation scroller checks only the subject's type.
        NotifyObservers();
    }

    /// <summary>
    /// Turn off all the hightlights. 
    /// </summary>
    private void TurnOffHighLights()
    {
        for (int i = 0; i < m_HighlightLandanoSprites.Count; i++)
        {
            m_HighlightLandanoSprites[i].Alpha = 0;
        }
    }

    #region Observer Pattern
    public void RegisterObserver(IObserver observer)
    {
        this.BaseSubject.RegisterObserver(observer);
    }

    public void UnregisterObserver(IObserver observer)
    {
        this.BaseSubject.UnregisterObserver(observer);
    }

    public void NotifyObservers(object args = null)
    {
        this.BaseSubject.NotifyObservers(args);
    }
    #endregion
}
