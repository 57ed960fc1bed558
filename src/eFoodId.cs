/*
 * Defines six food ids with string conversions from the TypeSafeEnum base, plus two fixed lists
 * grouping them.
 */
using System.Collections.Generic;

/// <summary>
/// IDs for foods
/// </summary>
public class eFoodId : TypeSafeEnum
{
    //-------- Food ---------------------------------------------------------
	public static readonly eFoodId APPLE = new eFoodId();
	public static readonly eFoodId CARROT = new eFoodId();
	public static readonly eFoodId CORN_COB = new eFoodId();
	public static readonly eFoodId BANANA = new eFoodId();
	public static readonly eFoodId WATERMELON = new eFoodId();
	public static readonly eFoodId GOLDEN_APPLE = new eFoodId();

    /// <summary>
    /// Lists every food declared above in declaration order. Static initializers run in textual
    /// order, so this list must stay below the fields it references or it would hold nulls.
    /// </summary>
    public static readonly List<eFoodId> ALL = new List<eFoodId>
    {
        APPLE,
        CARROT,
        CORN_COB,
        BANANA,
        WATERMELON,
        GOLDEN_APPLE
    };

    public static readonly List<eFoodId> SOFTFOOD = new List<eFoodId>
    {			
        BANANA,
        WATERMELON
    };

    //-------- Methods ---------------------------------------------------
    public static implicit operator eFoodId(string value) 
    {
        return CastedImplicitOperator<eFoodId>(value);
    }

    public static implicit operator string(eFoodId typeSafeEnum) 
    {
        // Throws NullReferenceException when given null.
        return typeSafeEnum.Value;
    }
}
