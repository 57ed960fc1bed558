/*
 * Base for powerups that fire projectiles at a steady rate across the powerup duration. The count
 * is the duration divided by the configured spacing, rounded, and Initialize turns that count back
 * into an exact delay. A loop state calls GenerateProjectile, which here only counts the shot and
 * plays a sound; subclasses extend it to spawn something. StopPowerup removes the spawned
 * projectiles still under this object.
 */
using TelraTia.Extensions;
using JalriZa.Extensions;
using UnityEngine;

/// <summary>
/// Context tied to the Powerup containing the methods to fire projectiles.
/// </summary>
public class PowerupProjectileContext : TimeBasedPowerupContext {
#region Constants
    const string CONFIG_KEY_PROJECTILE_SPEED   = "ProjectileSpeed";
    const string CONFIG_KEY_TIME_BTW_PROJECTILES = "TimeBetweenProjectiles";
    const float DEFAULT_TIME_BTW_PROJECTILES = 3.33f;
#endregion

#region Serialized Variables
    [Header("Original Asset")]
    [SerializeField] protected Projectile m_SourceProjectile;
#endregion

#region Private Variables
    int m_NbFiredProjectiles = 0;
    float m_DelayBetweenProjectiles = 0f;
#endregion

#region Properties/Accessors
    public float DelayBetweenProjectiles { get { return m_DelayBetweenProjectiles; } }
    public bool HasFiredAllProjectiles { get { return m_NbFiredProjectiles >= NbOfProjectiles; } }
    protected float ProjectileSpeed { get { return GetFloatProperty(CONFIG_KEY_PROJECTILE_SPEED, Projectile.DEFAULT_PROJECTILE_SPEED); } }
    /// <summary>
    /// Example: a 10 s duration with the 3.33 s default spacing gives 3.003, which rounds to 3
    /// projectiles.
    /// </summary>
    protected int NbOfProjectiles { get { return Mathf.RoundToInt(PowerupDuration / GetFloatProperty(CONFIG_KEY_TIME_BTW_PROJECTILES, DEFAULT_TIME_BTW_PROJECTILES)); } }
#endregion

#region Base Class Overrides
    public override void Initialize(PlayerContext playerContext, InGameCharacterBehaviour characterBehaviour, PetalGenerator petalGenerator, EmberGenerator emberGenerator, ObstacleGenerator obstacleGenerator) {
        base.Initialize(playerContext, characterBehaviour, petalGenerator, emberGenerator, obstacleGenerator);

        // NOTE: You can't rely on the Active state of the Source Projectile because it's possible that the original Prefab was set to Active
        m_SourceProjectile.gameObject.SetActive(false);

        // Calculate how long to wait between spawning projectiles
        m_DelayBetweenProjectiles = PowerupDuration / NbOfProjectiles;
    }

    public override void StartPowerup() {
        base.StartPowerup();
        m_NbFiredProjectiles = 0;
    }

    public override void StopPowerup() {
        base.StopPowerup();
        DestroyProjectiles(false);
    }
#endregion

#region Protected/Private Methods
    public virtual void GenerateProjectile() {
        m_NbFiredProjectiles++;

        PlayRandomSFX();
    }

	/// <summary>
	/// Clones come from the deactivated source, so they start inactive until Projectile.StartMoving
	/// activates them. Returns null when there is no source or the clone is not a T.
	/// </summary>
	protected T CreateProjectile<T>() where T : Projectile {
        if (m_SourceProjectile != null) {
            Projectile projectile = Object.Instantiate(m_SourceProjectile);
            if (projectile != null && projectile is T) {
                projectile.transform.parent = transform;
                return projectile as T;
            }
        }

        return null;
	}

    /// <summary>
    /// Covers clones from CreateProjectile because they were parented here; the source asset is
    /// skipped so it stays usable for the next activation.
    /// </summary>
    protected void DestroyProjectiles(bool immediate = true) {
        Projectile[] projectiles = GetComponentsInChildren<Projectile>();
        foreach (Projectile projectile in projectiles) {
            if (projectile != m_SourceProjectile) {
                projectile.DestroyProjectile(immediate);
            }
        }
    }
#endregion
}
