/// <summary>
/// Fires when the Shield Powerup is about to end to turn off its invincibility.
/// </summary>
public class PowerupShieldEndState : PowerupEndState {
	#region Base Class Overrides
	public override void OnBegin() {
        // Turns invincibility off and hides the shield before the base end logic runs. This also
        // covers the case where no fade finished.
        m_PowerupContext.PlayerContext.ToggleInvincibility(false);
        (m_PowerupContext as PowerupShieldContext).Shield.Disable();

        base.OnBegin();

        // Stopping Looping SFX
        m_PowerupContext.StopLoopingSFX(false);
    }
	#endregion
}
