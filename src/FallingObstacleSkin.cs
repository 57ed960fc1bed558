/*
 * Lethal obstacle skin that can also supply the particles a falling obstacle plays on impact.
 */
using UnityEngine;

public class FallingObstacleSkin : LethalObstacleSkin
{
    [Header("Fall FX")]
    [SerializeField]
    private ParticleSystem m_FallParticles = null;

    public ParticleSystem FallParticles
    {
        get
        {
            return m_FallParticles;
        }
    }
}
