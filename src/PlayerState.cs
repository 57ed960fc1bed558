/// <summary>
/// A state of the rider during a ride; each kind of state has its own id.
/// </summary>
public abstract class PlayerState : State
{
    protected PlayerContext m_PlayerContext;

    public abstract ePlayerStateId Id { get; }

    protected override void Awake()
    {
        base.Awake();
        StateId = Id;
    }

    public override void AssignContext(Context context)
    {
        base.AssignContext(context);

        m_PlayerContext = context as PlayerContext;
        StateId = Id;
    }
}
