/// <summary>
/// The states of the fairy guide's context.
/// </summary>
public class eFairyGuideStateId : TypeSafeEnum
{
    /// <summary>
    /// Seven ids, each one static instance built when the class initializes; with no conversion
    /// from string, code gets a state only through these fields.
    /// </summary>
    public static readonly eFairyGuideStateId IDLE_STATE = new eFairyGuideStateId();
    public static readonly eFairyGuideStateId TAP_ME_STATE = new eFairyGuideStateId();
    public static readonly eFairyGuideStateId FLYING_STATE = new eFairyGuideStateId();
    public static readonly eFairyGuideStateId GIGGLING_STATE = new eFairyGuideStateId();
    public static readonly eFairyGuideStateId WHEEL_STATE = new eFairyGuideStateId();
    public static readonly eFairyGuideStateId LOOK_AT_STATE = new eFairyGuideStateId();
    public static readonly eFairyGuideStateId BRUSH_STATE = new eFairyGuideStateId();

    /// <summary>
    /// Value is read without a null check, so a null id throws NullReferenceException here.
    /// </summary>
    public static implicit operator string(eFairyGuideStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
