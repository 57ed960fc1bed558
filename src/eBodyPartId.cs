/*
 * Defines three body parts as type-safe enum instances. DIRT_PARTS lists them in HEAD, BODY, LEGS
 * order for index lookups, and implicit operators convert to and from their string values.
 */
using System.Collections.Generic;

public class eBodyPartId : TypeSafeEnum {
	public static readonly eBodyPartId HEAD = new eBodyPartId();
	public static readonly eBodyPartId BODY = new eBodyPartId();
	public static readonly eBodyPartId LEGS = new eBodyPartId();

	 public static readonly List<eBodyPartId> DIRT_PARTS = new List<eBodyPartId>() {
		HEAD,
		BODY,
		LEGS
	};

	public static implicit operator eBodyPartId(string value) {
		return TypeSafeEnum.CastedImplicitOperator<eBodyPartId>(value);
	}
	public static implicit operator string(eBodyPartId typeSafeEnum) {
		return typeSafeEnum.Value;
	}
}
