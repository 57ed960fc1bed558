using UnityEngine;

public class FoodTrayDataItem : StableBaseTrayItem
{
	/// <summary>
	/// Value that represents the food id
	/// </summary>
	[TypeSafeEnum(typeof(eFoodId))]
	[SerializeField]
	protected string m_FoodId = eFoodId.APPLE;

	/// <summary>
	/// Value that represents the quantity of this food in the inventory.
	/// </summary>
	private int m_Quantity = 0;

	#region CONFIG VALUES
	/// <summary>
	/// Configuration key and default value for the amount of hunger this food replenishes.
	/// </summary>
	private const string REPLENSIH_KEY = "{0}_ReplensihValue";
	/// <summary>
	/// Used when the configuration has no value for this food's replenish key.
	/// </summary>
	private const float REPLENSIH_DEFAULT_VALUE = 0.5f;
	
	/// <summary>
	/// Value that represents the amount of hunger satisfied by eating the food in the inventory.
	/// </summary>
	private float m_ReplenishAmount = 0;
	#endregion

	/// <summary>
	/// The item id of this tray item is the food id.
	/// </summary>
	protected void Awake()
	{
		// The item id has to be set in Awake, before Initialize, because the price, purchase,
		// quantity and replenish lookups all use it.
		m_ItemId = m_FoodId;
	}

	/// <summary>
	/// Sets the necessary values, checks if it's owned one or multiple times by the child and none
	/// of the values are overrideable by the child.
	/// </summary>
	/// <param name="activity">Activity with food the tray item belongs to.</param>
	/// <param name="character">Character the tray item belongs to.</param>
	public override void Initialize(ActivityScrollableObject.eActivity activity, eCharacterId character)
	{
		base.Initialize(activity, character);
		// Quantity is read before the replenish amount and after the base call, which has already
		// set the price and purchase state.
		CheckQuantityOwned();
		SetReplenishAmount();
	}


	/// <summary>
	/// When the item is being refreshed, we check if we've lost or gained any more this
	/// foods and either update ember amount or update the selection state.
	/// </summary>
	public override void RefreshItem()
	{
		// Quantity is refreshed before the base refresh so the selection callbacks see the current
		// count; the ember cost is then reapplied, overriding any selection visuals.
		CheckQuantityOwned();
		base.RefreshItem();
		SetEmberCost();
	}

	#region GETTERS/SETTERS
	/// <summary>
	/// A hungry character should replenish this amount when eating this food.
	/// </summary>
	public float ReplenishValue
	{
		get
		{
			return m_ReplenishAmount;
		}
	}
	#endregion

	#region EVENTS
	/// <summary>
	/// When this food is on the scene, depending on the quantity of food we've purchased,
	/// the food item itself should tell us that this is the last food.
	/// 
	/// Or to make the food draggable again.
	/// </summary>
	public void OnItemInScene()
	{
		// Exactly one owned item dims the tray item; zero or several restore full opacity.
		if (m_Quantity == 1)
		{
			(m_StableItem as FoodStableItem).OnLastItem();
		}
		else 
		{
			m_StableItem.ChangeContainerAlpha(1);
		}
	}
	#endregion

	/// <summary>
	/// Quantity of food is not provided by us in any other class, so we get the quantity in the inventory.
	/// </summary>
	private void CheckQuantityOwned()
	{
		m_Quantity = StableDataManager.Instance.FoodItemQuantityOwned(ItemId);
	}

	/// <summary>
	/// Configurable value for how much a well fed character should raise their hunger status when eating this food item.
	/// </summary>
	private void SetReplenishAmount()
	{
		// The key is built from the item id, e.g. "APPLE_ReplensihValue"; the key spelling has to
		// match the configuration data.
		m_ReplenishAmount = ConfigurationManager.Instance.GetFloatValue(string.Format(REPLENSIH_KEY,m_ItemId),REPLENSIH_DEFAULT_VALUE);
	}

	/// <summary>
	/// Any food is selectable because the food HAS to be selected always.
	/// </summary>
	protected override void OnSelection()
	{
		// Foods always refresh cost and full opacity here instead of using the base
		// selected/unselected visuals, so they never show as selected.
		SetEmberCost();
		CheckQuantityOwned();
		m_StableItem.ChangeContainerAlpha(1);
	}	
}
