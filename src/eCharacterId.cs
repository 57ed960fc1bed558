/*
 * Defines the ten character ids as type-safe enum instances, with implicit conversions to and from
 * their string values through the base helper.
 */
using System.Collections.Generic;

public class eCharacterId : TypeSafeEnum {
	public static readonly eCharacterId CRIMSON = new eCharacterId();
	public static readonly eCharacterId LILY = new eCharacterId();
	public static readonly eCharacterId MAPLE = new eCharacterId();
	public static readonly eCharacterId MINT = new eCharacterId();
	public static readonly eCharacterId OAKHEART = new eCharacterId();
	public static readonly eCharacterId ORCHID = new eCharacterId();
	public static readonly eCharacterId ROSE = new eCharacterId();
	public static readonly eCharacterId STAR_FLOWER = new eCharacterId();
	public static readonly eCharacterId THORN = new eCharacterId();
	public static readonly eCharacterId VIOLET = new eCharacterId();

	 /// <summary>
	 /// The order differs from the declaration order, so code walking ALL meets LILY first and
	 /// ORCHID last.
	 /// </summary>
	 public static readonly List<eCharacterId> ALL = new List<eCharacterId>() {
		LILY,
		CRIMSON,
		MAPLE,
		OAKHEART,
		ROSE,
		STAR_FLOWER,
		THORN,
		VIOLET,
		MINT,
		ORCHID
	};

	public static implicit operator eCharacterId(string value) {
		return TypeSafeEnum.CastedImplicitOperator<eCharacterId>(value);
	}
	public static implicit operator string(eCharacterId typeSafeEnum) {
		return typeSafeEnum.Value;
	}
}
