using System.Collections.Generic;

/// <summary>
/// Weather kinds of the ride; the names match the weather keys of the Biomes file and the obstacle
/// weather lists.
/// </summary>
public class eWeatherId : TypeSafeEnum
{
    public static readonly eWeatherId NONE = new eWeatherId();
    public static readonly eWeatherId FINE = new eWeatherId();
    public static readonly eWeatherId LIGHT_RAIN = new eWeatherId();
    public static readonly eWeatherId RAIN = new eWeatherId();
    public static readonly eWeatherId STORM = new eWeatherId();
    public static readonly eWeatherId SANDSTORM = new eWeatherId();
    public static readonly eWeatherId FOG = new eWeatherId();
    public static readonly eWeatherId MIST = new eWeatherId();

    public static implicit operator eWeatherId(string value) { return CastedImplicitOperator<eWeatherId>(value); }
    public static implicit operator string(eWeatherId typeSafeEnum) { return typeSafeEnum == null ? null : typeSafeEnum.Value; }
}
