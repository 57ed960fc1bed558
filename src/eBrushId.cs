/*
 * Declares brush identifiers as type-safe enum values, plus two ready-made lists: every brush, and
 * the plain colour brushes. String conversion in both directions works as in eArmourId, through
 * the base-class helper and the Value property.
 */
using System.Collections.Generic;

public class eBrushId : TypeSafeEnum
{
    public static implicit operator eBrushId(string value)
    {
        return CastedImplicitOperator<eBrushId>(value);
    }
    
    public static implicit operator string(eBrushId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }

    public static readonly eBrushId DEFAULT = new eBrushId();
    public static readonly eBrushId PINK = new eBrushId();
    public static readonly eBrushId YELLOW = new eBrushId();
    public static readonly eBrushId BLUE = new eBrushId();
    public static readonly eBrushId RED = new eBrushId();
    public static readonly eBrushId GREEN = new eBrushId();
    public static readonly eBrushId ORANGE = new eBrushId();
    public static readonly eBrushId WHITE = new eBrushId();
    public static readonly eBrushId STAR = new eBrushId();
    public static readonly eBrushId SOAPY = new eBrushId();
    public static readonly eBrushId FLOWER = new eBrushId();
    public static readonly eBrushId RAINBOW = new eBrushId();
    public static readonly eBrushId SNOWFLAKE = new eBrushId();
    public static readonly eBrushId FLAME = new eBrushId();
    public static readonly eBrushId MUSIC = new eBrushId();
    public static readonly eBrushId HEART = new eBrushId();
    public static readonly eBrushId GOLD = new eBrushId();
    public static readonly eBrushId CONFETTI = new eBrushId();
    public static readonly eBrushId WING = new eBrushId();
    public static readonly eBrushId CANDY = new eBrushId();
    
    /// <summary>
    /// Static fields initialise in textual order, so these lists must stay below the brush
    /// declarations or they would hold nulls. ALL names all twenty brushes.
    /// </summary>
    public static readonly List<eBrushId> ALL = new List<eBrushId>() {DEFAULT, PINK, YELLOW, BLUE, RED, GREEN, ORANGE, WHITE, STAR, SOAPY, FLOWER, RAINBOW, SNOWFLAKE, FLAME, MUSIC, HEART, GOLD, CONFETTI, WING, CANDY};
    /// <summary>
    /// The seven colour variants, leaving out DEFAULT and the twelve brushes from STAR onwards.
    /// </summary>
    public static readonly List<eBrushId> COLOURED_VARIANTS = new List<eBrushId>() {PINK, YELLOW, BLUE, RED, GREEN, ORANGE, WHITE};
}
