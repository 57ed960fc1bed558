/*
 * Builds one named TelemetryEvent per game action, adds its string parameters and logs it through
 * the telemetry wrapper singleton, always with false as the second LogEvent argument. Most methods
 * delegate to the private Send overloads (no parameter, or one name/value pair) or to SendStep
 * (step, item, ftux). DailyReward_Triggered and RoomDecoration_Steps build their events inline
 * because their parameter names differ. Callers pass every value already formatted as a string.
 */
using TelraTia.Extensions.CustomTelemetry;

/// <summary>
/// The game's analytics events: funnels for runs, stable activities, purchases, ads and the daily
/// reward, each sent through LandanoTelemetryWrapper.
/// </summary>
public static class Telemetry
{
    #region Public Methods
    public static void Run_Started()
    {
        Send("RUN.STARTED");
    }

    /// <summary>
    /// choice is what the player picked on the failed-run menu (main_menu, stable or retry).
    /// </summary>
    public static void Run_Lost(string choice)
    {
        // Example: Run_Lost("retry") logs RUN.LOST with one parameter, choice = "retry".
        Send("RUN.LOST", "choice", choice);
    }

    public static void Heart_Lost()
    {
        Send("RUN.HEART_LOST");
    }

    /// <summary>
    /// continued here and doubledEmbers below arrive as strings; this class neither converts nor
    /// checks them.
    /// </summary>
    public static void PayoffScene_LostRunTriggered(string continued)
    {
        Send("PAYOFF.LOST_RUN", "continued", continued);
    }

    public static void PayoffScene_SuccessRunTriggered(string doubledEmbers)
    {
        Send("PAYOFF.SUCCESS_RUN", "doubled_embers", doubledEmbers);
    }

    public static void EndlessMode_Unlocked(string characterId)
    {
        // The character id goes under the key character, the same key that Character_Selected and
        // MainMenu_LockedBox_Clicked use.
        Send("ENDLESS_MODE.UNLOCKED", "character", characterId);
    }

    public static void Character_Selected(string characterId)
    {
        Send("MAIN_MENU.CHARACTER_SELECTED", "character", characterId);
    }

    public static void MainMenu_LockedBox_Clicked(string characterId)
    {
        Send("MAIN_MENU.LOCKED_BOX_CLICKED", "character", characterId);
    }

    public static void Collection_LockedBox_Clicked(string itemId)
    {
        Send("COLLECTION.LOCKED_BOX_CLICKED", "item", itemId);
    }

    public static void PurchaseFunnel(string itemId)
    {
        Send("PURCHASE.FUNNEL", "item", itemId);
    }

    /// <summary>
    /// location is the screen that offered the rewarded ad.
    /// </summary>
    public static void IncentivizedAdFunnel(string location)
    {
        Send("INCENTIVIZED_AD.FUNNEL", "location", location);
    }

    public static void DailyReward_Triggered(string viewCount, string withAd, string isInternetReachable)
    {
        // Built inline because its three parameters, view_count, with_ad and internet_reachable,
        // do not fit SendStep's fixed step, item and ftux names.
        TelemetryEvent telemetryEvent = new TelemetryEvent("DAILY_REWARD.TRIGGERED");
        telemetryEvent.AddParameter("view_count", viewCount);
        telemetryEvent.AddParameter("with_ad", withAd);
        telemetryEvent.AddParameter("internet_reachable", isInternetReachable);
        LandanoTelemetryWrapper.Instance.LogEvent(telemetryEvent, false);
    }

    public static void Achievement_Triggered(string trophyId)
    {
        Send("ACHIEVEMENT.TRIGGERED", "trophy", trophyId);
    }

    public static void Achievement_Redeemed(string trophyId)
    {
        Send("ACHIEVEMENT.REDEEMED", "trophy", trophyId);
    }

    /// <summary>
    /// Carries no parameter, unlike the per-trophy events above, which use the key trophy.
    /// </summary>
    public static void Achievement_Complete()
    {
        Send("ACHIEVEMENT.ALL_COMPLETE");
    }

    public static void StableFTUX_Started(string activity)
    {
        // activity goes under the same key for both STARTED and COMPLETED, so the two events can
        // be paired per activity.
        Send("STABLE_FTUX.STARTED", "activity", activity);
    }

    public static void StableFTUX_Completed(string activity)
    {
        Send("STABLE_FTUX.COMPLETED", "activity", activity);
    }

    public static void Feeding_Started()
    {
        Send("FEEDING.STARTED");
    }

    public static void Feeding_Steps(string step, string itemId, string isFtux)
    {
        // Example: Feeding_Steps("2", "apple", "true") logs FEEDING.STEP with step = "2", item =
        // "apple", ftux = "true".
        SendStep("FEEDING.STEP", step, itemId, isFtux);
    }

    public static void Feeding_Completed()
    {
        Send("FEEDING.COMPLETED");
    }

    public static void Grooming_Started()
    {
        Send("GROOMING.STARTED");
    }

    public static void Grooming_Steps(string step, string itemId, string isFtux)
    {
        SendStep("GROOMING.STEP", step, itemId, isFtux);
    }

    public static void Grooming_Completed()
    {
        Send("GROOMING.COMPLETED");
    }

    public static void ArmorSelection_Started()
    {
        Send("ARMOR_SELECTION.STARTED");
    }

    public static void ArmorSelection_Equipped(string armourId)
    {
        // The parameter key is spelled armour, while the event name uses ARMOR.
        Send("ARMOR_SELECTION.EQUIPPED", "armour", armourId);
    }

    public static void RoomDecoration_Started()
    {
        Send("ROOM_DECORATION.STARTED");
    }

    public static void RoomDecoration_Steps(string step, string itemId, string isDrag)
    {
        // Works like SendStep, but the third parameter is drag instead of ftux, so it cannot reuse
        // that helper.
        TelemetryEvent telemetryEvent = new TelemetryEvent("ROOM_DECORATION.STEP");
        telemetryEvent.AddParameter("step", step);
        telemetryEvent.AddParameter("item", itemId);
        telemetryEvent.AddParameter("drag", isDrag);
        LandanoTelemetryWrapper.Instance.LogEvent(telemetryEvent, false);
    }

    public static void RoomDecoration_Placed(string itemId)
    {
        Send("ROOM_DECORATION.PLACED", "item", itemId);
    }
    #endregion

    #region Private Methods
    private static void Send(string eventName)
    {
        // Logs an event that has only a name.
        LandanoTelemetryWrapper.Instance.LogEvent(new TelemetryEvent(eventName), false);
    }

    private static void Send(string eventName, string parameterName, string value)
    {
        TelemetryEvent telemetryEvent = new TelemetryEvent(eventName);
        // Exactly one parameter is added, and a null value is handed to AddParameter as it is.
        telemetryEvent.AddParameter(parameterName, value);
        LandanoTelemetryWrapper.Instance.LogEvent(telemetryEvent, false);
    }

    private static void SendStep(string eventName, string step, string itemId, string isFtux)
    {
        TelemetryEvent telemetryEvent = new TelemetryEvent(eventName);
        // Every caller gets parameters in the same order: step, item, ftux.
        telemetryEvent.AddParameter("step", step);
        telemetryEvent.AddParameter("item", itemId);
        telemetryEvent.AddParameter("ftux", isFtux);
        LandanoTelemetryWrapper.Instance.LogEvent(telemetryEvent, false);
    }
    #endregion
}
