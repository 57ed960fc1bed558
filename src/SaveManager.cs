/*
 * Keeps the player's saved progress behind one lazily created shared instance, with every typed
 * property forwarding to UserPreferences.Save and UserPreferences.Load under its own string key.
 * Nothing is cached here: each property read calls Load again, with the property's default, and
 * each write calls Save at once. ResetGame removes the keys listed in PROGRESS_KEYS one at a time
 * and leaves the two internet-time keys in place. Stable data is not stored here; ResetStable
 * hands that reset to StableDataManager.
 */
using System;
using UnityEngine;
using TelraTia.Settings.Configurations;

/// <summary>
/// The player's saved progress. Values are kept under string keys through PlayerPrefs, so they
/// survive a restart.
/// </summary>
public class SaveManager
{
    #region Constants
    /// <summary>
    /// Each string is the name the value is stored under. Changing one makes its property look
    /// under a new name, so a value saved under the old name is no longer read back. A new progress
    /// key is cleared by ResetGame only once it is added to PROGRESS_KEYS.
    /// </summary>
    private const string HAS_COMPLETED_NEW_FTUX_KEY = "HasCompletedNewFtux";
    private const string USER_TYPE_KEY = "UserType";
    private const string FTUX_CHARACTER_KEY = "FtuxCharacter";
    private const string FOOD_FTUX_COMPLETE_KEY = "FoodFtuxComplete";
    private const string BRUSH_FTUX_COMPLETE_KEY = "BrushFtuxComplete";
    private const string ARMOR_FTUX_COMPLETE_KEY = "ArmorFtuxComplete";
    private const string DECOR_FTUX_COMPLETE_KEY = "DecorFtuxComplete";
    private const string EMBER_GAME_FTUX_COMPLETE_KEY = "EmberGameFtuxComplete";
    private const string HAS_VIEWED_STABLE_KEY = "HasViewedStable";
    private const string HAS_VIEWED_ROOM_KEY = "HasViewedRoom";
    private const string HAS_VIEWED_ARMOUR_KEY = "HasViewedArmour";
    private const string HAS_VIEWED_ARMOUR_CONFIRMATION_KEY = "HasViewedArmourConfirmation";
    private const string HAS_VISITED_ACHIEVEMENTS_KEY = "HasVisitedAchievements";
    private const string HAS_ENERGY_BEEN_FULL_KEY = "HasEnergyBeenFull";
    private const string HAS_BRUSH_SPARKLES_VO_PLAYED_KEY = "HasBrushSparklesVOPlayed";
    private const string DOUBLE_EMBERS_ATTEMPTS_KEY = "DoubleEmbersAttempts";
    private const string EMBER_STORE_VISIT_COUNT_KEY = "EmberStoreVisitCount";
    private const string CHARACTER_UPSELL_COUNT_KEY = "CharacterUpsellCount";
    private const string CHARACTER_UPSELL_LAST_CHOSEN_KEY = "CharacterUpsellLastChosen";
    private const string DAILY_BONUS_VIEW_COUNT_KEY = "DailyBonusViewCount";
    private const string NEXT_DAILY_REWARD_TIME_KEY = "NextDailyRewardTime";
    /// <summary>
    /// This key and HAS_RECEIVED_INTERNET_TIME_KEY are the only keys left out of PROGRESS_KEYS, so
    /// the time offset and its flag survive ResetGame.
    /// </summary>
    private const string DEVICE_TIME_TO_GMT_DIFFERENCE_KEY = "DeviceTimeToGMTDifference";
    private const string HAS_RECEIVED_INTERNET_TIME_KEY = "HasReceivedInternetTime";

    /// <summary>
    /// The keys of the player's progress that ResetGame clears.
    /// </summary>
    private static readonly string[] PROGRESS_KEYS = new string[]
    {
        HAS_COMPLETED_NEW_FTUX_KEY, USER_TYPE_KEY, FTUX_CHARACTER_KEY,
        FOOD_FTUX_COMPLETE_KEY, BRUSH_FTUX_COMPLETE_KEY, ARMOR_FTUX_COMPLETE_KEY, DECOR_FTUX_COMPLETE_KEY, EMBER_GAME_FTUX_COMPLETE_KEY,
        HAS_VIEWED_STABLE_KEY, HAS_VIEWED_ROOM_KEY, HAS_VIEWED_ARMOUR_KEY, HAS_VIEWED_ARMOUR_CONFIRMATION_KEY,
        HAS_VISITED_ACHIEVEMENTS_KEY, HAS_ENERGY_BEEN_FULL_KEY, HAS_BRUSH_SPARKLES_VO_PLAYED_KEY,
        DOUBLE_EMBERS_ATTEMPTS_KEY, EMBER_STORE_VISIT_COUNT_KEY, CHARACTER_UPSELL_COUNT_KEY, CHARACTER_UPSELL_LAST_CHOSEN_KEY,
        DAILY_BONUS_VIEW_COUNT_KEY, NEXT_DAILY_REWARD_TIME_KEY
    };
    #endregion

    #region Member Variables
    /// <summary>
    /// This field stays null until Instance is first read. The getter then creates it and keeps
    /// returning that same object.
    /// </summary>
    private static SaveManager m_Instance;
    #endregion

    #region Properties
    public static SaveManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SaveManager();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Reads the field directly, so asking this never creates the instance, unlike reading
    /// Instance.
    /// </summary>
    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    /// <summary>
    /// The boolean flags all follow this pattern. The getter passes false as the default to Load,
    /// and the setter writes through immediately.
    /// </summary>
    public bool HasCompletedNewFtux
    {
        get { return Load(HAS_COMPLETED_NEW_FTUX_KEY, false); }
        set { Save(HAS_COMPLETED_NEW_FTUX_KEY, value); }
    }

    public string UserType
    {
        // The string properties pass string.Empty as their default, not null.
        get { return Load(USER_TYPE_KEY, string.Empty); }
        set { Save(USER_TYPE_KEY, value); }
    }

    public string FtuxCharacter
    {
        get { return Load(FTUX_CHARACTER_KEY, string.Empty); }
        set { Save(FTUX_CHARACTER_KEY, value); }
    }

    public bool FoodFtuxComplete
    {
        get { return Load(FOOD_FTUX_COMPLETE_KEY, false); }
        set { Save(FOOD_FTUX_COMPLETE_KEY, value); }
    }

    public bool BrushFtuxComplete
    {
        get { return Load(BRUSH_FTUX_COMPLETE_KEY, false); }
        set { Save(BRUSH_FTUX_COMPLETE_KEY, value); }
    }

    public bool ArmorFtuxComplete
    {
        get { return Load(ARMOR_FTUX_COMPLETE_KEY, false); }
        set { Save(ARMOR_FTUX_COMPLETE_KEY, value); }
    }

    public bool DecorFtuxComplete
    {
        get { return Load(DECOR_FTUX_COMPLETE_KEY, false); }
        set { Save(DECOR_FTUX_COMPLETE_KEY, value); }
    }

    public bool EmberGameFtuxComplete
    {
        get { return Load(EMBER_GAME_FTUX_COMPLETE_KEY, false); }
        set { Save(EMBER_GAME_FTUX_COMPLETE_KEY, value); }
    }

    public bool HasViewedStable
    {
        get { return Load(HAS_VIEWED_STABLE_KEY, false); }
        set { Save(HAS_VIEWED_STABLE_KEY, value); }
    }

    public bool HasViewedRoom
    {
        get { return Load(HAS_VIEWED_ROOM_KEY, false); }
        set { Save(HAS_VIEWED_ROOM_KEY, value); }
    }

    public bool HasViewedArmour
    {
        get { return Load(HAS_VIEWED_ARMOUR_KEY, false); }
        set { Save(HAS_VIEWED_ARMOUR_KEY, value); }
    }

    public bool HasViewedArmourConfirmation
    {
        get { return Load(HAS_VIEWED_ARMOUR_CONFIRMATION_KEY, false); }
        set { Save(HAS_VIEWED_ARMOUR_CONFIRMATION_KEY, value); }
    }

    public bool HasVisitedAchievements
    {
        get { return Load(HAS_VISITED_ACHIEVEMENTS_KEY, false); }
        set { Save(HAS_VISITED_ACHIEVEMENTS_KEY, value); }
    }

    public bool HasEnergyBeenFull
    {
        get { return Load(HAS_ENERGY_BEEN_FULL_KEY, false); }
        set { Save(HAS_ENERGY_BEEN_FULL_KEY, value); }
    }

    public bool HasBrushSparklesVOPlayed
    {
        get { return Load(HAS_BRUSH_SPARKLES_VO_PLAYED_KEY, false); }
        set { Save(HAS_BRUSH_SPARKLES_VO_PLAYED_KEY, value); }
    }

    /// <summary>
    /// A counter change such as DoubleEmbersAttempts++ is a Load followed by a Save. For example, a
    /// stored 2 is read, becomes 3 and is saved as 3.
    /// </summary>
    public int DoubleEmbersAttempts
    {
        get { return Load(DOUBLE_EMBERS_ATTEMPTS_KEY, 0); }
        set { Save(DOUBLE_EMBERS_ATTEMPTS_KEY, value); }
    }

    public int EmberStoreVisitCount
    {
        get { return Load(EMBER_STORE_VISIT_COUNT_KEY, 0); }
        set { Save(EMBER_STORE_VISIT_COUNT_KEY, value); }
    }

    public int CharacterUpsellCount
    {
        get { return Load(CHARACTER_UPSELL_COUNT_KEY, 0); }
        set { Save(CHARACTER_UPSELL_COUNT_KEY, value); }
    }

    public string CharacterUpsellLastChosen
    {
        get { return Load(CHARACTER_UPSELL_LAST_CHOSEN_KEY, string.Empty); }
        set { Save(CHARACTER_UPSELL_LAST_CHOSEN_KEY, value); }
    }

    public int DailyBonusViewCount
    {
        get { return Load(DAILY_BONUS_VIEW_COUNT_KEY, 0); }
        set { Save(DAILY_BONUS_VIEW_COUNT_KEY, value); }
    }

    /// <summary>
    /// When the next daily bonus opens, in internet (GMT) time; never set means it is open now.
    /// </summary>
    public DateTime NextDailyRewardTime
    {
        // The default DateTime.MinValue is earlier than any real time, so an unset value compares
        // as already passed.
        get { return Load(NEXT_DAILY_REWARD_TIME_KEY, DateTime.MinValue); }
        set { Save(NEXT_DAILY_REWARD_TIME_KEY, value); }
    }

    /// <summary>
    /// Internet time minus device time, measured when internet time was last received. Storing it
    /// also records that internet time has been received.
    /// </summary>
    public TimeSpan DeviceTimeToGMTDifference
    {
        // Before internet time has been received this reads TimeSpan.Zero, the same as a measured
        // zero offset. HasReceivedInternetTime is what tells the two apart.
        get { return Load(DEVICE_TIME_TO_GMT_DIFFERENCE_KEY, TimeSpan.Zero); }
        set
        {
            Save(DEVICE_TIME_TO_GMT_DIFFERENCE_KEY, value);
            // The flag is set to true on every write, even when the offset written is
            // TimeSpan.Zero. Within this class, this setter is the only place that sets it.
            Save(HAS_RECEIVED_INTERNET_TIME_KEY, true);
        }
    }

    /// <summary>
    /// This property has no setter. It only becomes true as a side effect of setting
    /// DeviceTimeToGMTDifference.
    /// </summary>
    public bool HasReceivedInternetTime
    {
        get { return Load(HAS_RECEIVED_INTERNET_TIME_KEY, false); }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Passes the key and value unchanged to UserPreferences. The properties above are thin
    /// wrappers over this method and Load, which callers may also use directly with their own keys.
    /// </summary>
    public void Save<T>(string key, T value)
    {
        UserPreferences.Save(key, value);
    }

    public T Load<T>(string key, T defaultValue)
    {
        return UserPreferences.Load(key, defaultValue);
    }

    public void Remove(string key)
    {
        UserPreferences.Remove(key);
    }

    public void AddCloudKey(string key, bool isCloudKey)
    {
        // No cloud backup: every key stays in PlayerPrefs.
    }

    /// <summary>
    /// Clears the player's progress flags and counters, so the game starts over with the first-run
    /// flow. Device facts (the internet time offset) are kept.
    /// </summary>
    public void ResetGame()
    {
        // Each key is removed on its own, including keys that were never saved. The order does not
        // matter because none of the removed values depend on each other.
        foreach (string key in PROGRESS_KEYS)
        {
            Remove(key);
        }
    }

    /// <summary>
    /// Clears every character's meters, stickers and armour and decor selections; purchases stay.
    /// </summary>
    public void ResetStable()
    {
        // ResetGame does not call this and this does not call ResetGame, so a full restart needs
        // both calls.
        StableDataManager.Instance.Reset(false);
    }
    #endregion
}
