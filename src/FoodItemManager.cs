using UnityEngine;

public class FoodItemManager : StableItemManager
{
	/// <summary>
	/// The reference for the food controller which is a direct reference
	/// in the game.
	/// </summary>
	[Header("Food Controller")]
	[SerializeField]
	protected FoodGameController m_FoodController = null;

	/// <summary>
	/// The position of where the food should spawn by default, which would be in a plate.
	/// This makes sure that although food is draggable, in this game, it should come back to
	/// its default place.
	/// </summary>
	[Header("Default Location to Spawn Food")]
	[SerializeField]
	protected Transform m_FoodDefaultLocation = null;

	//-------------------------------------
	//
	//	Telemetry
	//
	//-------------------------------------
	private const string TELEMETRY_SELECTED_FOOD = "selected_food";

	/// <summary>
	/// When being notified by some subject, we deal with the notifications.
	/// </summary>
	/// <param name="aSubject">The subject notifying us.</param>
	/// <param name="aArgs">Any args the subject provides and we need to do something about.</param>
	public override void OnNotify(ISubject aSubject, object aArgs)
	{
		// Only tray scroll controllers can ask to clear the food, and only with the exact
		// "RemoveGameItems" string; any other subject or argument falls through to the base
		// handling.
		if (aSubject is StableScrollItemController)
		{
			if (aArgs is string)
			{
				var aArgsString = (aArgs as string);

				if (aArgsString.CompareTo("RemoveGameItems") == 0)
				{
					m_FoodController.RemoveCurrentItem();
				}
			}
		}

		// The base call runs after the food removal, so the unlocked-item dictionary check in the
		// base class still sees every notification.
		base.OnNotify(aSubject, aArgs);
	}

	/// <summary>
	/// When the item is unlocked, the code checks whether there is any need for the food being bounced to the plate.
	/// If there's no food being dragged and the touched food is not the same as the current one, the touched food
	/// is bounced to the plate. 
	/// </summary>
	/// <param name="itemContainer">The item to be checked with the current one</param>
	protected override void OnUnlockedItemTouchTap(ItemContainer itemContainer)
	{
		// The base tap handling runs first, so the last used id and the active tap notification
		// are recorded before the food controller changes.
		base.OnUnlockedItemTouchTap(itemContainer);

		var foodTrayDataItem = (FoodTrayDataItem)itemContainer.ScrollDataItem;
		var foodItem = itemContainer.GetComponentInChildren<StableItem>();

		// The hard cast throws if the data item is not food, so this null check only covers an
		// empty data slot or an unassigned controller.
		if (foodTrayDataItem != null && m_FoodController != null)
		{
			// Tapping a different food puts it on the plate without a drag; tapping the food
			// already on the plate takes it off and sends the tutorial back to the item-in-tray
			// state.
			if (string.Compare(m_FoodController.CurrentItemId,foodTrayDataItem.ItemId) != 0)
			{
				m_FoodController.NewItem(foodItem.Item,foodTrayDataItem,false);
			}
			else
			{
				m_FoodController.RemoveCurrentItem();

				NotifyObservers(eStableFtuxStateId.ITEM_IN_TRAY);
			}
		}
	}
	
	protected override void OnItemTouchDrag(ItemContainer itemContainer)
	{
		if (m_FoodController != null)
		{
			// Touch movement is forwarded only once the first drag has created an item on the
			// controller; before that there is nothing to move.
			if (m_FoodController.HasItem)
			{
				m_FoodController.OnItemTouchMoved(CameraManager.Instance.GUICamera.WorldToScreenPoint(itemContainer.CurrentTouchedPosition));
			}
		}

		// The base drag runs after forwarding, so the first drag is handled on the first drag
		// event, and later events only move the item.
		base.OnItemTouchDrag(itemContainer);
	}

	/// <summary>
	/// When the food is first dragged, we need to remove the current item from the plate if there is one and
	/// create a new instance of the item to be dragged.
	/// 
	/// If the item is not purchased, there's no need for any more code to happen for it to be bounced to the plate, so
	/// the method is exited.
	/// </summary>
	/// <param name="itemContainer"></param>
	protected override void OnFirstDrag(ItemContainer itemContainer)
	{
		// The base first drag sets the first-drag flag, which keeps this setup from running again
		// until the drop clears it.
		base.OnFirstDrag(itemContainer);

		var foodTrayDataItem = (FoodTrayDataItem)itemContainer.ScrollDataItem;

		if (foodTrayDataItem != null && m_FoodController != null)
		{
			// A locked food clears the plate and is not spawned; the drop that follows opens the
			// purchase popup instead.
			if (!foodTrayDataItem.Purchased)
			{
				m_FoodController.RemoveCurrentItem();
				return;
			}

			var foodItem = itemContainer.GetComponentInChildren<StableItem>();
			// The tray container is hidden while the spawned copy follows the finger, so the same
			// food is not shown twice.
			itemContainer.gameObject.SetActive(false);
			m_FoodController.NewItem(foodItem.Item,foodTrayDataItem,true);
			m_FoodController.OnItemTouchBegin( CameraManager.Instance.GUICamera.WorldToScreenPoint(itemContainer.CurrentTouchedPosition));
		}
	}


	/// <summary>
	/// When the item is dropped and it is new on the plate, the touch ends for the food controller.
	/// </summary>
	/// <param name="itemContainer"></param>
	protected override void OnPurchasedItemDrop(ItemContainer itemContainer)
	{
		//no other conditions to select any item, simply drop whatever this
		//item currently is.
		m_FoodController.OnItemTouchEnded(CameraManager.Instance.GUICamera.WorldToScreenPoint(itemContainer.CurrentTouchedPosition),true);
		// The dragged container is destroyed once the controller owns the dropped food; the base
		// drop, which would toggle selection, is not called.
		Destroy(itemContainer.gameObject);

	}

	/// <summary>
	/// Always select the food if its purchased. The reason for that is changing on the plate needs
	/// to always get unlocked
	/// </summary>
	/// <param name="trayData"></param>
	protected override void TryForSelection(StableBaseTrayItem trayData)
	{
		if (trayData != null)
		{
			// Unlike the base class, selection is never toggled here; the press scale is reset and
			// states are reloaded from saved data, so a food stays selected.
			trayData.OnPressed(false);
		}

		CheckItemSelectionStates(m_ScrollData.ComponentList);
	}


	/// <summary>
	/// Notify from the item manager class that someone decided to purchase and item. When that event
	/// is happening, instantiate the item and bounces it to the plate.
	/// </summary>
	/// <param name="id">The id of the item.</param>
	protected override void OnItemPurchaseNotify(string id)
	{
		base.OnItemPurchaseNotify(id);

		// The hard cast throws if the id belongs to a non-food data item; an unknown id gives null
		// and nothing is spawned.
		var foodTrayDataItem = (FoodTrayDataItem)m_ScrollData.GetScrollDataItemItemByItemId(id);

		if (foodTrayDataItem != null)
		{
			// A newly bought food is put on the plate straight away, as a tap would, rather than
			// being dragged.
			m_FoodController.NewItem(foodTrayDataItem.DataStableItem.Item,foodTrayDataItem,false);
		}
	}
}
