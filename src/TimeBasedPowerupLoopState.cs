/// <summary>
/// The active part of a time based powerup: it lasts until the powerup's time is spent.
/// </summary>
public class TimeBasedPowerupLoopState : PowerupState
{
    protected override bool HasEnded
    {
        get { return m_PowerupContext.PowerupTimeLeft <= 0f; }
    }

    public override string GetNextStateId()
    {
        return ePowerupStateId.END_STATE;
    }
}
