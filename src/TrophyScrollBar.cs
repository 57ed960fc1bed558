/*
 * Lets the player drag a scroll bar to scroll the trophy list. It registers for touches and turns
 * vertical drag distance, measured in GUI-camera world space, into a fraction of the bar's height
 * that is passed to the scroller.
 */
using TouchScript.Hit;
using UnityEngine;
using TelraTia.Sound.TouchSound;

public class TrophyScrollBar : MonoBehaviour, ITouchable
{
    #region Inspector references
    [SerializeField]
    private bool m_HandleMultiTouches = false;

    #region Scroller Length
    [Header("Scroller Length")]
    [SerializeField]
    private ExtendedScrollableView m_Scroller = null;
    [SerializeField]
    private BoxCollider2D m_ScrollerBounds = null;
    #endregion

    #region Touchable Options
    [Header("Touchable Options")]
    [SerializeField]
    private TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Interface6;
    #endregion
    #endregion

    #region Internal references
    private TouchableComponent m_TouchableComponent = null;

    private Vector3 m_LastTouchPosition = Vector3.zero;
    private Vector3 m_ScreenPosition = Vector3.zero;
    #endregion

    #region Code
    #region Life cycle
    private void Start()
    {
        // Touch registration happens only when both a scroller and bounds are set, and the handler
        // does not swallow touches.
        if (m_Scroller != null && m_ScrollerBounds != null)
        {
            m_TouchableComponent = new TouchableComponent(this, true);
            m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
            m_TouchableComponent.getTouchHandler().m_swallowsTouches = false;
            m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = m_HandleMultiTouches;
        }
    }

    private void OnDestroy()
    {
        if (m_TouchableComponent != null)
        {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }
    #endregion

    #region ITouchable implementation
    /// <summary>
    /// Reuses one vector, with z left at 0, for the screen-to-world conversion.
    /// </summary>
    private Vector3 GetCurrentTouchPosition(Vector2 screenPosition)
    {
        m_ScreenPosition.x = screenPosition.x;
        m_ScreenPosition.y = screenPosition.y;
        return CameraManager.Instance.GUICamera.ScreenToWorldPoint(m_ScreenPosition);
    }

    /// <summary>
    /// Records the starting point; always returns true.
    /// </summary>
    public bool OnTouchBegan(TouchEvent evt)
    {
        m_LastTouchPosition = GetCurrentTouchPosition(evt.position);

        return true;
    }

    public void OnTouchMoved(TouchEvent evt)
    {
        Vector3 touchPosition = GetCurrentTouchPosition(evt.position);

        // Dragging down yields a positive ratio: moving 50 units down on a 500-unit-tall bar gives
        // 0.1.
        m_Scroller.MoveByRatio((m_LastTouchPosition.y - touchPosition.y) / m_ScrollerBounds.size.y);

        // Storing the new point makes each move relative to the previous one.
        m_LastTouchPosition = touchPosition;
    }

    public void OnTouchEnded(TouchEvent evt)
    {
    }
    #endregion
    #endregion
}
