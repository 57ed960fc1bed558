using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scroller along a line: its item containers are laid out around the centre point and show the
/// entries of the scroll data around the current position. The entries can be dragged and flicked,
/// or scrolled to; the item that settles in the centre is the selected one. Touches on the containers
/// and the touch area go to the item manager.
/// </summary>
public class ScrollItemController : BaseItemController
{
    /// <summary>
    /// Below this speed (entries per second) a flick stops and the nearest entry is centred.
    /// </summary>
    private const float MIN_MOMENTUM = 0.5f;
    private const float MAX_MOMENTUM = 20f;

    [Header("Scroll Data")]
    [SerializeField]
    protected ScrollData m_ScrollData;

    [SerializeField]
    protected ItemManager m_ItemManager;

    [Header("Layout")]
    [SerializeField]
    protected List<GameObject> m_ItemContainers = new List<GameObject>();

    [SerializeField]
    protected Transform m_CenterPoint;

    [SerializeField]
    protected float m_ItemSpacing = 150f;

    [SerializeField]
    protected bool m_IsLooping;

    /// <summary>
    /// The container (by index) that shows the current entry, at the centre point; -1 for the middle one.
    /// </summary>
    [SerializeField]
    protected int m_CurrentSlot = -1;

    [Header("Touch")]
    [SerializeField]
    protected ScrollTouchController m_ScrollBehaviour;

    [SerializeField]
    protected DraggableItemContainerManager m_ContainerManager;

    [Header("Motion")]
    [SerializeField]
    protected float m_Deceleration = 10f;

    [SerializeField]
    protected float m_SnapSpeed = 1000f;

    private readonly List<ItemContainer> m_DraggedContainers = new List<ItemContainer>();
    private float m_Position;
    private bool m_IsDragging;
    private bool m_IsAutoScrolling;
    private float m_TargetPosition;
    private float m_ScrollSpeed;
    private float m_Momentum;
    private ScrollDataItem m_ScrollTarget;
    private bool m_HideUnshownItems = true;

    public ScrollData ScrollData
    {
        get { return m_ScrollData; }
    }

    public List<ScrollDataItem> ComponentList
    {
        get { return m_ScrollData != null ? m_ScrollData.ComponentList : new List<ScrollDataItem>(); }
    }

    public List<GameObject> ItemContainers
    {
        get { return m_ItemContainers; }
    }

    public Transform CenterPoint
    {
        get { return m_CenterPoint; }
    }

    public bool IsScrolling
    {
        get { return m_IsAutoScrolling || m_Momentum != 0f; }
    }

    /// <summary>
    /// The index (in ComponentList) of the entry nearest the centre.
    /// </summary>
    public int CurrentDataItemIndex
    {
        get { return ToDataIndex(Mathf.RoundToInt(m_Position)); }
    }

    /// <summary>
    /// The entry the current or last scroll went to.
    /// </summary>
    public ScrollDataItem ScrollTarget
    {
        get { return m_ScrollTarget; }
    }

    /// <summary>
    /// The world direction in which the entries follow each other.
    /// </summary>
    public Vector3 ScrollAxis
    {
        get { return (m_CenterPoint != null ? m_CenterPoint : transform).right; }
    }

    /// <summary>
    /// The camera through which touches on this scroller are seen (the GUI camera for UI layers).
    /// </summary>
    public Camera TouchCamera
    {
        get { return TouchManager.GetCameraForLayer(gameObject.layer); }
    }

    protected override void Awake()
    {
        base.Awake();

        InitializeScrollData();

        if (m_ScrollBehaviour != null && m_ScrollBehaviour.m_ScrollItemController == null)
        {
            m_ScrollBehaviour.m_ScrollItemController = this;
        }

        ConnectItemManager(m_ItemManager);
    }

    protected override void Start()
    {
        base.Start();
        Layout();
    }

    protected override void OnDestroy()
    {
        DisconnectItemManager(m_ItemManager);
        base.OnDestroy();
    }

    protected virtual void Update()
    {
        Step(Time.deltaTime);
        Layout();
    }

    #region Selection

    public ScrollDataItem GetSelectedComponent()
    {
        List<ScrollDataItem> items = ComponentList;
        return items.Count > 0 ? items[CurrentDataItemIndex] : null;
    }

    public int GetItemIndexByScrollDataItem(ScrollDataItem dataItem)
    {
        return ComponentList.IndexOf(dataItem);
    }

    /// <summary>
    /// The index after this one: the first again past the end of a looping scroller, else the last.
    /// </summary>
    public int GetNextDataIndex(int index)
    {
        int count = ComponentList.Count;
        if (count == 0)
        {
            return 0;
        }

        return m_IsLooping ? (index + 1) % count : Mathf.Min(index + 1, count - 1);
    }

    public int GetPreviousDataIndex(int index)
    {
        int count = ComponentList.Count;
        if (count == 0)
        {
            return 0;
        }

        return m_IsLooping ? (index - 1 + count) % count : Mathf.Max(index - 1, 0);
    }

    #endregion Selection

    #region Scrolling

    /// <summary>
    /// Scrolls to the entry with this id at speed (world units per second). On a looping scroller
    /// scrollToClosest takes the nearer way round. Scrolling to the current entry only centres it,
    /// and is announced as a new scroll only with ignoreCurrentIndex.
    /// </summary>
    public void ScrollTo(float speed, string itemId, bool scrollToClosest = true, bool ignoreCurrentIndex = false)
    {
        int index = ComponentList.FindIndex(item => item != null && item.ItemId == itemId);

        if (index < 0)
        {
            Debug.LogWarning(name + ": no item " + itemId + " to scroll to");
            return;
        }

        ScrollToIndex(speed, index, scrollToClosest, ignoreCurrentIndex);
    }

    public void ScrollTo(float speed, int index)
    {
        ScrollToIndex(speed, index, true, false);
    }

    /// <summary>
    /// Places the entry with this id in the centre at once.
    /// </summary>
    public void SnapToItem(string itemId)
    {
        int index = ComponentList.FindIndex(item => item != null && item.ItemId == itemId);

        if (index >= 0)
        {
            StopScroll();
            m_IsDragging = false;
            m_Position = index;
            Layout();
        }
    }

    /// <summary>
    /// Stops a scroll or a flick where it is.
    /// </summary>
    public void StopScroll()
    {
        m_IsAutoScrolling = false;
        m_Momentum = 0f;
    }

    /// <summary>
    /// Stops all motion and touch tracking and centres the nearest entry at once.
    /// </summary>
    public void ResetScrollState()
    {
        StopScroll();
        m_IsDragging = false;

        if (m_ScrollBehaviour != null)
        {
            m_ScrollBehaviour.ResetScrollState();
        }

        m_Position = Mathf.Round(m_Position);
        Layout();
    }

    /// <summary>
    /// Moves the entries with the finger by worldDelta along the scroll axis.
    /// </summary>
    public void Drag(float worldDelta)
    {
        if (ComponentList.Count == 0)
        {
            return;
        }

        StopScroll();
        m_IsDragging = true;
        m_Position -= worldDelta / Spacing;
        ClampPosition();
    }

    /// <summary>
    /// Lets go of the entries moving at worldVelocity; they glide, slow down and centre the nearest one.
    /// </summary>
    public void Release(float worldVelocity)
    {
        m_IsDragging = false;
        m_Momentum = Mathf.Clamp(-worldVelocity / Spacing, -MAX_MOMENTUM, MAX_MOMENTUM);

        if (Mathf.Abs(m_Momentum) < MIN_MOMENTUM)
        {
            m_Momentum = 0f;
            SettleOnNearest();
        }
    }

    /// <summary>
    /// Gives the displayed visuals back to their entries, empties every container and goes back to
    /// the first entry.
    /// </summary>
    public virtual void ClearScrollController()
    {
        ResetScrollState();
        m_Position = 0f;

        foreach (GameObject containerObject in m_ItemContainers)
        {
            ItemContainer container = containerObject != null ? containerObject.GetComponent<ItemContainer>() : null;
            if (container != null)
            {
                ReleaseContainer(container, true);
            }
        }

        m_HideUnshownItems = true;
    }

    private float Spacing
    {
        get { return Mathf.Max(m_ItemSpacing, 0.0001f); }
    }

    private void ScrollToIndex(float speed, int index, bool scrollToClosest, bool ignoreCurrentIndex)
    {
        int count = ComponentList.Count;

        if (index < 0 || index >= count)
        {
            return;
        }

        float target = index;
        if (m_IsLooping)
        {
            // The same entry sits at every whole lap; take the lap nearest the position, or this one.
            float laps = scrollToClosest ? Mathf.Round((m_Position - index) / count) : Mathf.Floor(m_Position / count);
            target = index + laps * count;
        }

        bool isCurrent = index == CurrentDataItemIndex;

        m_IsDragging = false;
        m_Momentum = 0f;
        m_ScrollTarget = ComponentList[index];
        m_TargetPosition = target;
        m_ScrollSpeed = Mathf.Max(speed, 1f) / Spacing;
        m_IsAutoScrolling = true;

        if (!isCurrent || ignoreCurrentIndex)
        {
            NotifyObservers(eNotifyState.SCROLL_STARTED);
        }
    }

    private void SettleOnNearest()
    {
        if (ComponentList.Count == 0)
        {
            return;
        }

        m_TargetPosition = Mathf.Round(m_Position);
        m_ScrollTarget = ComponentList[ToDataIndex((int)m_TargetPosition)];
        m_ScrollSpeed = Mathf.Max(m_SnapSpeed, 1f) / Spacing;
        m_IsAutoScrolling = true;
    }

    private void Step(float deltaTime)
    {
        if (m_IsDragging)
        {
            return;
        }

        if (m_IsAutoScrolling)
        {
            m_Position = Mathf.MoveTowards(m_Position, m_TargetPosition, m_ScrollSpeed * deltaTime);

            if (m_Position == m_TargetPosition)
            {
                m_IsAutoScrolling = false;
                Layout();
                NotifyObservers(eNotifyState.ITEM_SNAPPED);
                NotifyObservers(eNotifyState.SCROLL_FINISHED);
            }
        }
        else if (m_Momentum != 0f)
        {
            m_Position += m_Momentum * deltaTime;
            m_Momentum = Mathf.MoveTowards(m_Momentum, 0f, m_Deceleration * deltaTime);

            if (ClampPosition() || Mathf.Abs(m_Momentum) < MIN_MOMENTUM)
            {
                m_Momentum = 0f;
                SettleOnNearest();
            }
        }
    }

    /// <summary>
    /// Keeps a scroller that does not loop between its first and last entry; true if it had to.
    /// </summary>
    private bool ClampPosition()
    {
        if (m_IsLooping)
        {
            return false;
        }

        float clamped = Mathf.Clamp(m_Position, 0f, Mathf.Max(ComponentList.Count - 1, 0));
        bool wasOutside = clamped != m_Position;
        m_Position = clamped;
        return wasOutside;
    }

    private int ToDataIndex(int position)
    {
        int count = ComponentList.Count;
        if (count == 0)
        {
            return 0;
        }

        return m_IsLooping ? ((position % count) + count) % count : Mathf.Clamp(position, 0, count - 1);
    }

    #endregion Scrolling

    #region Layout

    /// <summary>
    /// Places the containers along the axis around the centre and gives each the entry at its place;
    /// an entry is shown once, in the container nearest the centre.
    /// </summary>
    protected void Layout()
    {
        List<ScrollDataItem> items = ComponentList;
        int count = items.Count;
        int slots = m_ItemContainers.Count;
        int centerSlot = m_CurrentSlot >= 0 && m_CurrentSlot < slots ? m_CurrentSlot : slots / 2;
        int baseIndex = Mathf.FloorToInt(m_Position);
        float fraction = m_Position - baseIndex;
        Vector3 origin = (m_CenterPoint != null ? m_CenterPoint : transform).position;
        Vector3 axis = ScrollAxis;

        List<int> order = new List<int>();
        for (int i = 0; i < slots; i++)
        {
            order.Add(i);
        }
        order.Sort((a, b) => Mathf.Abs(a - centerSlot - fraction).CompareTo(Mathf.Abs(b - centerSlot - fraction)));

        ItemContainer[] containers = new ItemContainer[slots];
        ScrollDataItem[] targets = new ScrollDataItem[slots];
        List<ScrollDataItem> shown = new List<ScrollDataItem>();

        foreach (int slot in order)
        {
            GameObject containerObject = m_ItemContainers[slot];
            ItemContainer container = containerObject != null ? containerObject.GetComponent<ItemContainer>() : null;

            if (container == null || m_DraggedContainers.Contains(container))
            {
                continue;
            }

            containers[slot] = container;
            container.Controller = this;
            containerObject.transform.position = origin + axis * ((slot - centerSlot - fraction) * m_ItemSpacing);

            int index = baseIndex + slot - centerSlot;
            if (count > 0 && m_IsLooping)
            {
                index = ((index % count) + count) % count;
            }

            if (index >= 0 && index < count && items[index] != null && !shown.Contains(items[index]))
            {
                targets[slot] = items[index];
                shown.Add(items[index]);
            }
        }

        for (int slot = 0; slot < slots; slot++)
        {
            if (containers[slot] != null && containers[slot].ScrollDataItem != targets[slot])
            {
                ReleaseContainer(containers[slot], !shown.Contains(containers[slot].ScrollDataItem));
            }
        }

        for (int slot = 0; slot < slots; slot++)
        {
            if (containers[slot] != null && targets[slot] != null && containers[slot].ScrollDataItem == null)
            {
                ShowInContainer(containers[slot], targets[slot]);
            }
        }

        if (m_HideUnshownItems && m_ScrollData != null)
        {
            m_HideUnshownItems = false;

            // Also the entries under the data that it leaves out of its list (an ad pack with no ad).
            List<ScrollDataItem> entries = new List<ScrollDataItem>(items);
            entries.AddRange(m_ScrollData.GetComponentsInChildren<ScrollDataItem>(true));

            foreach (ScrollDataItem item in entries)
            {
                if (item != null && !shown.Contains(item))
                {
                    m_ScrollData.SetComponentVisible(item, false);
                }
            }
        }
    }

    private void ShowInContainer(ItemContainer container, ScrollDataItem item)
    {
        container.ScrollDataItem = item;

        if (item.m_ToBeDisplayed != null)
        {
            item.m_ToBeDisplayed.transform.SetParent(container.transform, false);
            item.m_ToBeDisplayed.transform.localPosition = Vector3.zero;
            container.Item = item.m_ToBeDisplayed;
        }

        if (m_ScrollData != null)
        {
            m_ScrollData.SetComponentVisible(item, true);
        }
    }

    private void ReleaseContainer(ItemContainer container, bool hide)
    {
        ScrollDataItem item = container.ScrollDataItem;

        if (item != null && container.Item != null && container.Item.transform.parent == container.transform)
        {
            container.Item.transform.SetParent(item.transform, false);
        }

        if (item != null && hide && m_ScrollData != null)
        {
            m_ScrollData.SetComponentVisible(item, false);
        }

        container.ScrollDataItem = null;
        container.Item = null;
    }

    #endregion Layout

    #region Touches

    /// <summary>
    /// Sets up the scroll data; the stable's controller does it once it knows the character.
    /// </summary>
    protected virtual void InitializeScrollData()
    {
        if (m_ScrollData != null)
        {
            m_ScrollData.Initialization();
        }
    }

    /// <summary>
    /// Makes the item manager and this controller observe each other.
    /// </summary>
    protected void ConnectItemManager(ItemManager itemManager)
    {
        if (itemManager == null)
        {
            return;
        }

        RegisterObserver(itemManager);
        itemManager.RegisterObserver(this);

        if (itemManager.ScrollData == null)
        {
            itemManager.ScrollData = m_ScrollData;
        }
    }

    protected void DisconnectItemManager(ItemManager itemManager)
    {
        if (itemManager == null)
        {
            return;
        }

        UnregisterObserver(itemManager);
        itemManager.UnregisterObserver(this);
    }

    public void OnItemContainerTouch(ItemContainer container, ItemContainer.eTouchState state)
    {
        if (m_ItemManager != null)
        {
            m_ItemManager.OnItemContainerTouch(container, state);
        }
    }

    public void OnScrollTouch(ScrollTouchController touchController, ScrollTouchController.eTouchState state)
    {
        if (m_ItemManager != null)
        {
            m_ItemManager.OnScrollTouch(touchController, state);
        }
    }

    /// <summary>
    /// A container's item leaves the scroller with the finger: a copy takes its place when there is a
    /// container manager, else its place stays empty until the drop.
    /// </summary>
    public void OnItemDragStarted(ItemContainer container)
    {
        if (m_ContainerManager != null)
        {
            m_ContainerManager.CloneForDrag(container, this);
        }
        else
        {
            m_DraggedContainers.Add(container);
        }
    }

    public void OnItemDragEnded(ItemContainer container)
    {
        if (m_ContainerManager != null)
        {
            m_ContainerManager.EndDrag(container);
        }
        else
        {
            m_DraggedContainers.Remove(container);
        }
    }

    /// <summary>
    /// Puts a copy in the place of a container in the layout.
    /// </summary>
    public void ReplaceContainer(GameObject oldContainer, GameObject newContainer)
    {
        int index = m_ItemContainers.IndexOf(oldContainer);

        if (index >= 0)
        {
            m_ItemContainers[index] = newContainer;
        }
    }

    public void OnItemScrollStarted(TouchEvent evt)
    {
        if (m_ScrollBehaviour != null)
        {
            m_ScrollBehaviour.OnTouchBegan(evt);
        }
    }

    public void OnItemScrollMoved(TouchEvent evt)
    {
        if (m_ScrollBehaviour != null)
        {
            m_ScrollBehaviour.OnTouchMoved(evt);
        }
    }

    public void OnItemScrollEnded(TouchEvent evt)
    {
        if (m_ScrollBehaviour != null)
        {
            m_ScrollBehaviour.OnTouchEnded(evt);
        }
    }

    #endregion Touches
}
