/*
 * Declares five biome values as static instances of a type-safe enum and lists them in ALL in
 * declaration order. It converts implicitly from a string through the base class helper, and to a
 * string through Value.
 */
using System.Collections.Generic;

[System.Serializable]
public class eBiomeId : TypeSafeEnum
{
    // STATIC ================================

    public static readonly eBiomeId EVERBLOOM_WOODS = new eBiomeId();
    public static readonly eBiomeId FLOWER_FIELDS = new eBiomeId();
    public static readonly eBiomeId TUNDRA_FOREST = new eBiomeId();
    public static readonly eBiomeId DESERT = new eBiomeId();
    public static readonly eBiomeId JUNGLE = new eBiomeId();

    public static readonly List<eBiomeId> ALL = new List<eBiomeId> { EVERBLOOM_WOODS, FLOWER_FIELDS, TUNDRA_FOREST, DESERT, JUNGLE };

    // CONVERSION ============================

    public static implicit operator eBiomeId(string value) { return CastedImplicitOperator<eBiomeId>(value); }
    public static implicit operator string (eBiomeId typeSafeEnum) { return typeSafeEnum.Value; }
}
