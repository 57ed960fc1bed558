using UnityEngine;

/// <summary>
/// This parent class for Castle and Dragon tray item is meant to hold info related to the shop for those
/// items, that is: unlocking information (price, checkmark, etc), selection states and other states. It is 
/// supposed to be a GENERIC class, though it does not work like one for Unity inspector.
/// 
/// This one's child would be: Costume Tray Item, Environment Item, Pet Item...
/// </summary>
public class StableBaseTrayItem : DraggableScrollDataItem
{
	/// <summary>
	/// This component holds real information for the stable item in our game such as where the sounds are
	/// located, were the animations are to be played and easy access to components to make sure our items
	/// work as we want them to.
	/// </summary>
	[SerializeField]
	protected StableItem m_StableItem = null;

	#region REFERENCES
	/// <summary>
	/// Reference for the item asset prefab that will be instantiated when
	/// this item is dropped inside of the scene so that the real asset is
	/// existent and can animate.
	/// 
	/// In the inspector, this will be assigned linking to the prefab.
	/// </summary>
	[SerializeField]
	protected GameObject m_ItemAsset = null;
	#endregion
	
	/// <summary>
	/// Specifies whether or not the item has been purchased yet. 
	/// If the item has been purchased, we don't show the ember sigil.
	/// </summary>
	protected bool m_IsPurchased = false;
	
	/// <summary>
	/// Whether or not the item is being wore, selected. Updates selection automatically for
	/// the items so you don't have to do anything else other than making this variable different
	/// somewhere else.
	/// </summary>
	protected bool m_Selected = false;

	/// <summary>
	/// The price of the item is just a variable inside of this data item.
	/// </summary>
	protected int m_Price = 0;

	#region ACTIONS
	/// <summary>
	/// Action called whenever the currency for a user was enough and the item was unlocked.
	/// </summary>
	public delegate void OnItemUnlocked(string itemId);
	/// <summary>
	/// Holds the unlock subscribers; it is null until the first one is added.
	/// </summary>
	protected OnItemUnlocked m_OnItemUnlocked = null;

	/// <summary>
	/// Sucessions in having an OnItemUnlock all we need to do is: add
	/// an action to this item.
	/// </summary>
	/// <param name="onItemUnlocked">Action triggered when an OnItemUnlocked event happens.</param>
	public event OnItemUnlocked OnItemUnlockedCallback
	{
		add
		{
			m_OnItemUnlocked += value;
		}
		remove
		{
			m_OnItemUnlocked -= value;
		}
	}
	#endregion

	#region CONFIG DATA
	/// <summary>
	/// The activity that this item belongs to so we can track the unlocked states better.
	/// </summary>
	protected ActivityScrollableObject.eActivity m_Activity = ActivityScrollableObject.eActivity.NONE;

	/// <summary>
	/// The character that this item belongs to so we can track the unlocked states better.
	/// </summary>
	protected eCharacterId m_CharacterId = eCharacterId.THORN;

	/// <summary>
	/// The scale applied to the item while it is being pressed.
	/// </summary>
	protected Vector3 m_PressedScale = new Vector3(0.9f, 0.9f, 1.0f);
	#endregion

	#region GETTERS/SETTERS
	/// <summary>
	/// The StableItem controls the animation and itself is included here so it's easier to access everything
	/// in one script only.
	/// </summary>
	public StableItem DataStableItem
	{
		set
		{
			m_StableItem = value;
		}

		get
		{
			return m_StableItem;
		}
	}

	/// <summary>
	/// Whether or not the item is being wore.
	/// </summary>
	public bool Selected
	{
		set
		{
			m_Selected = value;

			//Whenever the item is being selected, we need to update for the selection to go through.
			OnSelection();	
		}

		get
		{
			return m_Selected;
		}
	}

	/// <summary>
	/// You can check whether or not the item has been purchased.
	/// </summary>
	public bool Purchased
	{
		get
		{
			return m_IsPurchased;
		}
	}

	/// <summary>
	/// Because this item will be instantiated when dropped, the asset is also stored here.
	/// </summary>
	public GameObject ItemAsset
	{
		set
		{
			m_ItemAsset = value;
		}
		get
		{
			return m_ItemAsset;
		}
	}

	/// <summary>
	/// Returns the price to be shown in the purchase popup. Unnecessary to be
	/// used by the children.
	/// </summary>
	public int Price
	{
		get
		{
			return m_Price;
		}
	}

	/// <summary>
	/// Returns the character this item belongs to.
	/// </summary>
	public eCharacterId Character
	{
		get
		{
			return m_CharacterId;
		}
	}	
	#endregion

	#region INITIALIZE
	/// <summary>
	/// Each tray item can have a different activity and for that one, have different unlocked states for than one character. In
	/// initilization, we initialize the default values (not overrideable) for these states, characters and activities.
	/// </summary>
	/// <param name="activity">Activity this item belongs to: castle or dragon</param>
	/// <param name="character">Character this item belongs to.</param>
	public virtual void Initialize(ActivityScrollableObject.eActivity activity, eCharacterId character)
	{
		m_Activity = activity;
		m_CharacterId = character;

		SetEmberCost();
		CheckSelectionState();

		if (m_IsPurchased == false)
		{
			// Locked items cannot be dragged; this flag is never set back to true here once the
			// item is purchased.
			m_IsDraggable = false;
		}
	}

	/// <summary>
	/// We allow a item to be refreshed in-game, that means, that if at anypoint while in
	/// the game we unlock and item, we can show the item tray with their unlocked states.
	/// </summary>
	public virtual void RefreshItem()
	{
		// A refresh reacts only to a change in saved purchase state: a new purchase runs the
		// unlock, a lost purchase shows the price again and clears selection, and otherwise only
		// the selection is reloaded.
		if (StableDataManager.Instance.IsPurchased(m_ItemId,m_Activity) && m_IsPurchased == false)
		{
			UnlockItem();
		}
		else if (!StableDataManager.Instance.IsPurchased(m_ItemId,m_Activity) && m_IsPurchased == true)
		{
			// SetEmberCost rereads the purchase state, so m_IsPurchased becomes false again here.
			SetEmberCost();
			m_StableItem.UnSelectItem();
		}
		else
		{
			CheckSelectionState();
		}
	}

	#endregion

	/// <summary>
	/// Each item can have a different selection state and is checked here. In our game, the selection state on the inventory
	/// is used for every other place were these items are shown.
	/// </summary>
	public virtual void CheckSelectionState()
	{
		// The selection is read from saved data for this item, activity and character, so the same
		// choice is shown wherever the item appears.
		m_Selected = StableDataManager.Instance.IsSelected(m_ItemId, m_Activity, m_CharacterId);
		OnSelection();
	}
	
	/// <summary>
	/// When unlocking the item here, we update the ember amount on it (probably to be nothing) and make it concave since it
	/// is already bought.
	/// </summary>
	public virtual void UnlockItem()
	{
		// Purchased is set before the sequence and the callbacks run, so subscribers already see
		// the item as bought.
		m_IsPurchased = true;
		m_StableItem.UnlockSequence();

		// If we have any observer and we make the item unlocked, notify about it.
		if (m_OnItemUnlocked != null)
		{
			m_OnItemUnlocked(m_ItemId);
		}
	}

	/// <summary>
	/// Whenever the item is pressed, we run some animation to show that happening.
	/// </summary>
	/// <param name="down">Whether or not the button is being pressed or unpressed.</param>
	public void OnPressed(bool down)
	{
		// Releasing always resets to unit scale, not to any earlier scale.
		m_StableItem.transform.localScale = down ? m_PressedScale : Vector3.one;
	}
	
	/// <summary>
	/// Update the ember cost based on whether or not this item can be purchased.
	/// </summary>
	protected virtual void SetEmberCost()
	{
		// Without a stable item there is nothing to show the price on, so the item counts as
		// purchased and its price stays unchanged.
		if(m_StableItem != null)
		{
			m_Price = StableDataManager.Instance.GetPrice(ItemId);
			// The purchase state is rewritten from saved data on every cost update, so a purchase
			// changed outside this class shows up on the next refresh.
			m_IsPurchased = StableDataManager.Instance.IsPurchased(ItemId, m_Activity);
			m_StableItem.SetEmberAmount(m_IsPurchased, m_Price);
		}
		else
		{
			m_IsPurchased = true;
		}
	}

	/// <summary>
	/// On any related selection we need to update the appearance of the items.
	/// </summary>
	protected virtual void OnSelection()
	{
		// Throws if no stable item has been assigned.
		if (m_Selected)
		{
			m_StableItem.ItemSelectedPurchased();
		}
		else
		{
			m_StableItem.UnSelectItem();
		}
	}
}
