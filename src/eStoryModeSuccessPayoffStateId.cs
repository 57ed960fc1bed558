/// <summary>
/// Ids of the states of the successful story run payoff.
/// </summary>
public class eStoryModeSuccessPayoffStateId : TypeSafeEnum
{
    /// <summary>
    /// Fourteen ids, each a single static instance built when the class initializes; declaration
    /// order fixes only the order of construction, not the order in which the payoff goes through
    /// its states.
    /// </summary>
    public static readonly eStoryModeSuccessPayoffStateId BREAK_AWAY_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId DOUBLE_EMBERS_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId LOAD_RIDE_END_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId LOAD_TREETOP_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId LOAD_MAIN_MENU_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId SCOREBOARD_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId BUD_BLOOM_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId BRANCH_COMPLETE_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId GAME_COMPLETE_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId NEW_BRANCHES_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId TRANSITION_TO_CAROUSEL_STATE = new eStoryModeSuccessPayoffStateId();
    /// <summary>
    /// This id and DAILY_BONUS_STATE below are separate instances, so each is its own state; a
    /// shared part of the names links nothing in this class.
    /// </summary>
    public static readonly eStoryModeSuccessPayoffStateId LOAD_TREETOP_DAILY_BONUS_STATE = new eStoryModeSuccessPayoffStateId();
    public static readonly eStoryModeSuccessPayoffStateId DAILY_BONUS_STATE = new eStoryModeSuccessPayoffStateId();
    /// <summary>
    /// Just one more instance: nothing in this class marks it as final.
    /// </summary>
    public static readonly eStoryModeSuccessPayoffStateId END_STATE = new eStoryModeSuccessPayoffStateId();

    /// <summary>
    /// There is no conversion from string, and Value is read without a null check, so converting a
    /// null id throws NullReferenceException.
    /// </summary>
    public static implicit operator string(eStoryModeSuccessPayoffStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
