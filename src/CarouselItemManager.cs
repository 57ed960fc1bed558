/*
 * Drives the character carousel's reactions to scroller input: a tap scrolls to the tapped item,
 * scroll starts and drags push every character back, and a snap brings the snapped character
 * forward and records it as the last selected one. Each override calls its base handler first and
 * then broadcasts an eScrollerNotification to observers, such as CarouselScrollItemController. The
 * last-selected character is static, so it outlives manager instances, and the controller snaps to
 * it when the carousel opens.
 */
using UnityEngine;
using TelraTia.Extensions;
using JalriZa.Extensions;

public class CarouselItemManager : ItemManager
{
    public enum eScrollerNotification
    {
        SCROLL_TOUCH_MOVE,      // Send when user touches and move the scroller
        SCROLL_STARTED,         // Send whent the user taps on an item and the scroll starts
        SCROLL_TOUCH_END,       // Send when the user stops touching the screen
        SNAPPED,                // Send when the scroller snaps at a destination
        SCROLL_FINISHED,        // Send when the scroller ends its scrolling
    }

    /// <summary>
    /// Null means no character has been chosen yet; the getter fills it in lazily.
    /// </summary>
    private static eCharacterId m_LastSelectedCharater = null;

    public static eCharacterId LastSelectedCharater
    {
        // Falls back to the first character in eCharacterId.ALL order that is not locked, and to
        // LILY if every character is locked. Setting null makes the next read repeat this search.
        get
        {
            if (m_LastSelectedCharater == null)
            {
                foreach (var character in eCharacterId.ALL)
                {
                    if (!character.IsItemLocked())
                    {
                        m_LastSelectedCharater = character;
                        break;
                    }
                }
            }

            if (m_LastSelectedCharater == null)
                m_LastSelectedCharater = eCharacterId.LILY;

            return (eCharacterId)m_LastSelectedCharater;
        }
        set
        {
            m_LastSelectedCharater = value;
        }
    }

    /// <summary>
    /// Scroll speed passed to ScrollTo for tap-driven scrolls.
    /// </summary>
    private const float SCROLL_TO_SPEED = 1000;

    [SerializeField]
    private ScrollItemController m_ScrollItemController;
    
    protected override void OnItemTouchTap(ItemContainer itemContainer)
    {
        base.OnItemTouchTap(itemContainer);

        // If the item clicked is already selected, scroll back to center
        if (itemContainer.ScrollDataItem.ItemId == m_ScrollItemController.GetSelectedComponent().ItemId)
        {
            // Tapping the already selected item only scrolls when it is off the center point. No
            // SCROLL_STARTED is sent in that case, because the selection does not change.
            if (m_ScrollItemController.CenterPoint != null && itemContainer.transform.position != m_ScrollItemController.CenterPoint.position)
                m_ScrollItemController.ScrollTo(SCROLL_TO_SPEED, itemContainer.ScrollDataItem.ItemId);
        }
        else
        {
            // A different item was tapped, so observers learn that a new selection scroll has
            // begun.
            m_ScrollItemController.ScrollTo(SCROLL_TO_SPEED, itemContainer.ScrollDataItem.ItemId);
            NotifyObservers(eScrollerNotification.SCROLL_STARTED);
        }
    }

    protected override void OnItemSnap(ScrollDataItem dataItem)
    {
        base.OnItemSnap(dataItem);

        LockableCarouselScrollDataItem itemToMove = dataItem as LockableCarouselScrollDataItem;
        if (itemToMove != null)
        {
            if (itemToMove.CharacterId != m_LastSelectedCharater)
            {
                itemToMove.ResetNamePlayed();
                itemToMove.MoveForward(false, true);
            }
            else
                itemToMove.MoveForward(false, false);
        }
        
        // The snapped item's asset id is converted back into a character and becomes the new last
        // selection.
        LastSelectedCharater = (eCharacterId)dataItem.ItemId.AssetNameToEnum();
        NotifyObservers(eScrollerNotification.SNAPPED);
    }

    protected override void OnScrollStarted(ScrollDataItem dataItem)
    {
        base.OnScrollStarted(dataItem);
        MoveCharactersBack();
    }

    protected override void OnScrollTouchMove(ScrollTouchController scrollTouchController)
    {
        base.OnScrollTouchMove(scrollTouchController);
        MoveCharactersBack();
        NotifyObservers(eScrollerNotification.SCROLL_TOUCH_MOVE);
    }

    protected override void OnScrollTouchEnd(ScrollTouchController scrollTouchController)
    {
        base.OnScrollTouchEnd(scrollTouchController);
        NotifyObservers(eScrollerNotification.SCROLL_TOUCH_END);
    }

    protected override void OnScrollFinished()
    {
        base.OnScrollFinished();
        NotifyObservers(eScrollerNotification.SCROLL_FINISHED);
    }

    /// <summary>
    /// Called on scroll start and on every touch move, so no character stays forward while the
    /// carousel is in motion.
    /// </summary>
    private void MoveCharactersBack()
    {
        foreach (CarouselScrollDataItem component in m_ScrollData.ComponentList)
        {
            component.MoveBackward();
        }
    }
}
