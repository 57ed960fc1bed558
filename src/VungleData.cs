/// <summary>
/// Defines two option sets whose values come from declaration order.
/// </summary>
public enum VungleAdOrientation
{
    AutoRotate,
    MatchVideo
}
public enum VungleGender
{
    /// <summary>
    /// Because None is -1, Male takes 0 and Female 1.
    /// </summary>
    None = -1,
    Male,
    Female
}
