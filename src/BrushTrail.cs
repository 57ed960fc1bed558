using UnityEngine;

/// <summary>
/// The brush trail behind a clean character: its particles emit in proportion to the trail's
/// visibility (from the character's cleanliness) and the run's intensity; the super trail shows at
/// top speed with enough energy.
/// </summary>
public class BrushTrail : MonoBehaviour
{
    [SerializeField]
    protected string m_OverrideAnchorName = string.Empty;

    [SerializeField]
    protected GameObject m_SuperTrail;

    private ParticleSystem[] m_ParticleSystems = new ParticleSystem[0];
    private float[] m_BaseRates = new float[0];
    private float m_VisibilityRatio = 1f;

    /// <summary>
    /// The name of the character's transform the trail hangs from, when not the usual one.
    /// </summary>
    public string OverrideAnchorName
    {
        get { return m_OverrideAnchorName; }
    }

    protected virtual void Awake()
    {
        m_ParticleSystems = GetComponentsInChildren<ParticleSystem>(true);
        m_BaseRates = new float[m_ParticleSystems.Length];

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            m_BaseRates[i] = m_ParticleSystems[i].emission.rateOverTime.constant;
        }
    }

    /// <summary>
    /// Starts the trail at full intensity, without the super trail.
    /// </summary>
    public void Initialize(float visibilityRatio)
    {
        m_VisibilityRatio = Mathf.Max(0f, visibilityRatio);
        UpdateIntensity(1f);
        ActivateSuperTrail(false);
    }

    public void UpdateIntensity(float intensityRatio)
    {
        float ratio = m_VisibilityRatio * Mathf.Clamp01(intensityRatio);

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            ParticleSystem.EmissionModule emission = m_ParticleSystems[i].emission;
            ParticleSystem.MinMaxCurve rate = emission.rateOverTime;
            rate.constant = m_BaseRates[i] * ratio;
            emission.rateOverTime = rate;
        }
    }

    public void ActivateSuperTrail(bool isActive)
    {
        if (m_SuperTrail != null)
        {
            m_SuperTrail.SetActive(isActive);
        }
    }
}
