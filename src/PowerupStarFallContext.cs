/*
 * Fires falling stars during the star-fall powerup and recycles their trail and explosion particle
 * systems through two stacks. A device-tier method pushes a template onto each stack, and
 * Initialize clones whatever template a stack holds to fill it. GenerateProjectile equips each new
 * star from the pools and aims it far enough ahead of the player. When a star's impact ends, it
 * calls ReleaseParticleSystems, which returns both systems to their stacks for later stars.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerupStarFallContext : PowerupProjectileContext {
#region Constants
    const float MIN_ALLOWABLE_SPEED_RATIO = 0.3f;
#endregion

#region Serialized Variables
    [Header("Falling Star Effects")]
    [SerializeField] Transform m_EffectIdleAnchor;

    [Header("Spawn Variables")]
    [SerializeField] MinMaxFloat m_MinSpawnRange = new MinMaxFloat(30f, 45f);

    [SerializeField] TieredOptimizationDictionaries.OptimizedParticleSystems m_OptimizedTrails = new TieredOptimizationDictionaries.OptimizedParticleSystems();
    Stack<ParticleSystem> m_TrailPool = new Stack<ParticleSystem>();
    [SerializeField] TieredOptimizationDictionaries.OptimizedParticleSystems m_OptimizedExplosions = new TieredOptimizationDictionaries.OptimizedParticleSystems();
    Stack<ParticleSystem> m_ExplosionPool = new Stack<ParticleSystem>();
#endregion

#region Properties/Accessors
    /// <summary>
    /// Floors the speed used for landing placement at 30% of max speed, so a slow or stopped player
    /// still gets the star some distance ahead. Example: max speed 20 and current speed 4 gives 6.
    /// </summary>
    float CharacterSpeed { get { return Mathf.Max(MIN_ALLOWABLE_SPEED_RATIO * FrameUpdateVariables.MaxSpeed, FrameUpdateVariables.Speed); } }
#endregion
#region Base Class Overrides
	public override void Initialize(PlayerContext playerContext, InGameCharacterBehaviour characterBehaviour, PetalGenerator petalGenerator, EmberGenerator emberGenerator, ObstacleGenerator obstacleGenerator) {
	    base.Initialize(playerContext, characterBehaviour, petalGenerator, emberGenerator, obstacleGenerator);

        // Makes sure there's an Effect Idle Anchor
        if (m_EffectIdleAnchor == null) { m_EffectIdleAnchor = transform; }

        // Using the first particle system to instantiate more from
        if (m_TrailPool.Count >= 1) {
            // The template on top of the stack is cloned until the pool holds more than half the
            // projectile count.
            PopulatePool(m_TrailPool.Peek(), m_TrailPool);
        }
        if (m_ExplosionPool.Count >= 1) {
            PopulatePool(m_ExplosionPool.Peek(), m_ExplosionPool);
        }
	}

    public override void GenerateProjectile() {
        base.GenerateProjectile();

        var fallingStar = CreateProjectile<FallingStar>();
        if (fallingStar != null) {
            fallingStar.TrailEffect = RemoveFromPool(m_TrailPool);
            fallingStar.ExplosionEffect = RemoveFromPool(m_ExplosionPool);

            // Initialize Star to start moving by setting its global position
            fallingStar.Initialize(m_PlayerContext, m_PetalGenerator, ReleaseParticleSystems);
            // Make sure the Star will hit the ground in front of the Player after the max fall they can experience and a buffer time
            float offset = m_MinSpawnRange.GetRandomValue() + fallingStar.ApproximateFallTime * CharacterSpeed;
            // The offset is the random buffer plus the distance the player covers during the fall.
            // Example: a buffer of 40, a fall of 8.5 s and a speed of 6 put the landing point 91
            // units ahead.
            fallingStar.StartMoving(FrameUpdateVariables.CenteredPosition, offset);
        }
    }

    private void ReleaseParticleSystems(FallingStar star) {
        if (star != null) {
            // Releasing Trail and Explostion systems to their respective pools to reuse them
            AddToPool(star.TrailEffect, m_TrailPool);
            star.TrailEffect = null;

            AddToPool(star.ExplosionEffect, m_ExplosionPool);
            star.ExplosionEffect = null;
        }
    }

    private void PopulatePool(ParticleSystem source, Stack<ParticleSystem> pool) {
        ParticleSystem system = null;
        // Integer division: 5 projectiles give 2, so the loop stops once the pool holds 3 systems.
        while (pool.Count <= NbOfProjectiles/2) {
            system = Instantiate(source);
            AddToPool(system, pool);
        }
    }
    private void AddToPool(ParticleSystem system, Stack<ParticleSystem> pool) {
        if (system != null && pool != null) {
            // Reparenting to the idle anchor also detaches a released system from its star before
            // that star is destroyed.
            system.transform.parent = m_EffectIdleAnchor;
            pool.Push(system);
        }
    }
    private ParticleSystem RemoveFromPool(Stack<ParticleSystem> pool) {
        // The last entry is never handed out; it stays as the template and is cloned instead, so
        // the pool can always produce more. An empty pool yields null, and the star then runs
        // without that effect.
        if (pool.Count > 1) {
            return pool.Pop();
        } else if (pool.Count == 1) {
            return Instantiate(pool.Peek());
        }
        return null; // No Pool
    }
#endregion

#region TieredOptimization
	public override void HighEndOptimization() {
		base.HighEndOptimization();

		// Each tier pushes its chosen system as the template. A null result is not pushed, so
		// PopulatePool never clones null.
		PushTemplate(GetOptimizedParticleSystem(m_OptimizedTrails, TieredOptimizationHelper.eDeviceClass.HIGH_END), m_TrailPool);
        PushTemplate(GetOptimizedParticleSystem(m_OptimizedExplosions, TieredOptimizationHelper.eDeviceClass.HIGH_END), m_ExplosionPool);
	}

	public override void MidEndOptimization() {
		base.MidEndOptimization();

        PushTemplate(GetOptimizedParticleSystem(m_OptimizedTrails, TieredOptimizationHelper.eDeviceClass.MID_END), m_TrailPool);
        PushTemplate(GetOptimizedParticleSystem(m_OptimizedExplosions, TieredOptimizationHelper.eDeviceClass.MID_END), m_ExplosionPool);
	}

	public override void LowEndOptimization() {
		base.LowEndOptimization();

        PushTemplate(GetOptimizedParticleSystem(m_OptimizedTrails, TieredOptimizationHelper.eDeviceClass.LOW_END), m_TrailPool);
        PushTemplate(GetOptimizedParticleSystem(m_OptimizedExplosions, TieredOptimizationHelper.eDeviceClass.LOW_END), m_ExplosionPool);
	}

    /// <summary>
    /// Returns null for an empty dictionary, and PushTemplate then ignores it.
    /// </summary>
    protected ParticleSystem GetOptimizedParticleSystem(TieredOptimizationDictionaries.OptimizedParticleSystems dictionary, TieredOptimizationHelper.eDeviceClass deviceClass) {
        if (dictionary.Count > 0) {
            return dictionary.GetParticleSystem(deviceClass);
        }
        return null;
    }

    private void PushTemplate(ParticleSystem system, Stack<ParticleSystem> pool) {
        if (system != null) {
            pool.Push(system);
        }
    }
#endregion
}
