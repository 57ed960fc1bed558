/// <summary>
/// The fixed states of the ride intro; the enhancement states carry their own ids.
/// </summary>
public class eRideIntroStateId : TypeSafeEnum
{
    public static readonly eRideIntroStateId SHOW_BLACK_BARS = new eRideIntroStateId();
    public static readonly eRideIntroStateId HIDE_BLACK_BARS = new eRideIntroStateId();

    public static implicit operator string(eRideIntroStateId typeSafeEnum) { return typeSafeEnum == null ? null : typeSafeEnum.Value; }
}
