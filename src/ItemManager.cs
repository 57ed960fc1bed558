/*
 * Turns scroll notifications and touch states into a set of empty virtual hooks, so a subclass
 * overrides only the ones it needs. Notifications arrive through OnNotify, and the two public
 * touch methods each take a state enum and call the matching hook. Notifications from any other
 * subject, or with any other argument type, reach only the base observer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game side of a scroller: it hears the touches on the item containers and on the touch area,
/// and the scroll events of its controller, and turns them into the On* calls its subclasses handle.
/// </summary>
public class ItemManager : SubjectObserver
{
    [SerializeField]
    protected ScrollData m_ScrollData;

    /// <summary>
    /// Setting this replaces the data assigned in the inspector.
    /// </summary>
    public ScrollData ScrollData
    {
        get { return m_ScrollData; }
        set { m_ScrollData = value; }
    }

    protected override void Awake()
    {
        base.Awake();
        // Runs after base.Awake, so the base observer is set up before the subject list is
        // registered.
        RegisterSubjectsList();
    }

    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        // The base observer sees every notification first, whatever its subject or argument.
        base.OnNotify(aSubject, aArgs);

        // Only an eNotifyState sent by a scroll controller becomes a hook call; any other value,
        // null included, goes no further.
        ScrollItemController controller = aSubject as ScrollItemController;
        if (controller != null && aArgs is BaseItemController.eNotifyState)
        {
            switch ((BaseItemController.eNotifyState)aArgs)
            {
                case BaseItemController.eNotifyState.SCROLL_STARTED:
                    // OnScrollStarted gets the controller's ScrollTarget as it is when the
                    // notification arrives.
                    OnScrollStarted(controller.ScrollTarget);
                    break;
                case BaseItemController.eNotifyState.ITEM_SNAPPED:
                    ScrollDataItem selected = controller.GetSelectedComponent();
                    // A snap with no selected entry calls no hook.
                    if (selected != null)
                    {
                        OnItemSnap(selected);
                    }
                    break;
                case BaseItemController.eNotifyState.SCROLL_FINISHED:
                    OnScrollFinished();
                    break;
            }
        }
    }

    public void OnItemContainerTouch(ItemContainer itemContainer, ItemContainer.eTouchState state)
    {
        // Each known state calls exactly one hook (CANCEL calls OnItemTouchCancel, for example); a
        // state with no case does nothing.
        switch (state)
        {
            case ItemContainer.eTouchState.BEGIN:
                OnItemTouchBegin(itemContainer);
                break;
            case ItemContainer.eTouchState.TAP:
                OnItemTouchTap(itemContainer);
                break;
            case ItemContainer.eTouchState.DRAG:
                OnItemTouchDrag(itemContainer);
                break;
            case ItemContainer.eTouchState.DROP:
                OnItemTouchDrop(itemContainer);
                break;
            case ItemContainer.eTouchState.CANCEL:
                OnItemTouchCancel(itemContainer);
                break;
        }
    }

    public void OnScrollTouch(ScrollTouchController scrollTouchController, ScrollTouchController.eTouchState state)
    {
        // Works like OnItemContainerTouch: BEGIN, MOVE and END each call one hook, and any other
        // state is ignored.
        switch (state)
        {
            case ScrollTouchController.eTouchState.BEGIN:
                OnScrollTouchBegin(scrollTouchController);
                break;
            case ScrollTouchController.eTouchState.MOVE:
                OnScrollTouchMove(scrollTouchController);
                break;
            case ScrollTouchController.eTouchState.END:
                OnScrollTouchEnd(scrollTouchController);
                break;
        }
    }

    /// <summary>
    /// The hooks do nothing by default, so an override needs no base call.
    /// </summary>
    protected virtual void OnItemTouchBegin(ItemContainer itemContainer)
    {
    }

    protected virtual void OnItemTouchTap(ItemContainer itemContainer)
    {
    }

    protected virtual void OnItemTouchDrag(ItemContainer itemContainer)
    {
    }

    protected virtual void OnItemTouchDrop(ItemContainer itemContainer)
    {
    }

    protected virtual void OnItemTouchCancel(ItemContainer itemContainer)
    {
    }

    protected virtual void OnScrollTouchBegin(ScrollTouchController scrollTouchController)
    {
    }

    protected virtual void OnScrollTouchMove(ScrollTouchController scrollTouchController)
    {
    }

    protected virtual void OnScrollTouchEnd(ScrollTouchController scrollTouchController)
    {
    }

    protected virtual void OnScrollStarted(ScrollDataItem dataItem)
    {
    }

    protected virtual void OnItemSnap(ScrollDataItem dataItem)
    {
    }

    protected virtual void OnScrollFinished()
    {
    }
}
