/// <summary>
/// The rider fell into a chasm: waits until the camera has put it back on the path, then runs
/// again from the start speed (or is out of hearts).
/// </summary>
public class PlayerRespawnState : PlayerState
{
    public override ePlayerStateId Id { get { return ePlayerStateId.RESPAWN_STATE; } }

    public override void OnBegin()
    {
        base.OnBegin();

        GameEvents.Register(GameEvent.OnRespawned, this);
    }

    public override void OnEnd()
    {
        base.OnEnd();

        GameEvents.Unregister(GameEvent.OnRespawned, this);
    }

    public override string GetNextStateId()
    {
        return m_PlayerContext.PlayerHealth > 0 ? ePlayerStateId.ACCELERATION_STATE : ePlayerStateId.INSERT_COINS_STATE;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameEvents.Unregister(GameEvent.OnRespawned, this);
    }

    private void OnRespawned(object sender, params object[] args)
    {
        m_PlayerContext.IsRespawning = true;
        // A ratio of 0 is the start speed.
        FrameUpdateVariables.SetSpeed(0f);
        m_IsDone = true;
    }
}
