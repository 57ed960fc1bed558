/*
 * Sets up and starts the shield powerup. Initialize hands the player context to the shield so it
 * can attach itself to the player. StartPowerup starts the looping sound, shows the shield and
 * makes the player invincible.
 */
using UnityEngine;

/// <summary>
/// Contexts for a Character Powerup that makes them invincible if they have this Powerup active.
/// </summary>
public class PowerupShieldContext : TimeBasedPowerupContext {
#region Constants
    const string CONFIG_DURATION_KEY = "Duration";
#endregion

#region Serialized Variables
    [SerializeField] PowerupShield m_Shield;
#endregion

#region Properties/Accessors
	public PowerupShield Shield { get{ return m_Shield; } }
#endregion

#region Base Class Overrides
	public override void Initialize(PlayerContext playerContext, InGameCharacterBehaviour characterBehaviour, PetalGenerator petalGenerator, EmberGenerator emberGenerator, ObstacleGenerator obstacleGenerator) {
        base.Initialize(playerContext, characterBehaviour, petalGenerator, emberGenerator, obstacleGenerator);

        m_Shield.Initialize(playerContext);
    }

    public override void StartPowerup() {
        base.StartPowerup();

        PlayLoopingSFX();

        m_Shield.Activate();
        // Invincibility is switched off by the loop state's fade callback and by the end state.
        m_PlayerContext.ToggleInvincibility(true);
    }
#endregion
}
