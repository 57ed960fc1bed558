using UnityEngine;

public class FoodStableItem : StableItem
{
	/// <summary>
	/// Called by the tray data item when the quantity is 1. The item remains opaque
	/// since nothing can be purchased on top of the one that is bought.
	/// </summary>
	public void OnLastItem()
	{
		// With one left, the tray item stays at the selected alpha to show that no more are
		// available.
		ChangeContainerAlpha(m_SelectedAlpha);
	}

	/// <summary>
	/// Whether or not the item has been purchased, food items are supposed to show
	/// their ember cost.
	/// </summary>
	public override void ItemSelectedPurchased()
	{
	}

	/// <summary>
	/// Food items should not have an ember cost when unlock sequence happens.
	/// </summary>
	public override void UnlockSequence()
	{
		// Passing true hides the ember cost and check mark; unlike the base sequence, alpha is
		// left unchanged.
		SetEmberAmount(true,0);
	}
}
