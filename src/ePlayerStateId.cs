/// <summary>
/// Ids of the rider's states during a ride.
/// </summary>
public class ePlayerStateId : TypeSafeEnum
{
    /// <summary>
    /// Six ids, each one static instance built when the class initializes; with no conversion from
    /// string, states are picked only through these fields.
    /// </summary>
    public static readonly ePlayerStateId ACCELERATION_STATE = new ePlayerStateId();
    public static readonly ePlayerStateId RESPAWN_STATE = new ePlayerStateId();
    public static readonly ePlayerStateId INSERT_COINS_STATE = new ePlayerStateId();
    public static readonly ePlayerStateId FAILEDRUN_STATE = new ePlayerStateId();
    public static readonly ePlayerStateId GAME_OVER_STATE = new ePlayerStateId();
    public static readonly ePlayerStateId SUCCESSFULRUN_STATE = new ePlayerStateId();

    /// <summary>
    /// A null id throws NullReferenceException here, since Value is read unchecked.
    /// </summary>
    public static implicit operator string(ePlayerStateId typeSafeEnum) { return typeSafeEnum.Value; }
}
