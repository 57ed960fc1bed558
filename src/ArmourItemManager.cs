using JalriZa;
using UnityEngine;

/// <summary>
/// Class to manage items in an Armour tray
/// </summary>
public class ArmourItemManager : StableItemManager
{
	/// <summary>
	/// The audio clip to play when a piece of armour is equipped
	/// </summary>
	[SerializeField]
	protected AudioClip m_ArmorEquiped = null;

	/// <summary>
	/// Called after item is dropped onto C.Y.
	/// </summary>
	/// <param name="itemContainer">Itemcontainer with dynamically generated object.</param>
	protected override void OnPurchasedItemDrop(ItemContainer itemContainer)
	{
		base.OnPurchasedItemDrop(itemContainer);
		AudioManager.Instance.PlaySFX(m_ArmorEquiped);
	}

	/// <summary>
	/// Callback for when an item purchase is notified
	/// </summary>
	/// <param name="id">Id of the item being purchased</param>
	protected override void OnItemPurchaseNotify(string id)
	{
		// The base handling runs first, then the equip sound, then the telemetry log of the
		// purchased id.
		base.OnItemPurchaseNotify(id);
		AudioManager.Instance.PlaySFX(m_ArmorEquiped);
		Telemetry.ArmorSelection_Equipped(id);
	}

	/// <summary>
	/// Callback for when a tap occurs on an already unlocked item
	/// </summary>
	/// <param name="itemContainer">Itemcontainer with dynamically generated object.</param>
	protected override void OnUnlockedItemTouchTap(ItemContainer itemContainer)
	{
		base.OnUnlockedItemTouchTap(itemContainer);
		// The cast goes through object first. The null check below covers an item with no data.
		StableBaseTrayItem itemData = (StableBaseTrayItem)(object)itemContainer.ScrollDataItem;
		if (itemData != null)
		{
			// The sound and telemetry fire only when the tap left the item selected, not when it
			// was deselected.
			if (itemData.Selected)
			{
				AudioManager.Instance.PlaySFX(m_ArmorEquiped);
				Telemetry.ArmorSelection_Equipped(itemData.ItemId);
			}
		}
	}
}
