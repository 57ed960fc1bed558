/// <summary>
/// Time facts shared between views.
/// </summary>
public static class TimeHelper
{
    /// <summary>
    /// Set by the treetop while its daily reward lock is open.
    /// </summary>
    public static bool DailyRewardReady { get; set; }
}
