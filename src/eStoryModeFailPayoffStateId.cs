/// <summary>
/// Ids of the states of the failed story run payoff.
/// </summary>
public class eStoryModeFailPayoffStateId : TypeSafeEnum
{
    /// <summary>
    /// Each state is its own static instance; the string form used as a state id comes from the
    /// Value that TypeSafeEnum holds.
    /// </summary>
    public static readonly eStoryModeFailPayoffStateId DOUBLE_EMBERS_STATE = new eStoryModeFailPayoffStateId();
    public static readonly eStoryModeFailPayoffStateId POPUP_STATE = new eStoryModeFailPayoffStateId();
    public static readonly eStoryModeFailPayoffStateId RESET_STATE = new eStoryModeFailPayoffStateId();
    public static readonly eStoryModeFailPayoffStateId END_STATE = new eStoryModeFailPayoffStateId();

    /// <summary>
    /// Lets a payoff state id be passed wherever a string state id is expected, giving its Value.
    /// </summary>
    public static implicit operator string(eStoryModeFailPayoffStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
