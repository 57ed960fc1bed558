/*
 * Controls the character carousel's scrolling. It snaps to the last selected character on open and
 * scrolls to a requested character with an optional completion callback. After each scroll it
 * enables animations only on the centered item and two neighbours on each side. It listens to
 * CarouselItemManager notifications: a finished scroll runs the pending callback and plays a
 * sound, and a touch drag cancels the callback. The voiceover handler is registered on every item
 * in Initialize and unregistered in OnDestroy.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using TelraTia.Extensions;

public class CarouselScrollItemController : ScrollItemController
{
    [SerializeField]
    protected AudioClip m_ScrollSFX;

    private VoiceoverEventHandler m_voiceEventHandler;
    private Action m_OnScrollCompleted;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_ScrollData != null && m_ScrollData.ComponentList != null)
        {
            // Each item drops the voiceover handler so it stops notifying it after this controller
            // is gone.
            foreach (CarouselScrollDataItem item in m_ScrollData.ComponentList)
            {
                if (item != null)
                    item.UnregisterVoiceoverEventHandler(m_voiceEventHandler);
            }
        }
    }

    public override void ClearScrollController()
    {
        if (m_ScrollBehaviour != null)
            m_ScrollBehaviour.ResetScrollState();

        if (m_ScrollData != null)
        {
            // Displayed objects are re-parented under their data items, and containers lose their
            // item links, which leaves no container pointing at stale items.
            foreach (ScrollDataItem dataItem in m_ScrollData.m_ComponentList)
            {
                if (dataItem != null && dataItem.m_ToBeDisplayed != null)
                    dataItem.m_ToBeDisplayed.transform.parent = dataItem.transform;
            }
        }

        if (m_ItemContainers != null)
        {
            foreach (GameObject itemContainerObj in m_ItemContainers)
            {
                ItemContainer itemContainer = itemContainerObj.GetComponent<ItemContainer>();
                if (itemContainer != null)
                {
                    itemContainer.ScrollDataItem = null;
                    itemContainer.Item = null;
                }
            }
        }
    }

    public void Initialize(VoiceoverEventHandler voEventHandler)
    {
        m_voiceEventHandler = voEventHandler;

        // Default first item to the last selected character.
        SnapToItem(GetLastCharacterItemId());

        // On returning from the info menu or the stable, the selected character is put forward at
        // once without the name voiceover.
        if (FlowManager.Instance.LastActiveViewKey == "INFO_MENU" || FlowManager.Instance.LastActiveViewKey == "STABLE")
        {
            var dataItem = GetSelectedComponent() as CarouselScrollDataItem;
            if (dataItem != null)
                dataItem.MoveForward(true, false);
        }

        foreach (CarouselScrollDataItem dataItem in m_ScrollData.ComponentList)
        {
            dataItem.RegisterVoiceoverEventHandler(m_voiceEventHandler);
        }
            
        // Animations are limited to the items around the starting position.
        EnableHorsesAroundIndex(CurrentDataItemIndex);
    }

    public void OnViewOpened()
    {
        NotifyObservers(BaseItemController.eNotifyState.ITEM_SNAPPED);
    }

    public void StartPayoff()
    {
        foreach (var dataItem in m_ScrollData.ComponentList)
        {
            if (dataItem is CarouselScrollDataItem)
                ((CarouselScrollDataItem)dataItem).StartPayoff();
        }           
    }

    public void UpdateHighScore()
    {
        foreach (var dataItem in m_ScrollData.ComponentList)
        {
            if (dataItem is CarouselScrollDataItem)
                ((CarouselScrollDataItem)dataItem).UpdateHighScore();
        }
    }

    public void ScrollTo(eCharacterId characterId, bool scrollToClosest = true, bool ignoreCurrentIndex = false, bool disableTouches = false, Action onComplete = null)
    {
        // A null character is ignored, and the previous callback is kept.
        if (characterId == null)
            return;

        // Only one callback is pending at a time; a new scroll replaces it.
        m_OnScrollCompleted = onComplete;

        if (disableTouches)
            TouchManager.Instance.IsHandlingTouches = false;

        var assetName = characterId.ToString().EnumToAssetName();
        // Uses the same speed of 1000 as tap-driven scrolls in CarouselItemManager.
        ScrollTo(1000f, assetName, scrollToClosest, ignoreCurrentIndex);
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);
        // Only scroller notifications are handled here; every other argument goes only to the base
        // handler.
        if (args is CarouselItemManager.eScrollerNotification)
        {
            if ((CarouselItemManager.eScrollerNotification)args == CarouselItemManager.eScrollerNotification.SCROLL_FINISHED)
            {
                // Animations are refreshed around the item the scroll ended on.
                EnableHorsesAroundIndex(CurrentDataItemIndex);
                if (m_OnScrollCompleted != null)
                {
                    Action onScrollCompleted = m_OnScrollCompleted;
                    // Cleared before running so the callback fires only once.
                    m_OnScrollCompleted = null;
                    onScrollCompleted();
                }

                AudioManager.Instance.PlaySFX(m_ScrollSFX);
            }
            else if ((CarouselItemManager.eScrollerNotification)args == CarouselItemManager.eScrollerNotification.SCROLL_TOUCH_MOVE)
            {
                // A user drag cancels the pending callback, so it will not run when the drag's
                // scroll finishes.
                m_OnScrollCompleted = null;
            }
        }
    }

    private string GetLastCharacterItemId()
    {
        // Converts the stored character into the asset id format used for carousel items.
        return CarouselItemManager.LastSelectedCharater.ToString().EnumToAssetName();
    }

    private void EnableHorsesAroundIndex(int currentDataIndex)
    {
        // Get index for neighbour items
        int behindIndex     = GetPreviousDataIndex(currentDataIndex);
        // Neighbour indices come from GetPreviousDataIndex and GetNextDataIndex, applied twice on
        // each side.
        int behindBehind    = GetPreviousDataIndex(behindIndex);
        int forwardIndex    = GetNextDataIndex(currentDataIndex);
        int forwardForward  = GetNextDataIndex(forwardIndex);

        // Translate indexes into CarouselScrollDataItems
        CarouselScrollDataItem centered         = m_ScrollData.ComponentList[currentDataIndex] as CarouselScrollDataItem;
        CarouselScrollDataItem backDataItem     = m_ScrollData.ComponentList[behindIndex]      as CarouselScrollDataItem;
        CarouselScrollDataItem backBackDataItem = m_ScrollData.ComponentList[behindBehind]     as CarouselScrollDataItem;
        CarouselScrollDataItem forDataItem      = m_ScrollData.ComponentList[forwardIndex]     as CarouselScrollDataItem;
        CarouselScrollDataItem forForDataItem   = m_ScrollData.ComponentList[forwardForward]   as CarouselScrollDataItem;

        // Go through items and disable fluff if 2 or more positions away
        for (int i = 0; i < m_ScrollData.ComponentList.Count; ++i)
        {
            // Items whose index is below behindBehind or above forwardForward lose their
            // animations. For example, if those indices are 3 and 7, items 0–2 and 8 onward are
            // turned off.
            if (i < behindBehind || i > forwardForward)
                (m_ScrollData.ComponentList[i] as CarouselScrollDataItem).EnableFluff(false);
        }

        // Activate the current and 2 in front / behind it
        centered        .EnableFluff(true);
        // Enabling runs after the disable loop, so these five always end with animations on, even
        // where the loop covered them.
        backDataItem    .EnableFluff(true);
        backBackDataItem.EnableFluff(true);
        forDataItem     .EnableFluff(true);
        forForDataItem  .EnableFluff(true);
    }
}
