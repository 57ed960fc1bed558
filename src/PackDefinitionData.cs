/// <summary>
/// Declares the pack values as static read-only instances of a type-safe enum: UNLOCK_ALL plus the
/// same ten names as eCharacterId. Unlike eBodyPartId and eCharacterId, it declares no string
/// conversions and no list of its members.
/// </summary>
public class PackDefinitionData : TypeSafeEnum {

	 public static readonly PackDefinitionData UNLOCK_ALL = new PackDefinitionData();
	 public static readonly PackDefinitionData CRIMSON = new PackDefinitionData();
	 public static readonly PackDefinitionData LILY = new PackDefinitionData();
	 public static readonly PackDefinitionData MAPLE = new PackDefinitionData();
	 public static readonly PackDefinitionData MINT = new PackDefinitionData();
	 public static readonly PackDefinitionData OAKHEART = new PackDefinitionData();
	 public static readonly PackDefinitionData ORCHID = new PackDefinitionData();
	 public static readonly PackDefinitionData ROSE = new PackDefinitionData();
	 public static readonly PackDefinitionData STAR_FLOWER = new PackDefinitionData();
	 public static readonly PackDefinitionData THORN = new PackDefinitionData();
	 public static readonly PackDefinitionData VIOLET = new PackDefinitionData();

}
