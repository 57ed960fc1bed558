/// <summary>
/// Last state of a time based powerup: hides the powerup outline, then stops the powerup.
/// </summary>
public class PowerupEndState : PowerupState
{
    public override void OnBegin()
    {
        base.OnBegin();

        m_PowerupContext.ToggleOutlineQuad(false, false, null);
    }

    public override void OnEnd()
    {
        base.OnEnd();

        m_PowerupContext.StopPowerup();
    }

    public override string GetNextStateId()
    {
        return null;
    }
}
