using UnityEngine;

public class StableItemContainerManager : DraggableItemContainerManager
{
	/// <summary>
	/// Overwrote this method because this specific item container needs to also move the item with the cursor.
	/// </summary>
	/// <param name="oldItemContainer">Original item container in the tray.</param>
	/// <param name="newItemContainer">New item container created to be dragged.</param>
	protected override void OnClone(ItemContainer oldItemContainer, ItemContainer newItemContainer)
	{
		// The base clone runs first; the original container then becomes the dragged item and the
		// new container stays in the tray.
		base.OnClone(oldItemContainer, newItemContainer);

		var oldItem = (StableBaseTrayItem)oldItemContainer.ScrollDataItem;

		var stableItem = oldItemContainer.GetComponentInChildren<StableItem>();		

		//Draggable Item container has this - for resizing their colliders.
		if (stableItem != null)
		{
			// The dragged item hides its price and background, gets a collider fitted to its
			// renderers and jumps to the finger.
			stableItem.ItemDragged();
			stableItem.ResizeColliderForSelection();
			stableItem.MoveItemForSelection(oldItemContainer);
		}

		stableItem = newItemContainer.GetComponentInChildren<StableItem>();	
		
		// The copy left in the tray is dimmed; for a purchased item it also shows the check mark.
		if (stableItem != null && oldItem.Purchased)
		{
			stableItem.ItemSelectedPurchased(); //since it's being copied, the copy should not be able to be selected again.
		}
		else
		{
			// Also reached when the new container has no stable item, and the call then throws.
			stableItem.ItemSelectedNotPurchased();
		}

		//The new items inside of a tray need to also be controlled since they can be selected in the future.
		oldItem.DataStableItem = stableItem;
		oldItem.ItemAsset = stableItem.Item;
	}
}
