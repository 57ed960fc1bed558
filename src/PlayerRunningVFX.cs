using UnityEngine;

/// <summary>Controls the player running VFX.</summary>
public class PlayerRunningVFX : MonoBehaviour
{
    private ParticleSystem m_ParticleSystem;
    private float m_DistanceCoveredSqr;

    [Header("Emission Rate")]
    [SerializeField]
    private float m_EmissionDistanceSqr = 1f;

    [Header("Emission Count")]
    [SerializeField]
    private MinMaxInt m_BurstRange = new MinMaxInt();

    private void Awake()
    {
        m_ParticleSystem = this.GetComponent<ParticleSystem>();
    }

    /// <summary>Force a burst emission once enough distance has been covered.</summary>
    /// <param name="deltaDisplacementSqr">Squared displacement since the last call.</param>
    public void Burst(float deltaDisplacementSqr)
    {
        // Distances are compared squared, so callers pass squared displacement and no square root
        // is taken per frame.
        m_DistanceCoveredSqr += deltaDisplacementSqr;

        if (m_DistanceCoveredSqr >= m_EmissionDistanceSqr)
        {
            // The surplus over the threshold is dropped rather than carried, so a large step still
            // yields one burst.
            m_DistanceCoveredSqr = 0;
            // Emits a random count from the burst range in one call, independent of the system's
            // own emission rate.
            m_ParticleSystem.Emit(m_BurstRange.GetRandomValue());
        }
    }
}
