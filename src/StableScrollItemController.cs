/*
 * Swaps the tray's scroll data and item manager between per-activity sets when an activity wheel
 * reports a new activity. Initialize gives each game controller the mini-game, and gives each tray
 * its character, initialized scroll data and unlock subscriptions; OnDestroy removes those
 * subscriptions. On a change, observers hear the removal notice, the old manager is disconnected,
 * the matching tray's data and manager become the base class's current ones, and layout, the
 * change notice and a buy check follow. Tray unlocks reach observers as a one-entry dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stable's tray: shows the items of the activity chosen on the activity wheel, each activity with
/// its own scroll data and item manager. Observers hear "RemoveGameItems" before the activity changes,
/// "OnActivityChanged" after, and {"UnlockedTrayItem": id} when a tray item is unlocked.
/// </summary>
public class StableScrollItemController : ScrollItemController
{
    #region Constants
    private const string ACTIVITY_CHANGED = "OnActivityChanged";
    private const string REMOVE_GAME_ITEMS = "RemoveGameItems";
    private const string UNLOCKED_TRAY_ITEM = "UnlockedTrayItem";
    #endregion

    #region Structs
    /// <summary>
    /// One entry per activity; ChangeActivity takes the first entry whose m_Activity matches the
    /// wheel's value.
    /// </summary>
    [Serializable]
    public struct sActivityTray
    {
        public ActivityScrollableObject.eActivity m_Activity;
        public StableScrollData m_ScrollData;
        public StableItemManager m_ItemManager;
    }
    #endregion

    #region Inspector Variables
    [Header("Activities")]
    [SerializeField]
    protected List<sActivityTray> m_ActivityTrays = new List<sActivityTray>();

    [SerializeField]
    protected List<StableTouchableGameController> m_GameControllers = new List<StableTouchableGameController>();

    [SerializeField]
    protected StableZoomController m_ZoomController;
    #endregion

    #region Member Variables
    /// <summary>
    /// Starts at NONE, so the first wheel report of any other activity triggers a change, while a
    /// NONE report is ignored.
    /// </summary>
    private ActivityScrollableObject.eActivity m_CurrentActivity = ActivityScrollableObject.eActivity.NONE;
    #endregion

    #region Properties
    public ActivityScrollableObject.eActivity CurrentActivity
    {
        get { return m_CurrentActivity; }
    }

    public StableZoomController ZoomController
    {
        get { return m_ZoomController; }
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Sets up every activity's tray for the character; the activity games get the ember mini-game.
    /// </summary>
    public void Initialize(eCharacterId character, EmberMiniGameController miniGameController)
    {
        foreach (StableTouchableGameController gameController in m_GameControllers)
        {
            if (gameController != null)
            {
                gameController.EmberMiniGameController = miniGameController;
            }
        }

        foreach (sActivityTray tray in m_ActivityTrays)
        {
            if (tray.m_ScrollData != null)
            {
                tray.m_ScrollData.Character = character;
                tray.m_ScrollData.Initialization(true);
                WatchUnlocks(tray.m_ScrollData, true);
            }

            if (tray.m_ItemManager != null)
            {
                tray.m_ItemManager.Init(character);
            }
        }
    }

    /// <summary>
    /// Tells the activity's item manager to report whether an item can be bought.
    /// </summary>
    public void CheckCanBuyItem()
    {
        // m_ItemManager is the base class's current manager, set by ChangeActivity; the cast gives
        // null when it is missing or of another type, and then nothing is checked.
        StableItemManager itemManager = m_ItemManager as StableItemManager;

        if (itemManager != null)
        {
            itemManager.CanBuy();
        }
    }

    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        // Other subjects or argument types are left to the base handler only.
        if (subject is ActivityRotationScroller && args is ActivityScrollableObject.eActivity)
        {
            ChangeActivity((ActivityScrollableObject.eActivity)args);
        }
    }
    #endregion

    #region MonoBehaviour Functions
    protected override void OnDestroy()
    {
        foreach (sActivityTray tray in m_ActivityTrays)
        {
            if (tray.m_ScrollData != null)
            {
                WatchUnlocks(tray.m_ScrollData, false);
            }
        }

        base.OnDestroy();
    }
    #endregion

    #region Protected Functions
    /// <summary>
    /// The trays are set up in Initialize, once the character is known.
    /// </summary>
    protected override void InitializeScrollData()
    {
    }
    #endregion

    #region Private Functions
    private void ChangeActivity(ActivityScrollableObject.eActivity activity)
    {
        // Choosing the activity already shown does nothing, so its items are not cleared and
        // rebuilt.
        if (activity == m_CurrentActivity)
        {
            return;
        }

        // Observers hear the removal notice while the old tray is still laid out and connected.
        NotifyObservers(REMOVE_GAME_ITEMS);
        ClearScrollController();
        DisconnectItemManager(m_ItemManager);

        // With no matching entry, Find returns a default struct, so the scroll data and manager
        // become null while m_CurrentActivity still takes the new value.
        sActivityTray tray = m_ActivityTrays.Find(entry => entry.m_Activity == activity);
        m_ScrollData = tray.m_ScrollData;
        m_ItemManager = tray.m_ItemManager;
        m_CurrentActivity = activity;

        // The new manager is connected before Layout, and the change notice is sent only after the
        // layout.
        ConnectItemManager(m_ItemManager);
        Layout();

        NotifyObservers(ACTIVITY_CHANGED);
        CheckCanBuyItem();
    }

    private void WatchUnlocks(StableScrollData scrollData, bool isWatching)
    {
        foreach (ScrollDataItem item in scrollData.ComponentList)
        {
            StableBaseTrayItem trayItem = item as StableBaseTrayItem;

            if (trayItem != null)
            {
                // Removing first keeps the handler from being added twice when the same data is
                // watched again. With isWatching false, this removal is all that happens.
                trayItem.OnItemUnlockedCallback -= OnTrayItemUnlocked;

                if (isWatching)
                {
                    trayItem.OnItemUnlockedCallback += OnTrayItemUnlocked;
                }
            }
        }
    }

    private void OnTrayItemUnlocked(string itemId)
    {
        // The observers receive a dictionary keyed by UNLOCKED_TRAY_ITEM, for example
        // {"UnlockedTrayItem": "HAT_01"}.
        NotifyObservers(new Dictionary<string, object> { { UNLOCKED_TRAY_ITEM, itemId } });
    }
    #endregion
}
