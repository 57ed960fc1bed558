/*
 * Keeps one lazily created instance that owns four activity data objects, for brush, food, armor
 * and decor, plus a table of item prices built from configuration strings. Initialize registers
 * the four save keys with SaveManager, hooks Refresh to the Swrve initialization event and runs
 * Load, which clears the prices and then loads each activity's prices and saved state. Purchase,
 * lock, select and deselect calls are routed by activity to the matching data object. Most of them
 * save all four objects, and select and deselect raise OnDataUpdated. Appetite and per-part
 * cleanliness are stored separately in SaveManager as floats kept between 0 and 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// All Stable activity data other than Fairy and Escort positions can be managed via this class. 
/// It is in charge of saving, loading and modifying variables.
/// </summary>
public class StableDataManager
{
    /// <summary>
    /// The custom accessors forward to m_OnDataUpdate. It is raised after a selection change and
    /// after each appetite or cleanliness change, with the activity and character concerned.
    /// </summary>
    public event Action<ActivityScrollableObject.eActivity, eCharacterId> OnDataUpdated
    {
        add { m_OnDataUpdate += value; }
        remove { m_OnDataUpdate -= value; }
    }
    #region config
    private const string FOOD_CONFIG_KEY = "FOOD_ItemPrices";
    private const string ARMOR_CONFIG_FORMAT ="{0}_ARMOR";
    /// <summary>
    /// Combines character, item name and body part into one armor price key.
    /// </summary>
    private const string ARMOR_PRICE_FORMAT = "{0}_{1}_{2}";
    private const string BRUSH_CONFIG_FORMAT_CHEAP = "BRUSH_Prices_Cheapest";
    private const string BRUSH_CONFIG_FORMAT_LOW ="BRUSH_Prices_Low";
    private const string BRUSH_CONFIG_FORMAT_HIGH ="BRUSH_Prices_High";
    private const string BRUSH_CONFIG_FORMAT_EXPENSIVE= "BRUSH_Prices_Expensive";
    private const string BRUSH_CONFIG_BRUSH_SUFFIX = "_Brushes";
    private const string DECOR_CONFIG_FORMAT = "{0}_DECOR";

    /// <summary>
    /// Splits configuration entries of the form id:price, or id:price:price:price for armor.
    /// </summary>
    private static readonly char[] PRICE_SEPARATOR = new char [] {':'};
    /// <summary>
    /// Order in which the three prices of an armor entry map to body parts.
    /// </summary>
    private static readonly eBodyPartId[] ARMOR_ORDER = new eBodyPartId[]
    {
        eBodyPartId.HEAD,
        eBodyPartId.BODY,
        eBodyPartId.LEGS
    };
    #endregion config

    #region dataKeys
    private const string SAVE_KEY_FOOD = "FoodData";
    private const string SAVE_KEY_ARMOR = "ArmorData";
    private const string SAVE_KEY_BRUSH = "BrushData";
    private const string SAVE_KEY_DECOR = "DecorData";
    private const string APPETITE_CHARACTER_KEY = "{0}_Appetite";
    /// <summary>
    /// The cleanliness key adds the body part, so each character has three cleanliness values and
    /// one appetite value.
    /// </summary>
    private const string CLEANLINESS_CHARACTER_KEY = "{0}_Cleanliness_{1}";

    private const string CLEANLINESS_DEFAULT_AMOUNT = "CleaninessDefaultvalue";
    private const string APPETITE_DEFAULT_AMOUNT = "AppetiteDefaultvalue";

    private const string POST_RUN_CLEANLINESSS_DECREASE_KEY = "PostRunCleanlinessDecrease";
    private const string POST_RUN_APPETITE_DECREASE_KEY = "PostRunAppetiteDecrease";

    private const float POST_RUN_CLEANLINESS_DECREASE_DEFAULT = 0;
    private const float POST_RUN_APPETITE_DECREASE_DEFAULT = 0;

    /// <summary>
    /// IncreaseCleanliness rounds any result above this up to 1.
    /// </summary>
    private const float ROUND_VALUE_CUTOFF = 0.9f;
    /// <summary>
    /// Fixed divisor used when averaging overall cleanliness.
    /// </summary>
    private const float NUMBER_OF_BODY_PARTS = 3;
    /// <summary>
    /// Happiness bounds used by the two Ratio checks.
    /// </summary>
    public const float MIN_METER_SHOWING_PERCENTAGE = 0.1f;
    public const float MAX_METER_SHOWING_PERCENTAGE = 0.98f;

    #endregion dataKeys
    #region amountFillPercentages
    private const float FOOD_BRUSH_HAPPINESS = 100;
    #endregion amountFillPercentages

    private static StableDataManager m_Instance = null;

    private Action<ActivityScrollableObject.eActivity, eCharacterId> m_OnDataUpdate;

    // Activity Data:
    private BrushActivityData m_BrushData;
    private FoodActivityData m_FoodData;
    private ArmorActivityData m_ArmorData;
    private DecorActivityData m_DecorData;

    /// <summary>
    /// Price per item key. The Load...Prices methods fill it with Dictionary.Add, so it must be
    /// cleared before prices are loaded again; otherwise a repeated key throws.
    /// </summary>
    private Dictionary<string, int> m_Prices = new Dictionary<string, int>();

    /// <summary>
    /// Private, so the only instance comes from Instance.
    /// </summary>
    private StableDataManager()
    {
        m_BrushData = new BrushActivityData();
        m_FoodData = new FoodActivityData();
        m_ArmorData = new ArmorActivityData();
        m_DecorData = new DecorActivityData();
    }

    public static StableDataManager Instance
    {
        get
        {
            // The instance is created on first access.
            if (m_Instance == null)
            {
                m_Instance = new StableDataManager();
            }
            
            return m_Instance;
        }
    }

    /// <summary>
    /// Lets callers test for an instance without creating one, as Instance would.
    /// </summary>
    public static bool IsInstanceNull
    {
        get
        {
            return m_Instance == null;
        }
    }

    ~StableDataManager()
    {     
        // On finalization, unhooks Refresh and clears the static field, so a later Instance call
        // builds a fresh manager.
        SwrveComponent.m_OnSwrveInitialized -= Refresh;
        m_BrushData = null;
        m_FoodData = null;
        m_ArmorData = null;
        m_DecorData = null;

        m_Instance = null;

    }

    public void Initialize()
    {
        // The cloud keys are registered before Load reads them.
        SaveManager.Instance.AddCloudKey(SAVE_KEY_BRUSH, true);
        SaveManager.Instance.AddCloudKey(SAVE_KEY_FOOD, true);
        SaveManager.Instance.AddCloudKey(SAVE_KEY_ARMOR, true);
        SaveManager.Instance.AddCloudKey(SAVE_KEY_DECOR, true);    

        SwrveComponent.m_OnSwrveInitialized += Refresh;
        Load();
    }

    public void Reset(bool lockItems)
    {
        // Clears the meters of every character. After this, GetAppetite and GetCleanliness fall
        // back to the configured defaults because the removed keys read back as missing. Purchases
        // are kept unless lockItems is true.
        for (int i = 0; i < eCharacterId.ALL.Count; ++i)
        {
            SaveManager.Instance.Remove(string.Format(APPETITE_CHARACTER_KEY, eCharacterId.ALL[i]));
            SaveManager.Instance.Remove(string.Format(CLEANLINESS_CHARACTER_KEY, eCharacterId.ALL[i], eBodyPartId.HEAD));
            SaveManager.Instance.Remove(string.Format(CLEANLINESS_CHARACTER_KEY, eCharacterId.ALL[i], eBodyPartId.LEGS));
            SaveManager.Instance.Remove(string.Format(CLEANLINESS_CHARACTER_KEY, eCharacterId.ALL[i], eBodyPartId.BODY));
        }
        m_ArmorData.RemoveSelection();
        SaveArmor();


		foreach (eCharacterId id in eCharacterId.ALL)
		{
			// The sticker key for each character is built inline rather than from a constant.
			SaveManager.Instance.Remove(string.Format("{0}_StableStickers", id));
		}
        m_DecorData.RemoveSelection();
        SaveDecor();

        if (lockItems)
        {
            LockAllItems();
        }
    }

    public void SaveBrush()
    {
        SaveActivity(m_BrushData, SAVE_KEY_BRUSH);
    }

    public void SaveFood()
    {
        SaveActivity(m_FoodData, SAVE_KEY_FOOD);
    }

    public void SaveArmor()
    {
        SaveActivity(m_ArmorData, SAVE_KEY_ARMOR);
    }

    public void SaveDecor()
    {
        SaveActivity(m_DecorData, SAVE_KEY_DECOR);
    }

    /// <summary>
    /// Writes all four activity blobs; called after every purchase, selection and post-run update.
    /// </summary>
    public void Save()
    {
        SaveBrush();
        SaveFood();
        SaveArmor();
        SaveDecor();
    }

    public void LoadBrush()
    {
        // Prices are read before saved state. Called alone, a LoadX method needs its prices to be
        // absent from m_Prices, because it adds them with Dictionary.Add.
        LoadBrushPrices();
        LoadActivity(m_BrushData, SAVE_KEY_BRUSH);
    }

    public void LoadFood()
    {
        LoadFoodPrices();
        LoadActivity(m_FoodData, SAVE_KEY_FOOD);
    }

    public void LoadArmor()
    {
        LoadArmorPrices();
        LoadActivity(m_ArmorData, SAVE_KEY_ARMOR);
    }

    public void LoadDecor()
    {
        LoadDecorPrices();
        LoadActivity(m_DecorData, SAVE_KEY_DECOR);
    }

    public void Load()
    {
        // Clearing first lets the four loaders add every key afresh.
        ClearPrices();

        LoadBrush();
        LoadFood();
        LoadArmor();
        LoadDecor();
    }

    public int GetPrice(string itemId)
    {
        // The lookup uses the upper-cased id, so only keys stored in upper case are found. An
        // unknown id logs a warning and costs 0.
        string upperItemId = itemId.ToUpper();
        if (m_Prices.ContainsKey(upperItemId))
        {
            return m_Prices[upperItemId];
        }

        Debug.LogWarning(upperItemId + " not in stable price list.");
        return 0;
    }

    public bool IsPurchased(eBrushId brushId)
    {
        return IsPurchased(brushId, ActivityScrollableObject.eActivity.BRUSH);
    }

    public bool IsPurchased(eFoodId foodId)
    {
        return IsPurchased(foodId, ActivityScrollableObject.eActivity.FOOD);
    }

    public bool IsPurchased(eArmourId armourId)
    {
        return IsPurchased(armourId, ActivityScrollableObject.eActivity.ARMOR);
    }

    public bool IsPurchased(eDecorationId decorId)
    {
        return IsPurchased(decorId, ActivityScrollableObject.eActivity.DECOR);
    }

    public bool IsPurchased(string itemId, ActivityScrollableObject.eActivity activity)
    {
        // A price of 0 or less counts as owned, and that includes an id missing from the price
        // table: an unlisted item returns true without asking the data object. An unknown activity
        // returns false.
        if (GetPrice(itemId) <= 0)
        {
            return true;
        }

        switch (activity)
        {
            case ActivityScrollableObject.eActivity.BRUSH:
                return m_BrushData.IsPurchased(itemId);
            case ActivityScrollableObject.eActivity.FOOD:
                return m_FoodData.IsPurchased(itemId);
            case ActivityScrollableObject.eActivity.ARMOR:
                return m_ArmorData.IsPurchased(itemId);
            case ActivityScrollableObject.eActivity.DECOR:
                return m_DecorData.IsPurchased(itemId);
            default:
                return false;
        }
    }

    public bool HasUserPurchasedAnyDecorations()
    {
        // True if any decoration in the collection reached through CRIMSON_01.Values is owned.
        // Because IsPurchased treats price 0 as owned, a free or unpriced decoration also makes
        // this true.
        bool purchased = false;
        foreach (eDecorationId decoration in eDecorationId.CRIMSON_01.Values) 
        {
            if (IsPurchased(decoration))
            {
                purchased = true;
                break;
            }
        }        

	    return purchased;
    }

    public int NumberOfArmoursPurchased(List<eArmourId> list)
    {
        // Counts owned armours in the given list; an id listed twice is counted twice.
        int purchased = 0;
        foreach (eArmourId armour in list)
        {
            if (IsPurchased(armour))
            {
                ++purchased;
            }
        }

        return purchased;
    }

    public bool CanAffordCheapestArmour(eCharacterId character, int currFunds)
    {
        // Returns true at the first armour of the character that is not owned and costs at most
        // currFunds. For example, funds of 50 with unowned prices 80 and 40 return true at the 40
        // item. Free items count as owned, so they never make this true.
        List<eArmourId> list = eArmourId.GetCharacterArmours(character);
        foreach (eArmourId armour in list)
        {
            if (IsPurchased(armour) == false && currFunds >= GetPrice(armour.ToString()))
            {
                return true;
            }
        }

        return false;
    }


    public bool CanAffordCheapestDecor(eCharacterId character, int currFunds)
    {
        // Same rule as the armour check, applied to the character's decorations.
        List<eDecorationId> list = eDecorationId.GetCharacterDecorations(character);
        foreach (eDecorationId decor in list)
        {
            if (IsPurchased(decor) == false && currFunds >= GetPrice(decor.ToString()))
            {
                return true;
            }
        }

        return false;
    }

    public bool CanAffordCheapestBrush(int currFunds)
    {
        // Same rule again, over every brush, with no character filter.
        foreach (eBrushId brush in eBrushId.ALL)
        {
            if (IsPurchased(brush) == false && currFunds >= GetPrice(brush.ToString()))
            {
                return true;
            }
        }

        return false;
    }

    public void UseFoodItem(string id, int quantity = 1)
    {
        // Food state is saved straight after use.
        m_FoodData.UseFoodItem(id, quantity);
        SaveFood();
    }

    public int FoodItemQuantityOwned(string id)
    {
        return m_FoodData.FoodItemQuantityOwned(id);
    }

    public void BuyItem(string itemId, ActivityScrollableObject.eActivity activity, int quantity = 1)
    {
        // An unknown activity changes nothing but still saves all four blobs.
        switch (activity)
        {
            case ActivityScrollableObject.eActivity.BRUSH:
                m_BrushData.Purchase(itemId, quantity);
                break;
            case ActivityScrollableObject.eActivity.FOOD:
                m_FoodData.Purchase(itemId, quantity);
                break;
            case ActivityScrollableObject.eActivity.ARMOR:
                m_ArmorData.Purchase(itemId, quantity);
                break;
            case ActivityScrollableObject.eActivity.DECOR:
                m_DecorData.Purchase(itemId, quantity);
                break;
        }

        Save();
    }

    public void LockItem(string itemId, ActivityScrollableObject.eActivity activity)
    {
        // Locking changes only memory; nothing is saved here.
        switch (activity)
        {
            case ActivityScrollableObject.eActivity.BRUSH:
                m_BrushData.LockItem(itemId);
                break;
            case ActivityScrollableObject.eActivity.FOOD:
                m_FoodData.LockItem(itemId);
                break;
            case ActivityScrollableObject.eActivity.ARMOR:
                m_ArmorData.LockItem(itemId);
                break;
            case ActivityScrollableObject.eActivity.DECOR:
                m_DecorData.LockItem(itemId);
                break;
        }
    }

    public float GetHappinessPoints(eCharacterId characterId)
    {
        // Happiness is the stored appetite, clamped to 0..1.
        float currHappiness = GetAppetite(characterId);
        return Mathf.Clamp01(currHappiness);
    }

    public void DecreaseCleanliness(eCharacterId characterId, eBodyPartId bodyPart, float amount)
    {
        float currCleaniness = GetCleanliness(characterId, bodyPart);
        // For example, cleanliness 0.3 minus 0.5 clamps to 0 before saving.
        currCleaniness = Mathf.Clamp01(currCleaniness - amount);


        SaveManager.Instance.Save(
            string.Format(CLEANLINESS_CHARACTER_KEY, characterId, bodyPart),
            currCleaniness);

        if (m_OnDataUpdate != null)
        {
            m_OnDataUpdate(ActivityScrollableObject.eActivity.BRUSH, characterId);
        }
    }

    public void IncreaseCleanliness(eCharacterId characterId, eBodyPartId bodyPart, float amount)
    {
        float currCleaniness = GetCleanliness(characterId, bodyPart);
        currCleaniness = Mathf.Clamp01(currCleaniness + amount);

        // UI for how much you can request to clean
        if (currCleaniness > ROUND_VALUE_CUTOFF)
        {
            // For example, 0.85 + 0.1 = 0.95 is above 0.9 and is saved as 1.0, while 0.8 + 0.05 =
            // 0.85 is saved unchanged.
            currCleaniness = 1.0f;
        }

        SaveManager.Instance.Save(
            string.Format(CLEANLINESS_CHARACTER_KEY, characterId, bodyPart),
            currCleaniness);

        if (m_OnDataUpdate != null)
        {
            m_OnDataUpdate(ActivityScrollableObject.eActivity.BRUSH, characterId);
        }
    }

    public void DecreaseAppetite(eCharacterId characterId, float amount)
    {
        float currAppetite = GetAppetite(characterId);
        // For example, appetite 0.2 minus 0.3 clamps to 0.
        currAppetite = Mathf.Clamp01(currAppetite - amount);

        SaveManager.Instance.Save(
            string.Format(APPETITE_CHARACTER_KEY, characterId),
            currAppetite);

        if (m_OnDataUpdate != null)
        {
            m_OnDataUpdate(ActivityScrollableObject.eActivity.BRUSH, characterId);
        }
    }

    public void IncreaseAppetite(eCharacterId characterId, float amount)
    {
        float currAppetite = GetAppetite(characterId);
        currAppetite = Mathf.Clamp01(currAppetite + amount);

        SaveManager.Instance.Save(
            string.Format(APPETITE_CHARACTER_KEY, characterId),
            currAppetite);

        if (m_OnDataUpdate != null)
        {
            m_OnDataUpdate(ActivityScrollableObject.eActivity.FOOD, characterId);
        }
    }

    public float GetCleanliness(eCharacterId characterId)
    {
        // Each DIRT_PARTS value is divided by 3 and the results are summed, then clamped. For
        // example, head 1, body 0.5 and legs 0 give 0.5.
        float sum = 0;
        Dictionary<eBodyPartId, float> cleaniness = GetDetailedCleanliness(characterId);
        for (int i = 0; i < eBodyPartId.DIRT_PARTS.Count; ++i)
        {
            // GetDetailedCleanliness fills exactly the DIRT_PARTS keys, so this lookup finds each
            // one.
            sum += cleaniness[eBodyPartId.DIRT_PARTS[i]] / NUMBER_OF_BODY_PARTS;
        }

        return Mathf.Clamp01(sum);
    }

    public float GetCleanliness(eCharacterId characterId, eBodyPartId bodyPart)
    {
        // The -1 default marks a missing key. The values this class writes are clamped to 0..1, so
        // they never equal -1.
        float cleanliness = SaveManager.Instance.Load(
            string.Format(CLEANLINESS_CHARACTER_KEY, characterId, bodyPart), 
            -1f);

        if (cleanliness == -1)
        {
            // no save file was found, this should be first time
            cleanliness = ConfigurationManager.Instance.GetFloatValue(CLEANLINESS_DEFAULT_AMOUNT, 0);
        }

        return cleanliness;
    }

    public Dictionary<eBodyPartId, float> GetDetailedCleanliness(eCharacterId characterId)
    {       
        // A new dictionary is built on each call; a repeated entry in DIRT_PARTS would make Add
        // throw.
        Dictionary<eBodyPartId, float> cleanliness = new Dictionary<eBodyPartId, float>();

        float value = 0;
        for (int i = 0; i < eBodyPartId.DIRT_PARTS.Count; ++i)
        {
            value = GetCleanliness(characterId, eBodyPartId.DIRT_PARTS[i]);
            cleanliness.Add(eBodyPartId.DIRT_PARTS[i], value);
        }   
        
        return cleanliness;
    }

    public float GetAppetite(eCharacterId characterId)
    {
        float appetite = SaveManager.Instance.Load(
            string.Format(APPETITE_CHARACTER_KEY, characterId), 
            -1f);

        // While HasCompletedNewFtux is false, the configured default is returned even when a saved
        // value exists.
        if (appetite == -1 || !SaveManager.Instance.HasCompletedNewFtux)
        {
            appetite = ConfigurationManager.Instance.GetFloatValue(APPETITE_DEFAULT_AMOUNT, 0);
        }

        return appetite;
    }

    public eBrushId GetSelectedBrush(eCharacterId characterId)
    {
        return m_BrushData.GetSelected(characterId);
    }

    public List<eArmourId> GetEquippedArmours(eCharacterId characterId)
    {
        return m_ArmorData.GetEquipped(characterId);
    }

    #region isItemSelected functions
    public bool IsSelected(eArmourId armourId, eCharacterId characterId)
    {
        return m_ArmorData.IsSelected(armourId, characterId);
    }

    public bool IsSelected(eBrushId brushId, eCharacterId characterId)
    {
        return m_BrushData.IsSelected(brushId, characterId);
    }

    public bool IsSelected(eDecorationId decorId, eCharacterId characterId)
    {
        return m_DecorData.IsSelected(decorId, characterId);
    }

    public bool IsSelected(eFoodId foodId, eCharacterId characterId)
    {
        return m_FoodData.IsSelected(foodId, characterId);
    }

    public bool IsSelected(string itemId, ActivityScrollableObject.eActivity activity, eCharacterId characterId)
    {
        // String-id form of the typed overloads above; an unknown activity returns false.
        switch (activity)
        {
            case ActivityScrollableObject.eActivity.ARMOR:
                return m_ArmorData.IsSelected(itemId, characterId);
            case ActivityScrollableObject.eActivity.BRUSH:
                return m_BrushData.IsSelected(itemId, characterId);
            case ActivityScrollableObject.eActivity.DECOR:
                return m_DecorData.IsSelected(itemId, characterId);
            case ActivityScrollableObject.eActivity.FOOD:
                return m_FoodData.IsSelected(itemId, characterId); 
            default:
                return false;
        }
    }
    #endregion isItemSelected functions


    /// <summary>
    /// Selects the item to be used for display or other purposes.
    /// </summary>
	public void SelectItem(string itemId, ActivityScrollableObject.eActivity activity, eCharacterId characterId)
	{
        switch (activity)
        {
            case ActivityScrollableObject.eActivity.BRUSH:
                m_BrushData.Select(itemId, characterId);
                break;
            case ActivityScrollableObject.eActivity.FOOD:
                m_FoodData.Select(itemId, characterId);
                break;
            case ActivityScrollableObject.eActivity.ARMOR:
                m_ArmorData.Select(itemId, characterId);
                break;
            case ActivityScrollableObject.eActivity.DECOR:
                m_DecorData.Select(itemId, characterId);
                break;
        }

        // All four blobs are saved, not only the changed one, before listeners hear of the change.
        Save();

        if (m_OnDataUpdate != null)
        {
            m_OnDataUpdate(activity, characterId);
        }
    }


	public void DesselectItem(string itemId, ActivityScrollableObject.eActivity activity, eCharacterId characterId)
	{
        switch (activity)
        {
            case ActivityScrollableObject.eActivity.BRUSH:
                m_BrushData.Deselect(itemId, characterId);
                break;
            case ActivityScrollableObject.eActivity.FOOD:
                m_FoodData.Deselect(itemId, characterId);
                break;
            case ActivityScrollableObject.eActivity.ARMOR:
                m_ArmorData.Deselect(itemId, characterId);
                break;
            case ActivityScrollableObject.eActivity.DECOR:
                m_DecorData.Deselect(itemId, characterId);
                break;
        }

        Save();

		if (m_OnDataUpdate != null)
		{
			m_OnDataUpdate(activity, characterId);
		}
	}

    public void LockAllItems()
    {
        // Clears every data object and saves; Reset calls this when lockItems is true.
        m_BrushData.Clear();
        m_FoodData.Clear();
        m_ArmorData.Clear();
        m_DecorData.Clear();
        Save();
    }

    public void PostRun(eCharacterId characterId)
    {
        // The configured amounts default to 0, so without configuration a run changes nothing.
        // Each Decrease call saves its own value and raises OnDataUpdated, four events in all.
        float appetite = ConfigurationManager.Instance.GetFloatValue(POST_RUN_APPETITE_DECREASE_KEY, POST_RUN_APPETITE_DECREASE_DEFAULT);
        DecreaseAppetite(characterId, appetite);

        float cleanlinessss = ConfigurationManager.Instance.GetFloatValue(POST_RUN_CLEANLINESSS_DECREASE_KEY, POST_RUN_CLEANLINESS_DECREASE_DEFAULT);
        DecreaseCleanliness(characterId, eBodyPartId.HEAD, cleanlinessss);
        DecreaseCleanliness(characterId, eBodyPartId.BODY, cleanlinessss);
        DecreaseCleanliness(characterId, eBodyPartId.LEGS, cleanlinessss);

        Save();
    }

    public bool RatioLessThanMinShowingMeterValue(eCharacterId characterId)
    {
        // True below 10% happiness; the next check is true above 98%.
        return (GetHappinessPoints(characterId) < MIN_METER_SHOWING_PERCENTAGE);
    }

    public bool RatioMoreThanMaxShowingMeterValue(eCharacterId characterId)
    {
        return (GetHappinessPoints(characterId) > MAX_METER_SHOWING_PERCENTAGE);
    }

    #region helpers
    protected void ClearPrices()
    {
        m_Prices.Clear();
    }

    protected void SaveActivity(ActivityData activityData, string key)
    {
        Hashtable table = activityData.Serialize();

        string saveString = string.Empty;
        // A null table is saved as an empty string, which LoadActivity then skips.
        if (table != null)
        {
            saveString = SolnoLin.jsonEncode(table, false, false);
        }

        SaveManager.Instance.Save(key, saveString);
    }

    protected void LoadActivity(ActivityData activityData, string key)
    {
        string saveString = SaveManager.Instance.Load(key, string.Empty);

        // On a missing or empty save, the data object keeps whatever state it already had.
        if (string.IsNullOrEmpty(saveString) == false)
        {
            object data = SolnoLin.jsonDecode(saveString);
            activityData.Deserialize(data);
        }
    }

    /// <summary>
    /// Refresh this instance. Acts as loading ids, but must be triggered after swrve is initialized.
    /// </summary>
    protected void Refresh()
    {
        // Rebuilds only the prices; saved activity state stays as loaded.
        ClearPrices();
        LoadArmorPrices();
        LoadFoodPrices();
        LoadBrushPrices();
        LoadDecorPrices();
    }
    #endregion helpers

    #region loaders
    private void LoadArmorPrices()
    {
        string config = string.Empty;
        ArrayList armors = null;
        string[] itemInfo = null;
        int price = 1;

        foreach (eCharacterId character in eCharacterId.ALL)
        {
            // Each character has its own armor list. For example, an entry item:10:20:30 adds
            // three prices keyed by character, item and part, in ARMOR_ORDER: head 10, body 20,
            // legs 30.
            config = string.Format(ARMOR_CONFIG_FORMAT, character);
            armors = GenericFunctions.GetConfigurationArrayList(config);

            if (armors == null)
            {
                continue;
            }

            foreach (object obj in armors)
            {
                config = obj.ToString();
                if (string.IsNullOrEmpty(config))
                {
                    continue;
                }

                itemInfo = config.Split(PRICE_SEPARATOR);
                // Needs exactly one name plus one price per ARMOR_ORDER part; shorter or longer
                // entries are skipped whole.
                if (itemInfo.Length != (ARMOR_ORDER.Length + 1))
                {
                    continue;
                }

                for (int i = 0; i < ARMOR_ORDER.Length; ++i)
                {
                    config = string.Format(ARMOR_PRICE_FORMAT, character, itemInfo[0], ARMOR_ORDER[i]);
                    // A part whose price does not parse is skipped, while the other parts of the
                    // same entry are still added.
                    if (int.TryParse(itemInfo[i + 1], out price))
                    {
                        m_Prices.Add(config, price);
                    }
                }
            }
        }
    }

    private void LoadBrushPrices()
    {
        // Each of the four tiers has one configured price (default 1), shared by every brush id
        // listed under the tier key plus "_Brushes".
        List<string> keys = new List<string>();
        keys.Add(BRUSH_CONFIG_FORMAT_CHEAP);
        keys.Add(BRUSH_CONFIG_FORMAT_LOW);
        keys.Add(BRUSH_CONFIG_FORMAT_HIGH);
        keys.Add(BRUSH_CONFIG_FORMAT_EXPENSIVE);

        ArrayList arrayList = new ArrayList();

        foreach (string key in keys)
        {
            int price = ConfigurationManager.Instance.GetIntValue(key, 1);

            string config = key + BRUSH_CONFIG_BRUSH_SUFFIX;
            arrayList = GenericFunctions.GetConfigurationArrayList(config);

            if (arrayList != null)
            {
                foreach (object obj in arrayList)
                {
                    string brushId = obj.ToString();
                    if (string.IsNullOrEmpty(brushId) == false)
                    {
                        m_Prices.Add(brushId, price);
                    }
                }

                arrayList.Clear();
            }
        }
    }

    private void LoadFoodPrices()
    {
        // Entries take the form id:price. Anything after the second part is ignored, and entries
        // without a parsable price are dropped.
        ArrayList foodPrices = GenericFunctions.GetConfigurationArrayList(FOOD_CONFIG_KEY);
        string[] items = null;
        int price = 1;

        if (foodPrices != null)
        {
            string key = string.Empty;

            foreach (object obj in foodPrices)
            {
                key = obj.ToString();
                if (string.IsNullOrEmpty(key) == false)
                {
                    items = obj.ToString().Split(PRICE_SEPARATOR);
                    if (items.Length > 1 && int.TryParse(items[1], out price) == true)
                    {
                        m_Prices.Add(items[0], price);
                    }
                }
            }
        }
    }

    private void LoadDecorPrices()
    {
        string config = string.Empty;
        ArrayList decorations = null;
        string[] itemInfo = null;
        int price = 1;

        foreach (eCharacterId character in eCharacterId.ALL)
        {
            // Uses the same id:price format as food, read per character, but the prices are keyed
            // by id alone, not by character.
            config = string.Format(DECOR_CONFIG_FORMAT, character);
            decorations = GenericFunctions.GetConfigurationArrayList(config);

            if (decorations == null)
            {
                continue;
            }

            foreach (object obj in decorations)
            {
                config = obj.ToString();
                if (string.IsNullOrEmpty(config))
                {
                    continue;
                }

                itemInfo = config.Split(PRICE_SEPARATOR);

                if (itemInfo.Length > 1)
                {     
                    if (int.TryParse(itemInfo[1], out price) == true)
                    {
                        m_Prices.Add(itemInfo[0], price);
                    }
                }
            }
        }
    }
    #endregion loaders
}
