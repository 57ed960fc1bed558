using UnityEngine;

/// <summary>
/// A slot of a scroller that shows one entry's visual. A touch on it is a tap, a drag of the item out
/// of the scroller (across the scroll axis, draggable items only) or, along the axis, a scroll.
/// </summary>
public class ItemContainer : TouchableBehaviour
{
    public enum eTouchState
    {
        BEGIN,
        TAP,
        DRAG,
        DROP,
        CANCEL
    }

    private enum eMode
    {
        NONE,
        PRESSED,
        DRAGGING,
        SCROLLING
    }

    #region Inspector Variables
    public string m_ItemId = string.Empty;

    [Header("Touch")]
    [SerializeField]
    protected float m_DragThreshold = 20f;

    [SerializeField]
    protected TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;
    #endregion

    #region Member Variables
    private ScrollDataItem m_ScrollDataItem;
    private GameObject m_Item;
    private ScrollItemController m_Controller;
    private eMode m_Mode;
    private Vector2 m_TouchStart;
    private Vector3 m_CurrentTouchedPosition;
    #endregion

    #region Properties
    /// <summary>
    /// The entry shown; setting it also sets m_ItemId.
    /// </summary>
    public ScrollDataItem ScrollDataItem
    {
        get { return m_ScrollDataItem; }
        set
        {
            m_ScrollDataItem = value;
            m_ItemId = value != null ? value.ItemId : string.Empty;
        }
    }

    /// <summary>
    /// The visual placed in this container.
    /// </summary>
    public GameObject Item
    {
        get { return m_Item; }
        set { m_Item = value; }
    }

    /// <summary>
    /// Where the finger is, in the world of the scroller's camera.
    /// </summary>
    public Vector3 CurrentTouchedPosition
    {
        get { return m_CurrentTouchedPosition; }
    }

    /// <summary>
    /// The scroller that lays this container out.
    /// </summary>
    public ScrollItemController Controller
    {
        get { return m_Controller; }
        set { m_Controller = value; }
    }

    protected override TouchHandler.Priority TouchPriority
    {
        get { return m_TouchPriority; }
    }
    #endregion

    #region Unity Methods
    protected override void Awake()
    {
        // A copy made while this container was dragged starts without a touch.
        base.Awake();
        m_Mode = eMode.NONE;
    }
    #endregion

    #region Event Handlers
    public override bool OnTouchBegan(TouchEvent evt)
    {
        if (m_ScrollDataItem == null || m_Controller == null)
        {
            return false;
        }

        m_Mode = eMode.PRESSED;
        m_TouchStart = evt.position;
        UpdateTouchedPosition(evt);
        m_Controller.OnItemContainerTouch(this, eTouchState.BEGIN);
        return true;
    }

    public override void OnTouchMoved(TouchEvent evt)
    {
        if (m_Mode == eMode.NONE || m_Controller == null)
        {
            return;
        }

        UpdateTouchedPosition(evt);

        if (m_Mode == eMode.PRESSED)
        {
            Vector2 moved = evt.position - m_TouchStart;

            if (moved.magnitude < m_DragThreshold)
            {
                return;
            }

            DraggableScrollDataItem draggable = m_ScrollDataItem as DraggableScrollDataItem;
            // Across the scroll axis a draggable item leaves the scroller; anything else scrolls it.
            if (draggable != null && draggable.IsDraggable && Mathf.Abs(moved.y) > Mathf.Abs(moved.x))
            {
                m_Mode = eMode.DRAGGING;
                m_Controller.OnItemDragStarted(this);
            }
            else
            {
                m_Mode = eMode.SCROLLING;
                m_Controller.OnItemContainerTouch(this, eTouchState.CANCEL);
                m_Controller.OnItemScrollStarted(evt);
                return;
            }
        }

        if (m_Mode == eMode.DRAGGING)
        {
            transform.position = new Vector3(m_CurrentTouchedPosition.x, m_CurrentTouchedPosition.y, transform.position.z);
            m_Controller.OnItemContainerTouch(this, eTouchState.DRAG);
        }
        else if (m_Mode == eMode.SCROLLING)
        {
            m_Controller.OnItemScrollMoved(evt);
        }
    }

    public override void OnTouchEnded(TouchEvent evt)
    {
        eMode mode = m_Mode;
        m_Mode = eMode.NONE;

        if (m_Controller == null)
        {
            return;
        }

        UpdateTouchedPosition(evt);

        switch (mode)
        {
            case eMode.PRESSED:
                m_Controller.OnItemContainerTouch(this, eTouchState.TAP);
                break;
            case eMode.DRAGGING:
                m_Controller.OnItemContainerTouch(this, eTouchState.DROP);
                m_Controller.OnItemDragEnded(this);
                break;
            case eMode.SCROLLING:
                m_Controller.OnItemScrollEnded(evt);
                break;
        }
    }
    #endregion

    #region Private Methods
    private void UpdateTouchedPosition(TouchEvent evt)
    {
        Camera touchCamera = m_Controller != null ? m_Controller.TouchCamera : null;

        if (touchCamera != null)
        {
            float depth = touchCamera.WorldToScreenPoint(transform.position).z;
            m_CurrentTouchedPosition = touchCamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, depth));
        }
    }
    #endregion
}
