using UnityEngine;

/// <summary>
/// Hands the touches that land on a touchable's colliders to it, as registered with TouchManager
/// by a TouchableComponent. Handlers of higher priority hear a touch first; one that takes the
/// touch and swallows touches keeps it from the handlers after it.
/// </summary>
public class TouchHandler : ITouchHandler
{
    public enum Priority
    {
        Lowest,
        Medium,
        High,
        Urgent,
        Interface6
    }

    public Priority priority = Priority.Medium;
    public bool m_swallowsTouches;
    public bool m_HandleMultipleTouch;
    public bool m_CancelPreviousTouches;
    public bool m_IsEnabled = true;

    // A full-screen handler hears touches wherever they land, after the handlers of its priority
    // that were hit.
    internal bool m_IsFullScreen;

    private readonly ITouchable m_Touchable;

    public TouchHandler(ITouchable touchable, bool swallowsTouches)
    {
        m_Touchable = touchable;
        m_swallowsTouches = swallowsTouches;
    }

    public GameObject Owner
    {
        get
        {
            Component component = m_Touchable as Component;
            return component != null ? component.gameObject : null;
        }
    }

    /// <summary>
    /// Whether the handler can take touches now: enabled, its owner alive and active.
    /// </summary>
    internal bool IsListening
    {
        get
        {
            Component component = m_Touchable as Component;

            if (!m_IsEnabled || component == null || !component.gameObject.activeInHierarchy)
            {
                return false;
            }

            Behaviour behaviour = component as Behaviour;
            return behaviour == null || behaviour.enabled;
        }
    }

    public bool FingerBegin(TouchEvent evt)
    {
        return m_Touchable.OnTouchBegan(evt);
    }

    public void FingerMove(TouchEvent evt)
    {
        m_Touchable.OnTouchMoved(evt);
    }

    public void FingerEnd(TouchEvent evt)
    {
        m_Touchable.OnTouchEnded(evt);
    }

    /// <summary>
    /// A button is cancelled; any other touchable hears the end of the touch.
    /// </summary>
    public void FingerCancel(TouchEvent evt)
    {
        IButton button = m_Touchable as IButton;

        if (button != null)
        {
            button.OnButtonCancel();
        }
        else
        {
            m_Touchable.OnTouchEnded(evt);
        }
    }

    /// <summary>
    /// Cancels the touches this handler holds.
    /// </summary>
    public void CancelAllTouches()
    {
        if (!TouchManager.IsInstanceNull)
        {
            TouchManager.Instance.CancelTouches(this);
        }
    }
}
