/*
 * Times projectile firing for a projectile powerup. It fires one shot as the state begins, then
 * another each time the accumulated frame time reaches the context's delay. At the end it fires
 * one final shot if the count still falls short.
 */
using UnityEngine;

/// <summary>
/// Contains code to handle firing projectiles.
/// </summary>
public class PowerupProjectileLoopState : TimeBasedPowerupLoopState {
	#region Private Variables
	PowerupProjectileContext m_ProjectileContext = null;
	float m_CurrentTime = 0f;
	#endregion

	#region Properties/Accessors
	private PowerupProjectileContext ProjectileContext { get {
			if (m_ProjectileContext == null) { m_ProjectileContext = m_PowerupContext as PowerupProjectileContext; }
			return m_ProjectileContext;
	} }
	#endregion

	#region Base Class Overrides
	public override void OnBegin() {
        base.OnBegin();
        m_CurrentTime = 0f;
        ProjectileContext.GenerateProjectile();
    }

    public override void UpdateState() {
        base.UpdateState();

        m_CurrentTime += Time.deltaTime;
        if (m_CurrentTime >= ProjectileContext.DelayBetweenProjectiles) {
            ProjectileContext.GenerateProjectile();
            // Subtracting instead of resetting carries the overshoot forward: a shot at 3.40 s
            // against a 3.333 s delay keeps about 0.07 s, so later shots do not drift late.
            m_CurrentTime -= ProjectileContext.DelayBetweenProjectiles;
        }
    }

    public override void OnEnd() {
        base.OnEnd();

        // Making sure the goal is achieved, forcing the generation of a remaining projectile
        if (!ProjectileContext.HasFiredAllProjectiles) {
            ProjectileContext.GenerateProjectile();
        }
    }
	#endregion
}
