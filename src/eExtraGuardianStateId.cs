/// <summary>
/// States of a companion rider: hidden, catching up with the player, running beside the player,
/// and taking off ahead at the end of a side-scrolling stretch.
/// </summary>
public class eExtraGuardianStateId : TypeSafeEnum
{
    public static readonly eExtraGuardianStateId HIDDEN_STATE = new eExtraGuardianStateId();
    public static readonly eExtraGuardianStateId CATCHUP_STATE = new eExtraGuardianStateId();
    public static readonly eExtraGuardianStateId MATCHING_STATE = new eExtraGuardianStateId();
    public static readonly eExtraGuardianStateId TAKEOFF_STATE = new eExtraGuardianStateId();

    public static implicit operator string(eExtraGuardianStateId typeSafeEnum) { return typeSafeEnum == null ? null : typeSafeEnum.Value; }
}
