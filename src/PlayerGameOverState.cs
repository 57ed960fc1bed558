/// <summary>
/// After a lost run: the rider stands still while the failed run payoff plays.
/// </summary>
public class PlayerGameOverState : PlayerState
{
    public override ePlayerStateId Id { get { return ePlayerStateId.GAME_OVER_STATE; } }

    public override void OnBegin()
    {
        base.OnBegin();

        m_PlayerContext.EndRun(false);
    }
}
