/// <summary>
/// Type-safe ids of the steps of a stable activity's tutorial, convertible to and from their string
/// value (the ids of the tutorial's states).
/// </summary>
public class eStableFtuxStateId : TypeSafeEnum
{
    public static implicit operator string(eStableFtuxStateId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }

    /// <summary>The activity's items are in the tray: the player is shown one to tap.</summary>
    public static readonly eStableFtuxStateId ITEM_IN_TRAY = new eStableFtuxStateId();
    /// <summary>A locked item was tapped: the purchase popup opens.</summary>
    public static readonly eStableFtuxStateId PURCHASE_ITEM = new eStableFtuxStateId();
    /// <summary>The purchase popup closed without a purchase.</summary>
    public static readonly eStableFtuxStateId RETURN_FROM_PURCHASE_NO_ITEM = new eStableFtuxStateId();
    /// <summary>An item is in play (bought, placed or picked): the player is taught to use it.</summary>
    public static readonly eStableFtuxStateId TEACH_ACTIVITY = new eStableFtuxStateId();
    /// <summary>An item is being dragged in the scene.</summary>
    public static readonly eStableFtuxStateId DRAGGING_ITEM = new eStableFtuxStateId();
    /// <summary>The activity was done (fed, brushed clean).</summary>
    public static readonly eStableFtuxStateId ACTIVITY_COMPLETE = new eStableFtuxStateId();
    /// <summary>The tutorial is ended at once.</summary>
    public static readonly eStableFtuxStateId FORCE_FINISH_ACTIVITY_FTUX = new eStableFtuxStateId();
}
