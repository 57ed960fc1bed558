/// <summary>
/// Fires when the Shield Powerup starts.
/// </summary>
public class PowerupShieldLoopState : TimeBasedPowerupLoopState {
	#region Properties/Accessors
	private PowerupShieldContext ShieldContext { get { return (m_PowerupContext as PowerupShieldContext); } }
	#endregion

	#region Base Class Overrides
	public override void UpdateState() {
        base.UpdateState();

        // Called every frame so the speed lines follow the current speed.
        ShieldContext.Shield.UpdateShield();

        // Powerup is about to end so to fade out using shield context
        if (ShieldContext.PowerupTimeLeft <= PowerupShield.FADE_SHIELD_TIME && !ShieldContext.Shield.IsFading) {
			ShieldContext.Shield.FadeOutAndDisable(
                delegate () { m_PowerupContext.PlayerContext.ToggleInvincibility(false); }
            );
        }
    }
	#endregion
}
