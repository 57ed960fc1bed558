using System.Collections.Generic;
using UnityEngine;

namespace JalriZa.Extensions
{
    /// <summary>
    /// Particle system queries that are safe on a missing system.
    /// </summary>
    public static class ParticleSystemExtensions
    {
        private static readonly List<ParticleSystem.Particle> m_TriggerParticles = new List<ParticleSystem.Particle>();

        /// <summary>
        /// How many particles meet the trigger condition now; 0 for a missing system.
        /// </summary>
        public static int GetSafeTriggerParticlesSize(this ParticleSystem particleSystem, ParticleSystemTriggerEventType type)
        {
            if (particleSystem == null)
            {
                return 0;
            }

            return particleSystem.GetTriggerParticles(type, m_TriggerParticles);
        }
    }
}
