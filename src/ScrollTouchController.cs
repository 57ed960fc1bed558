/*
 * Turns touches on this area into scrolling of a ScrollItemController. A touch is claimed only
 * when m_ScrollItemController is of that type. Each screen position is turned into a world point
 * in the controller's plane, and each move is projected onto the controller's ScrollAxis and
 * passed to Drag. On release, a smoothed velocity goes to Release. Every phase is also reported
 * through OnScrollTouch, and m_IsTouching makes moves and ends count only after a claimed begin.
 */
using UnityEngine;

/// <summary>
/// The touch area of a scroller: a finger dragged along it scrolls the entries, and a flick leaves
/// them moving.
/// </summary>
public class ScrollTouchController : TouchableBehaviour
{
    public enum eTouchState
    {
        BEGIN,
        MOVE,
        END
    }

    /// <summary>
    /// The scroller this area drives.
    /// </summary>
    public BaseItemController m_ScrollItemController;

    [SerializeField]
    protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Lowest;

    [SerializeField]
    protected bool m_SwallowsTouches = true;

    private bool m_IsTouching;
    private Vector3 m_LastTouchPosition;
    private float m_Velocity;

    private ScrollItemController Controller
    {
        // The `as` cast gives null when the assigned controller is another kind of
        // BaseItemController, and every touch handler then does nothing.
        get { return m_ScrollItemController as ScrollItemController; }
    }

    protected override TouchHandler.Priority TouchPriority
    {
        get { return m_TouchPriority; }
    }

    protected override bool SwallowsTouches
    {
        get { return m_SwallowsTouches; }
    }

    public override bool OnTouchBegan(TouchEvent evt)
    {
        if (Controller == null)
        {
            return false;
        }

        m_IsTouching = true;
        m_Velocity = 0f;
        m_LastTouchPosition = ToWorld(evt.position);
        Controller.OnScrollTouch(this, eTouchState.BEGIN);
        return true;
    }

    public override void OnTouchMoved(TouchEvent evt)
    {
        if (!m_IsTouching || Controller == null)
        {
            return;
        }

        Vector3 touchPosition = ToWorld(evt.position);
        // Only the motion along the axis counts: a move of (3, 4, 0) with ScrollAxis (0, 1, 0)
        // gives a delta of 4.
        float delta = Vector3.Dot(touchPosition - m_LastTouchPosition, Controller.ScrollAxis);
        m_LastTouchPosition = touchPosition;

        // With a zero frame time, as when time is stopped, the velocity is kept rather than
        // divided by zero; the lerp halves the change, so 10 then 30 gives 20.
        if (Time.deltaTime > 0f)
        {
            // Smoothed, so one uneven frame does not decide the flick.
            m_Velocity = Mathf.Lerp(m_Velocity, delta / Time.deltaTime, 0.5f);
        }

        Controller.Drag(delta);
        Controller.OnScrollTouch(this, eTouchState.MOVE);
    }

    public override void OnTouchEnded(TouchEvent evt)
    {
        if (!m_IsTouching || Controller == null)
        {
            return;
        }

        m_IsTouching = false;
        // The velocity is cleared after it is handed over, so the next touch starts from rest.
        Controller.Release(m_Velocity);
        m_Velocity = 0f;
        Controller.OnScrollTouch(this, eTouchState.END);
    }

    /// <summary>
    /// Forgets the touch in progress.
    /// </summary>
    public void ResetScrollState()
    {
        m_IsTouching = false;
        m_Velocity = 0f;
    }

    private Vector3 ToWorld(Vector2 screenPosition)
    {
        Camera touchCamera = Controller.TouchCamera;

        if (touchCamera == null)
        {
            // Without a camera the raw screen pixels are used, with z as 0.
            return screenPosition;
        }

        // The controller's distance from the camera places the converted point in the controller's
        // plane, so drag distances match its world units.
        float depth = touchCamera.WorldToScreenPoint(Controller.transform.position).z;
        return touchCamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, depth));
    }
}
