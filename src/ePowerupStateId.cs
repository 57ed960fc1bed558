/// <summary>
/// Ids of the states of a time based powerup.
/// </summary>
public class ePowerupStateId : TypeSafeEnum
{
    public static readonly ePowerupStateId BEGIN_STATE = new ePowerupStateId();
    public static readonly ePowerupStateId LOOP_STATE = new ePowerupStateId();
    public static readonly ePowerupStateId END_STATE = new ePowerupStateId();

    public static implicit operator string(ePowerupStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
