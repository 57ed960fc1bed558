using UnityEngine;

/// <summary>
/// Turns a finger moving across the screen into one swipe direction, sent to the observers it
/// sits under. Touches a touch handler swallowed are not swipes. After a swipe the detector waits
/// for Reset before it reads another one from the same touch.
/// </summary>
public class SwipeDetector : Subject, ITouchHandler
{
    public enum eSwipeDirection
    {
        NONE,
        UP,
        DOWN,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Shortest swipe, as a share of the screen height.
    /// </summary>
    [SerializeField] private float m_MinSwipeRatio = 0.05f;

    private bool m_IsRegistered;
    private bool m_IsTouching;
    private bool m_HasSwiped;
    private int m_FingerId = -1;
    private Vector2 m_StartPosition;
    private Vector2 m_LastPosition;

    /// <summary>
    /// True while a finger is down and has not swiped yet.
    /// </summary>
    public bool ShouldHandleSwipe
    {
        get { return m_IsTouching && !m_HasSwiped; }
    }

    public GameObject Owner
    {
        get { return gameObject; }
    }

    /// <summary>
    /// Starts listening to touches and reporting to the observers above it.
    /// </summary>
    public void Initialize()
    {
        if (!m_IsRegistered)
        {
            m_IsRegistered = true;
            TouchManager.Instance.RegisterTouchHandler(this);

            for (Transform parent = transform.parent; parent != null; parent = parent.parent)
            {
                foreach (IObserver observer in parent.GetComponents<IObserver>())
                {
                    RegisterObserver(observer);
                }
            }
        }

        Reset();
    }

    /// <summary>
    /// Forgets the swipe made; a finger still down can swipe again from where it is now.
    /// </summary>
    public void Reset()
    {
        m_HasSwiped = false;
        m_StartPosition = m_LastPosition;
    }

    protected override void OnDestroy()
    {
        if (m_IsRegistered && !TouchManager.IsInstanceNull)
        {
            TouchManager.Instance.UnregisterTouchHandler(this);
        }

        base.OnDestroy();
    }

    public bool FingerBegin(TouchEvent evt)
    {
        if (m_IsTouching || !isActiveAndEnabled)
        {
            return false;
        }

        m_IsTouching = true;
        m_HasSwiped = false;
        m_FingerId = evt.fingerId;
        m_StartPosition = evt.position;
        m_LastPosition = evt.position;
        return true;
    }

    public void FingerMove(TouchEvent evt)
    {
        if (evt.fingerId == m_FingerId)
        {
            m_LastPosition = evt.position;
            DetectSwipe();
        }
    }

    public void FingerEnd(TouchEvent evt)
    {
        if (evt.fingerId == m_FingerId)
        {
            m_LastPosition = evt.position;
            DetectSwipe();
            m_IsTouching = false;
        }
    }

    public void FingerCancel(TouchEvent evt)
    {
        if (evt.fingerId == m_FingerId)
        {
            m_IsTouching = false;
        }
    }

    private void DetectSwipe()
    {
        Vector2 delta = m_LastPosition - m_StartPosition;

        if (m_HasSwiped || delta.magnitude < m_MinSwipeRatio * Screen.height)
        {
            return;
        }

        m_HasSwiped = true;

        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            NotifyObservers(delta.x > 0f ? eSwipeDirection.RIGHT : eSwipeDirection.LEFT);
        }
        else
        {
            NotifyObservers(delta.y > 0f ? eSwipeDirection.UP : eSwipeDirection.DOWN);
        }
    }
}
