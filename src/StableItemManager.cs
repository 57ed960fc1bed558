using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// This class works as the perfect child for the Draggable Scroll Items, such as Costume Manager, Dragon
/// Manager, etc. We deal with the ownership of their containers here, the scroll data for the objects and
/// starting touches.
/// </summary>
public class StableItemManager : ItemManager
{
	public const string ITEM_PURCHASE_POPUP = "GO_TO_ITEM_PURCHASE";
	public const string FLOW_PARAMETER_SCREENSHOT = "SCREENSHOT";
	public const string CAN_BUY_AN_ITEM = "Can_Buy";
	public const string CANNOT_BUY_AN_ITEM = "Cannot_Buy";

	/// <summary>
	/// Take screenshot of the current state of the game and pass it through
	/// to the item purchase popup. Only doing this because that class needs
	/// it detached from the current UIManger so it can get killed from the
	/// current scene.
	/// </summary>
	[SerializeField]
	protected CameraScreenshot m_Screenshot = null;

	/// <summary>
	/// The corresponding character id to the type (castle or dragon) of StableItemManager.
	/// We have to do this because everything on the shop is character specific for now.
	/// </summary>
	protected eCharacterId m_Character;

	#region SFX
	/// <summary>
	/// This audio source is used here configurable to just this amount of items.
	/// </summary>
	[Header("SFX")]
	[SerializeField]
	protected AudioClip m_TrayItemUsedSFX = null;
	[SerializeField]
	protected AudioClip m_TrayItemSnapSFX = null;
	#endregion

	#region Accesser Operators
	/// <summary>
	/// Retrieves the latest item used. In our game, costume, dragon and boat only.
	/// </summary>
	public string LastUseItemId
	{
		get
		{
			return m_LastItemUsedId;
		}

		set 
		{
			m_LastItemUsedId = value;
		}
	}
	#endregion

	/// <summary>
	/// Protected string that identifies the last item used by this specific manager.
	/// </summary>
	protected string m_LastItemUsedId;

	/// <summary>
	/// Class variables for the check of whether the item is being dragged for the first time.
	/// </summary>
	protected bool m_CheckFirstDrag = false;

	#region PROTECTED CONSTS
	/// <summary>
	/// The activity for the Stable scene is none because anything that is unlockable on this scene can be used anywhere.
	/// </summary>
	[SerializeField]
	protected ActivityScrollableObject.eActivity m_Activity = ActivityScrollableObject.eActivity.NONE;

	private GameObject m_Item;
	private string m_ItemId = string.Empty;

	private int m_Price;
	#endregion

	/// <summary>
	/// When necessary, this class can be reset to the character we need it to be in the class.
	/// In our case, FTUX happens in another scene.
	/// </summary>
	/// <param name="character">Character this instance should use.</param>
	public virtual void Init(eCharacterId character)
	{
		m_Character = character;
	}

	/// <summary>
	/// If there is any notifications this class should receive, this is the one to do with it.
	/// </summary>
	/// <param name="aSubject">Subject to be notified.</param>
	/// <param name="aArgs">Arguments that will be possible to do anything with this method.</param>
	public override void OnNotify(ISubject aSubject, object aArgs)
	{
		base.OnNotify(aSubject, aArgs);

		if(aArgs is Dictionary<string,object>)
		{
			Dictionary<string,object> aArgsDict = aArgs as Dictionary<string,object>;

			// An unlock reported through this dictionary key is handled like a purchase of the
			// named item.
			if(aArgsDict.ContainsKey("UnlockedTrayItem"))
			{
				OnItemPurchaseNotify(aArgsDict["UnlockedTrayItem"].ToString());
			}
		}
	}

	/// <summary>
	/// This notification is used by the shop highlight tutorial so that
	/// it knows whether the player can actually purchase something in the
	/// current tray
	/// </summary>
	public void CanBuy()
	{
		if(m_ScrollData is StableScrollData)
		{
			// Sends a can-buy or cannot-buy message to observers; scroll data of any other type
			// sends nothing.
			if((m_ScrollData as StableScrollData).CanPurchaseAnItem() == true)
			{
				NotifyObservers(CAN_BUY_AN_ITEM);
			}
			else
			{
				NotifyObservers(CANNOT_BUY_AN_ITEM);
			}
		}
	}

	#region TOUCH MANIPULATIONS
	/// <summary>
	/// On Item touch begin we also scale the item.
	/// </summary>
	/// <param name="itemContainer">The item container api being touched.</param>
	protected override void OnItemTouchBegin(ItemContainer itemContainer)
	{
		StableBaseTrayItem trayData = (StableBaseTrayItem)itemContainer.ScrollDataItem;

		if (trayData != null)
		{
			trayData.OnPressed(true);
		}
	}

	/// <summary>
	/// When the user taps on an item, we detect that the user has taped on a tray item and
	/// play an upbeat sound to celebrate the touch. Each tray item has a reference for their own
	/// game object.
	/// </summary>
	/// <param name="itemContainer">Item that was tapped.</param>
	protected override void OnItemTouchTap(ItemContainer itemContainer)
	{
		//play item sfx. Each item has their own reference for the sfx
		StableBaseTrayItem trayData = (StableBaseTrayItem)itemContainer.ScrollDataItem;
		trayData.OnPressed(false);

		AudioManager.Instance.PlayUISFX(m_TrayItemUsedSFX, true);

		// A tap on a locked item always opens the purchase popup and never changes selection.
		if (trayData.Purchased == false)
		{
			GoToItemPurchasePopup(itemContainer);
		}
		else
		{
			// Selection is toggled before the unlocked-tap hook, so subclasses see the new
			// selection state.
			TryForSelection(trayData);
			OnUnlockedItemTouchTap(itemContainer);
		}
	}

	/// <summary>
	/// The touch has ended on a drag situation, in other words, the user has tried to drag an item.
	/// </summary>
	/// <param name="itemContainer">Item container that is touched.</param>
	protected override void OnItemTouchDrop(ItemContainer itemContainer)
	{
		// Every drop resets the first-drag flag, so the next drag starts its setup again.
		m_CheckFirstDrag = false;
		StableBaseTrayItem trayData = (StableBaseTrayItem)itemContainer.ScrollDataItem;

		// Dropping a locked item also opens the purchase popup.
		if (trayData.Purchased == false)
		{
			GoToItemPurchasePopup(itemContainer);
		}
		else
		{
			OnPurchasedItemDrop(itemContainer);
		}
	}

	/// <summary>
	/// When the item is being dragged, the first drag is handled once until the item is dropped.
	/// </summary>
	/// <param name="itemContainer">Item container that is currently touched.</param>
	protected override void OnItemTouchDrag(ItemContainer itemContainer)
	{
		// Here a drag does nothing after the first drag; subclasses that need movement updates
		// handle them in their overrides.
		if (m_CheckFirstDrag == false)
		{
			OnFirstDrag(itemContainer);
		}
	}

	/// <summary>
	/// When unlocked items' taps are being registered, we store the item id of that item.
	/// We also perform a notification to the notice its interactive.
	/// </summary>
	/// <param name="itemContainer">Item container to be denoted on the notification.</param>
	protected virtual void OnUnlockedItemTouchTap(ItemContainer itemContainer)
	{
		m_LastItemUsedId = itemContainer.m_ItemId;

		NotifyObservers("User_Active_Tap");
	}
	#endregion
	#region ITEM DRAGGING

	/// <summary>
	/// When the item is first dragged, we update the drag notification preference of
	/// the item so we also run all of the proper code for that to happen.
	/// </summary>
	/// <param name="itemContainer">Container of the item being dragged.</param>
	protected virtual void OnFirstDrag(ItemContainer itemContainer)
	{
		AudioManager.Instance.PlaySFX(m_TrayItemSnapSFX);

		// The hard cast throws if the data item is not a stable tray item; the container null
		// check below comes after the first use and so does not guard it.
		StableBaseTrayItem trayData = (StableBaseTrayItem)itemContainer.ScrollDataItem;

		// Set before subclasses finish their own first drag, so this setup runs once per drag.
		m_CheckFirstDrag = true;

		if (itemContainer != null)
		{
			trayData.OnPressed(false);
		}

		NotifyObservers("User_Active_Drag");
	}
	#endregion
	#region ITEM CANCEL
	//---------------------------------------
	// Item Touch Cancel
	//---------------------------------------
	/// <summary>
	/// This item container manager needs to cancel touches when they are being touched and it is cancelled.
	/// </summary>
	/// <param name="itemContainer">Item container that had it's touch cancelled.</param>
	protected override void OnItemTouchCancel(ItemContainer itemContainer)
	{
		var trayDataItem = (StableBaseTrayItem)itemContainer.ScrollDataItem;
		if (trayDataItem != null)
		{
			trayDataItem.OnPressed(false);
		}
	}
	#endregion

	#region SCROLLING
	/// <summary>
	/// Whenever we touch to scroll, we want to finish off the touch for the selected cell.
	/// </summary>
	/// <param name="scrollTouchController">The script that accesses the cell for its touches.</param>
	protected override void OnScrollTouchMove(ScrollTouchController scrollTouchController)
	{
		//when dragging to scroll, we need to cancel the touch of whichever of the trays that are being touched.
		base.OnScrollTouchMove(scrollTouchController);

		// Every item's press scale is reset, because a touch on an item becomes a scroll once the
		// finger moves.
		for (int i = 0; i < m_ScrollData.m_ComponentList.Count; ++i)
		{
			if (m_ScrollData.m_ComponentList[i] is StableBaseTrayItem)
			{
				(m_ScrollData.m_ComponentList[i] as StableBaseTrayItem).OnPressed(false);
			}
		}
		NotifyObservers("User_Active_Drag_Scroller");

	}

	/// <summary>
	/// Whenever we finish scrolling, we send an inactive notification to continue FTUX if needed.
	/// </summary>
	protected override void OnScrollFinished()
	{
		base.OnScrollFinished();

		NotifyObservers("User_Inactive_Scroller");
	}
	#endregion
	#region SELECTION

	/// <summary>
	/// When an item has been unlocked, we send a set of notifications to all things
	/// that need to be notified with the result.
	/// </summary>
	/// <param name="itemContainer">Item container being unlocked.</param>
	protected virtual void OnPurchasedItemDrop(ItemContainer itemContainer)
	{
		TryForSelection((StableBaseTrayItem)itemContainer.ScrollDataItem);

		NotifyObservers("User_Inactive");

		m_LastItemUsedId = itemContainer.m_ItemId;
	}

	/// <summary>
	/// When using this class, youu might want to receive a notification when an item is clicked so that you
	/// can do something based on that.
	/// </summary>
	/// <param name="itemContainer">Item container to be used.</param>
	protected virtual void OnGoingToItemPurchase(StableBaseTrayItem itemContainer) {	}

	/// <summary>
	/// If the item being tried to be selected is already selected, we deselect it and don't pop up the market
	/// window.
	/// 
	/// If the item being selected is also not purchased, we show the market window.
	/// </summary>
	/// <param name="trayData">Data of the item being tryed to select right now.</param>
	protected virtual void TryForSelection(StableBaseTrayItem trayData)
	{
		if (trayData != null)
		{
			trayData.OnPressed(false);
			// A tap toggles the selection; the Selected setter refreshes the visuals at once.
			trayData.Selected = !trayData.Selected;
		}

		// This is read even when trayData is null, which would throw.
		if (trayData.Selected) //denote this item is selected, it will check of now.
		{
			StableDataManager.Instance.SelectItem(trayData.ItemId, m_Activity , trayData.Character);
		}
		else
		{
			// Deselecting also clears the last used id.
			StableDataManager.Instance.DesselectItem(trayData.ItemId, m_Activity , trayData.Character); //else, we deselect for everyone else's selection.
			m_LastItemUsedId = null;
		}

		// All items reload from saved data, so selecting one item also updates others whose saved
		// selection changed.
		CheckItemSelectionStates(m_ScrollData.ComponentList);
	}


	/// <summary>
	/// To increase efficiency, instead of checking all of the selection from persitent data everytime, we only select
	/// the ones that are within our tray here.
	/// </summary>
	/// <param name="items">All of the items by a list referenced type.</param>
	protected virtual void CheckItemSelectionStates(List<ScrollDataItem> items)
	{
		for (int i = 0; i < items.Count; ++i)
		{
			if (items[i] is StableBaseTrayItem)
			{
				(items[i] as StableBaseTrayItem).CheckSelectionState();
			}
		}
	}

	/// <summary>
	/// Deselects the item in tray and in the backend, saved files.
	/// </summary>
	/// <param name="selected">Previously, the selected item that we want to deselect.</param>
	protected virtual void DeselectSelf(StableBaseTrayItem selected)
	{
		if (selected != null)
		{
			// The id is deselected for this manager's character, not for the tray item's own
			// character.
			StableDataManager.Instance.DesselectItem(selected.m_ItemId, m_Activity, m_Character);
			selected.DataStableItem.UnSelectItem();
			selected.Selected = false;
		}
	}
	#endregion

	/// <summary>
	/// When the user touches the scroller to scroll. This is core game functionaliity.
	/// </summary>
	/// <param name="scrollTouchController"></param>
	protected override void OnScrollTouchBegin(ScrollTouchController scrollTouchController)
	{
		// A new touch stops any scroll still moving from earlier.
		if (((ScrollItemController)scrollTouchController.m_ScrollItemController).IsScrolling)
		{
			((ScrollItemController)scrollTouchController.m_ScrollItemController).StopScroll();
		}
	}

	#region ITEM PURCHASING
	/// <summary>
	/// Probably, from FTUX classes we've been notified that the user has decided to purchase something. Thus,
	/// we get the last item used by this so we know everything we did about this item (last game item change, 
	/// character item change, etc).
	/// </summary>
	/// <param name="id">Notified item id that has been purchased.</param>
	protected virtual void OnItemPurchaseNotify(string id)
	{
		// A purchase counts as the latest use of that item.
		m_LastItemUsedId = id;
	}

	/// <summary>
	/// We pass through the purchase popup through here. We should overwrite this method if we want to perform
	/// any other code before the item shows up.
	/// </summary>
	/// <param name="itemContainer">Item container we want to send through the purchase popup.</param>
	private void GoToItemPurchasePopup(ItemContainer itemContainer)
	{
		// The popup fields are cleared first, so a container without a price or asset does not
		// reuse values from an earlier popup.
		m_Item = null;
		m_ItemId = string.Empty;
		m_Price = 0;

		StableBaseTrayItem itemData = (StableBaseTrayItem)itemContainer.ScrollDataItem;

		OnGoingToItemPurchase(itemData);

		// The item is shown as unselected while the popup is open.
		itemData.DataStableItem.UnSelectItem();

		NotifyObservers(eStableFtuxStateId.PURCHASE_ITEM);

		//get params for the item purchase pop up
		if (itemContainer.ScrollDataItem is StableBaseTrayItem)
		{
			m_Price = (itemContainer.ScrollDataItem as StableBaseTrayItem).Price;
			if((itemContainer.ScrollDataItem as StableBaseTrayItem).ItemAsset != null)
			{
				m_Item = ((itemContainer.ScrollDataItem as StableBaseTrayItem).ItemAsset as GameObject);
			}
		}

		m_ItemId = itemContainer.ScrollDataItem.ItemId;
		// Voice-over pauses along with the rest of the game while the popup is shown.
		PauseManager.Instance.VOPausable = false;
		PauseManager.Instance.Pause();

		if(m_Screenshot != null)
		{
			// This manager is hidden before the screenshot is taken, so the tray does not appear
			// in it; it is not activated again here.
			gameObject.SetActive(false);
			m_Screenshot.TakeScreenshot(OnScreenshotTakenInfo);
		}
		else
		{
			// Without a screenshot component, the popup opens at once with a null texture.
			OnScreenshotTakenInfo(null);
		}
	}

	/// <summary>
	/// Called with the screenshot of the current items being worn so we can show that with the purchase popup.
	/// </summary>
	/// <param name="texture">Texture of the current state of the game.</param>
	private void OnScreenshotTakenInfo(Texture texture)
	{
		var paramDict = new Dictionary<string, object>()
		{
			{ FLOW_PARAMETER_SCREENSHOT, texture },
			{ "ACTIVITY", m_Activity },
			{ "ITEM_GAMEOBJECT", m_Item },
			{ "ITEM_ID", m_ItemId },
			{ "PRICE", m_Price }
		};

		// The popup scene is loaded additively, over the current scene, so the game stays loaded
		// underneath.
		FlowManager.Instance.TriggerAction(ITEM_PURCHASE_POPUP, paramDict, null, LoadSceneMode.Additive);
	}
	#endregion
}
