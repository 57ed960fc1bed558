/// <summary>
/// Ids of the ride camera states.
/// </summary>
public class eCameraStateId : TypeSafeEnum
{
    /// <summary>
    /// Each id is one static instance, built once when the class initializes; none gets a value
    /// here, so the string conversions read the Value that the inherited TypeSafeEnum gives it.
    /// </summary>
    public static readonly eCameraStateId BASE_STATE = new eCameraStateId();
    public static readonly eCameraStateId SIDE_STATE = new eCameraStateId();
    public static readonly eCameraStateId SLOWDOWN_STATE = new eCameraStateId();
    public static readonly eCameraStateId HILLSLIDE_CHECK_STATE = new eCameraStateId();
    public static readonly eCameraStateId LEAP_OF_FAITH_FALL_END_STATE = new eCameraStateId();
    public static readonly eCameraStateId SPEED_BURST_STATE = new eCameraStateId();

    public static implicit operator eCameraStateId(string value) { return CastedImplicitOperator<eCameraStateId>(value); }
    /// <summary>
    /// Value is read without a null check, so converting a null id throws NullReferenceException.
    /// </summary>
    public static implicit operator string(eCameraStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
