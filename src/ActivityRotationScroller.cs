/*
 * Drives a rotating wheel of activity buttons. It listens to each ActivityScrollableObject item
 * and passes the chosen activity on to its own observers, including the serialized
 * m_StableItemController. If a touch travels farther than m_MinimumDragOffset, the pending button
 * presses are cancelled and item snapping is turned on, so the gesture becomes a spin. A shorter
 * touch lets the button's tap notification reach OnNotify, which turns the wheel to that button.
 * When the base scroller reports a centred item, OnActivitySelected records m_State, highlights
 * the item, plays a lock sound and notifies observers, while ChangeFocus clears the highlight of
 * the item leaving focus.
 */
using Scroller.Rotation;
using UnityEngine;

public class ActivityRotationScroller : DraggedRotationScroller
{
    #region Members
    /// <summary>
    /// Applied right after JumpTo(0) in Awake, so the wheel starts turned by this amount away from
    /// the first item.
    /// </summary>
    private const float SCROLL_BEGIN_ROTATION = 22.0f;
    #endregion

    #region Serialized members
    [SerializeField]
    protected float m_MinimumDragOffset = 5;
    [SerializeField]
    protected StableScrollItemController m_StableItemController;

    [Header("SFX")]
    [SerializeField]
    protected AudioClip m_WheelLockSfx;
    #endregion

    #region Members
    /// <summary>
    /// Activity currently shown as selected, NONE until an item is centred after the first
    /// interaction. OnActivitySelected compares against it so re-centring the same item does not
    /// replay the sound or notify observers again.
    /// </summary>
    private ActivityScrollableObject.eActivity m_State = ActivityScrollableObject.eActivity.NONE;
    private Vector3 m_LastTouchPosition;
    /// <summary>
    /// Path length is summed over each move rather than measured from start to end, so a drag that
    /// returns to where it began still counts as a drag. It is reset at every touch start.
    /// </summary>
    private float m_CurrentDragOffset = 0;
    /// <summary>
    /// Keeps the cancel block in OnTouchMoved to at most one run per touch.
    /// </summary>
    private bool m_CanceledActivityButtons;
    /// <summary>
    /// True until the first real drag or tap. While it is set, OnActivitySelected ignores centred
    /// items, so the placement done in Awake selects nothing.
    /// </summary>
    private bool m_Begin = true;
    #endregion

    #region Mono
    protected override void Awake()
    {
        base.Awake();
        m_State = ActivityScrollableObject.eActivity.NONE;
        RegisterElements();
        // Snapping stays off until the first drag or tap turns it on, which leaves the wheel at
        // the offset applied below.
        m_SnapToItem = false;
        JumpTo(0);
        RotateAround(SCROLL_BEGIN_ROTATION);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnregisterElements();
    }
    #endregion

    #region TouchableObject
    public override bool OnTouchBegan(TouchEvent evt)
    {
        m_CanceledActivityButtons = false;
        m_CurrentDragOffset = 0;
        // Kept in world space so OnTouchMoved measures distance in the same units as
        // m_MinimumDragOffset.
        m_LastTouchPosition = m_ReferenceCamera.ScreenToWorldPoint(evt.position);

        return base.OnTouchBegan(evt);
    }

    public override void OnTouchMoved(TouchEvent evt)
    {
        Vector3 touchPosition = m_ReferenceCamera.ScreenToWorldPoint(evt.position);
        // Vector2.Distance ignores z. Example: moves of 2 and then 4 units give 6, which exceeds
        // the default threshold of 5 and triggers the cancel block.
        m_CurrentDragOffset += Vector2.Distance(m_LastTouchPosition, touchPosition);
        m_LastTouchPosition = touchPosition;
        if (!m_CanceledActivityButtons && m_CurrentDragOffset > m_MinimumDragOffset)
        {
            // Cancels the pending press on every button so that lifting the finger after a spin
            // does not also fire a tap.
            for (int i = 0; i < m_ScrollableItems.Count; i++)
            {
                (m_ScrollableItems[i] as ActivityScrollableObject).CancelButtons();
            }
            m_Begin = false;
            m_SnapToItem = true;

            m_CanceledActivityButtons = true;
        }
        base.OnTouchMoved(evt);
    }
    #endregion

    protected override void ChangeFocus(int lastIndex, int currentIndex)
    {
        // Only the item whose activity matches m_State loses its highlight and resets the state to
        // NONE. The new item is highlighted later, through OnItemCentered.
        if (m_ScrollableItems[lastIndex] is ActivityScrollableObject && ((m_ScrollableItems[lastIndex] as ActivityScrollableObject).ActivityName == m_State))
        {
            m_State = ActivityScrollableObject.eActivity.NONE;
            (m_ScrollableItems[lastIndex] as ActivityScrollableObject).OnMove(false);
        }
    }

    protected override void OnItemCentered(ScrollableObject centeredObject)
    {
        OnActivitySelected(centeredObject);
    }

    #region Register/UnregisterElements
    /// <summary>
    /// Register all buttons to the activity rotation scroller. 
    /// </summary>
    private void RegisterElements()
    {
        for (int i = 0; i < m_ScrollableItems.Count; i++)
        {
            (m_ScrollableItems[i] as ActivityScrollableObject).RegisterObserver(this);
        }
        // The scroller is also a subject: m_StableItemController receives the eActivity values
        // that OnActivitySelected passes to NotifyObservers.
        this.RegisterObserver(m_StableItemController);
    }

    /// <summary>
    /// Unregister all buttons to the activity rotation scroller. 
    /// </summary>
    private void UnregisterElements()
    {
        for (int i = 0; i < m_ScrollableItems.Count; i++)
        {
            // Skips entries that are null or already destroyed when this scroller is torn down.
            if (m_ScrollableItems[i] != null)
            {
                (m_ScrollableItems[i] as ActivityScrollableObject).UnregisterObserver(this);
            }
        }
        this.UnregisterObserver(m_StableItemController);
    }
    #endregion

    private void OnActivitySelected(ScrollableObject aScrollableObject)
    {
        ActivityScrollableObject activity = aScrollableObject as ActivityScrollableObject;
        if (activity != null)
        {
            // Ignores centring before the first interaction, so the Awake placement starts no
            // telemetry, sound or selection.
            if (m_Begin)
            {
                return;
            }
            // Telemetry fires on every centring after the first interaction, even when the
            // activity already equals m_State.
            switch (activity.ActivityName)
            {
                case ActivityScrollableObject.eActivity.BRUSH:
                    Telemetry.Grooming_Started();
                    break;
                case ActivityScrollableObject.eActivity.FOOD:
                    Telemetry.Feeding_Started();
                    break;
                default:
                    break;
            }

            if (activity.ActivityName == ActivityScrollableObject.eActivity.ARMOR)
            {
                Telemetry.ArmorSelection_Started();
            }

            if (activity.ActivityName == ActivityScrollableObject.eActivity.DECOR)
            {
                Telemetry.RoomDecoration_Started();
            }

            // Only a change of activity plays the lock sound, highlights the item and notifies
            // observers.
            if (m_State != (aScrollableObject as ActivityScrollableObject).ActivityName)
            {
                AudioManager.Instance.PlaySFX(m_WheelLockSfx);
                m_State = (aScrollableObject as ActivityScrollableObject).ActivityName;
                (aScrollableObject as ActivityScrollableObject).OnMove(true);
                NotifyObservers(m_State);
            }
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        // A tap selects only if the current touch moved less than the threshold. At exactly the
        // threshold, neither this branch nor the cancel in OnTouchMoved runs.
        if (subject is ActivityScrollableObject && m_CurrentDragOffset < m_MinimumDragOffset)
        {
            m_Begin = false;
            m_SnapToItem = true;
            ActivityScrollableObject activityButton = (ActivityScrollableObject)subject;
            // Only rotates the wheel; selection follows through OnItemCentered once the button is
            // centred.
            TurnTo(activityButton, 150f);
        }
    }
}
