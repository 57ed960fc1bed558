/*
 * Handles decoration stickers for the stable tray. Taps and drags on tray items add, move or
 * remove stickers in the scene through the StickerOnStageManager and StickerGameManager
 * singletons, and observers are told which tutorial state or voice-over applies. Dragging from the
 * tray hides the tray item and shows a temporary DroppedItem clone that follows the touch at
 * ITEM_DRAG_DEPTH until the drop destroys it. Sticker touch is enabled only while the rotation
 * scroller reports DECOR; leaving DECOR disables touch and saves the stickers. Per-session lists
 * limit the character reaction and the description voice-over to once per item id, unless the
 * voice-over is forced.
 */
using System.Collections.Generic;
using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// Handles the behavior of the decoration items on the Stable GUI and the Stickers in the scene.
/// </summary>
public class DecorationItemManager : StableItemManager
{
    /// <summary>
    /// Z given to the dragged clone in both OnFirstDrag and OnItemTouchDrag, so the clone keeps a
    /// fixed depth whatever the z of the touch position.
    /// </summary>
    public const float ITEM_DRAG_DEPTH = -70.0f;
    /// <summary>
    /// Observer argument sent the first time a given sticker id enters the scene during this
    /// manager's lifetime.
    /// </summary>
    public const string NEW_STICKER_IN_SCENE_THIS_SESSION = "NewStickerInSceneThisSession";

    [SerializeField]
    protected Vector3 m_DragFromTrayScale = new Vector3(0.75f, 0.75f, 1f);

    private Vector3 m_TempVector;

    private GameObject m_CurrentDraggedStickerFromTray;
    /// <summary>
    /// Sticker ids already reported as new. The list is never cleared while this object lives.
    /// </summary>
    private List<string> m_NewStickersInTheSceneThisSession = new List<string>();
    /// <summary>
    /// Item ids whose description voice-over has been sent, checked by
    /// PlayDecorativeItemDescriptionVO.
    /// </summary>
    private List<string> m_PlayedDecorativeItemVOs = new List<string>();

    protected override void Awake()
    {
        base.Awake();
        // Subscribes in Awake, so the singleton must exist by then. OnDestroy checks
        // IsInstanceNull before unsubscribing because the singleton may already be gone.
        StickerOnStageManager.Instance.m_OnStickerRemoved += this.DeselectSelf;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (!StickerOnStageManager.IsInstanceNull)
        {
            StickerOnStageManager.Instance.m_OnStickerRemoved -= this.DeselectSelf;
        }
    }

    public override void Init(eCharacterId character)
    {
        base.Init(character);
        (StickerOnStageManager.Instance as DecorationStickerOnStageManager).Init(character);
        StickerOnStageManager.Instance.DisableAllStickersTouch();
    }

    #region Event Handlers

    protected override void OnItemTouchTap(ItemContainer itemContainer)
    {
        // Tapping an item already selected for this activity and character removes its sticker
        // from the stage and returns it to the tray. Any other tap goes to the base class.
        if (StableDataManager.Instance.IsSelected(itemContainer.m_ItemId, this.m_Activity, this.m_Character))
        {
            (StickerOnStageManager.Instance as DecorationStickerOnStageManager).RemoveSticker(itemContainer.m_ItemId);
            this.DeselectSelf(itemContainer.ScrollDataItem as StableBaseTrayItem);
            AudioManager.Instance.PlayUISFX(m_TrayItemUsedSFX, true);
            NotifyObservers(eStableFtuxStateId.ITEM_IN_TRAY);
        }
        else
        {
            base.OnItemTouchTap(itemContainer);
        }
    }

    protected override void OnUnlockedItemTouchTap(ItemContainer itemContainer)
    {
        base.OnUnlockedItemTouchTap(itemContainer);

        StableBaseTrayItem item = (StableBaseTrayItem)itemContainer.ScrollDataItem;
        // Passing false plays the voice-over only if this id has not had it yet, whereas
        // OnGoingToItemPurchase forces it.
        PlayDecorativeItemDescriptionVO(item.ItemId, false);

        NotifyObservers(eStableFtuxStateId.TEACH_ACTIVITY);
        StickerOnStageManager.Instance.AddStickerFromTap(itemContainer.m_ItemId);
        StickerGameManager.Instance.EndStickerTap(itemContainer.gameObject, itemContainer.CurrentTouchedPosition);
        PlayCharacterReaction(itemContainer.m_ItemId);
    }

    protected override void OnPurchasedItemDrop(ItemContainer itemContainer)
    {
        base.OnPurchasedItemDrop(itemContainer);
        // A drop inside the deletion area removes the sticker and deselects its tray item instead
        // of placing it. EndStickerDrag runs in both cases.
        if (!StickerGameManager.Instance.IsInDeletionArea(itemContainer.CurrentTouchedPosition))
        {
            NotifyObservers(eStableFtuxStateId.TEACH_ACTIVITY);
            StickerOnStageManager.Instance.AddStickerDragged(itemContainer);
            PlayCharacterReaction(itemContainer.m_ItemId);
        }
        else
        {
            NotifyObservers(eStableFtuxStateId.ITEM_IN_TRAY);
            StickerOnStageManager.Instance.RemoveSticker(itemContainer.gameObject);
            this.DeselectSelf(itemContainer.ScrollDataItem as StableBaseTrayItem);
        }
        StickerGameManager.Instance.EndStickerDrag(itemContainer.gameObject, itemContainer.CurrentTouchedPosition);
    }

    protected override void OnItemTouchDrag(ItemContainer itemContainer)
    {
        base.OnItemTouchDrag(itemContainer);
        StickerGameManager.Instance.StickerDrag(itemContainer.gameObject, itemContainer.CurrentTouchedPosition);
        // Set only between OnFirstDrag and OnItemTouchDrop. Otherwise the drag is only forwarded
        // to StickerGameManager.
        if (m_CurrentDraggedStickerFromTray != null)
        {
            m_TempVector = itemContainer.CurrentTouchedPosition;
            m_TempVector.z = ITEM_DRAG_DEPTH;
            m_CurrentDraggedStickerFromTray.transform.position = m_TempVector;
        }
    }

    protected override void OnFirstDrag(ItemContainer itemContainer)
    {
        base.OnFirstDrag(itemContainer);
        DroppedItem newDroppedItem = null;
        // The clone is parented under the sticker stage manager, loaded through LoadDropItem with
        // the item id, and moved to the GUI layer.
        m_CurrentDraggedStickerFromTray = new GameObject("TempStickerContainer");

        m_CurrentDraggedStickerFromTray.transform.SetParent((StickerOnStageManager.Instance as DecorationStickerOnStageManager).transform);
        newDroppedItem = m_CurrentDraggedStickerFromTray.AddComponent<DroppedItem>();
        newDroppedItem.LoadDropItem(itemContainer.m_ItemId);
        m_CurrentDraggedStickerFromTray.ChangeLayersRecursively("GUI");

        m_TempVector = itemContainer.CurrentTouchedPosition;
        m_TempVector.z = ITEM_DRAG_DEPTH;
        m_CurrentDraggedStickerFromTray.transform.position = m_TempVector;
        m_CurrentDraggedStickerFromTray.transform.localScale = m_DragFromTrayScale;

        // The tray item is hidden while its clone is being dragged.
        itemContainer.gameObject.SetActive(false);

        StickerGameManager.Instance.BeginStickerDrag();
    }

    protected override void OnItemTouchDrop(ItemContainer itemContainer)
    {
        base.OnItemTouchDrop(itemContainer);
        if (m_CurrentDraggedStickerFromTray != null)
        {
            Destroy(m_CurrentDraggedStickerFromTray);
            // Cleared so that a later drag without OnFirstDrag does not try to move a destroyed
            // object.
            m_CurrentDraggedStickerFromTray = null;
        }
    }

    /// <summary>
    /// Handler for m_OnStickerRemoved. It deselects every tray entry whose id matches under ordinal
    /// string equality; if nothing matches, it does nothing.
    /// </summary>
    protected virtual void DeselectSelf(string itemId)
    {
        foreach (ScrollDataItem item in this.m_ScrollData.ComponentList)
        {
            if (string.Equals(itemId, item.m_ItemId))
            {
                this.DeselectSelf(item as StableBaseTrayItem);
            }
        }
    }
    #endregion

    protected override void OnItemPurchaseNotify(string id)
    {
        base.OnItemPurchaseNotify(id);

        //Check to see if item is selectable and unlocked, now that purchase animation is done for sticker.
        UniqueTrayDataItem colorItem = (UniqueTrayDataItem)this.m_ScrollData.GetScrollDataItemItemByItemId(id);
        // The cast assumes any item found is a UniqueTrayDataItem. A missing id skips selection,
        // but the sticker is still added and the reaction still checked.
        if (colorItem != null)
        {
            this.TryForSelection(colorItem);
        }
        StickerOnStageManager.Instance.AddStickerFromTap(id);
        PlayCharacterReaction(id);
    }

    protected override void OnGoingToItemPurchase(StableBaseTrayItem itemContainer)
    {
        base.OnGoingToItemPurchase(itemContainer);
        PlayDecorativeItemDescriptionVO(itemContainer.ItemId, true);
    }

    #region calls and voice over
    private void PlayCharacterReaction(string aStickerID)
    {
        if (!m_NewStickersInTheSceneThisSession.Contains(aStickerID))
        {
            NotifyObservers(DecorationItemManager.NEW_STICKER_IN_SCENE_THIS_SESSION);
            m_NewStickersInTheSceneThisSession.Add(aStickerID);
        }
    }

    private void PlayDecorativeItemDescriptionVO(string aItemID, bool aForceVO)
    {
        if (this.m_Activity == ActivityScrollableObject.eActivity.DECOR)
        {
            // Plays once per id unless forced. The id is recorded only after the room has been
            // viewed, so items tapped before that can still get the voice-over later.
            if (!this.m_PlayedDecorativeItemVOs.Contains(aItemID) || aForceVO)
            {
                if (SaveManager.Instance.HasViewedRoom)
                {
                    m_PlayedDecorativeItemVOs.Add(aItemID);
                    NotifyObservers(VoiceoverEventHandler.BuildParameters("DECORATIVE_ITEM_DESCRIPTION_VO", aItemID)); ;
                }
            }
        }
    }

    #endregion
    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        base.OnNotify(aSubject, aArgs);
        // Only notifications from the rotation scroller are handled here. Their argument is the
        // eActivity value that OnActivitySelected sends, which the unboxing cast below relies on.
        if (aSubject as ActivityRotationScroller != null)
        {
            DecorationStickerOnStageManager decorationStickerOSM = StickerOnStageManager.Instance as DecorationStickerOnStageManager;

            if ((ActivityScrollableObject.eActivity)aArgs == ActivityScrollableObject.eActivity.DECOR)
            {
                decorationStickerOSM.EnableAllStickersTouch();
                decorationStickerOSM.IsActive = true;
            }
            else if (decorationStickerOSM.IsActive)
            {
                decorationStickerOSM.DisableAllStickersTouch();
                decorationStickerOSM.SaveStickers();
                decorationStickerOSM.IsActive = false;
            }
        }
    }
}
