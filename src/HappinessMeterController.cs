/*
 * Shows one character's happiness either as a separate full-meter asset with its outline or as a
 * partially filled meter whose shader reads a ratio. Awake gives the partial meter its own
 * material copy. Initialize then stores the character and calls SetMeter, which reads the
 * character's happiness points from StableDataManager and switches between the two sets of assets.
 * Call Initialize after Awake so that the ratio is written to that copy.
 */
using UnityEngine;

/**
 *  This class handles the happiness meter displayed at the top of the room canvas
 */
public class HappinessMeterController : Subject
{
    protected const string RATIO_PROPERTY = "_Ratio";
    public const float LOW_ENERGY_THRESHOLD = 0.111f;

    protected const float MAX_RATIO = 1.0f;
    protected const float MIN_RATIO = 0.0f;

    [SerializeField] protected GameObject m_MaxMeterAsset;
    [SerializeField] protected LandanoSprite m_MaxOutlineAsset;

    [SerializeField] protected Renderer m_NotFullMeterAsset;
    [SerializeField] protected GameObject m_NotFullOutlineAsset;
    protected eCharacterId m_Character = eCharacterId.THORN;

    private Material m_ShaderMaterial;
    protected float m_CurrentRatio = MAX_RATIO;

    protected virtual void Awake()
    {
        if (m_NotFullMeterAsset != null)
        {
            // Instantiate makes a copy of the material; assigning it back to sharedMaterial means
            // the SetFloat in SetMeter changes only this renderer and not the asset other
            // renderers use.
            m_ShaderMaterial = Instantiate(m_NotFullMeterAsset.sharedMaterial);
            if (m_ShaderMaterial != null)
            {
                m_NotFullMeterAsset.sharedMaterial = m_ShaderMaterial;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_ShaderMaterial != null)
        {
            m_ShaderMaterial = null;
        }
    }

    /// <summary>
    /// SetMeter uses every serialized asset without null checks, so all of them must be assigned
    /// before this is called.
    /// </summary>
    public virtual void Initialize(eCharacterId character)
    {
        m_Character = character;
        SetMeter();
    }

    protected void SetMeter()
    {
        m_CurrentRatio = StableDataManager.Instance.GetHappinessPoints(m_Character);
        // The points value is used as the ratio with no clamping, so a value of 1.0 or above, for
        // example 1.3, shows the full meter and its outline at alpha 1.
        if (m_CurrentRatio >= MAX_RATIO)
        {
            m_NotFullMeterAsset.gameObject.SetActive(false);
            m_MaxMeterAsset.SetActive(true);

            m_MaxOutlineAsset.Alpha = MAX_RATIO;
            m_MaxOutlineAsset.gameObject.SetActive(true);
            m_NotFullOutlineAsset.SetActive(false);
        }
        else
        {
            m_MaxMeterAsset.SetActive(false);
            m_MaxOutlineAsset.gameObject.SetActive(false);
            m_NotFullOutlineAsset.SetActive(true);
            m_NotFullMeterAsset.gameObject.SetActive(true);
            // Shaders without a _Ratio property are skipped; for example, 0.4 points sets _Ratio
            // to 0.4 and the meter shows as partly filled.
            if (m_NotFullMeterAsset.sharedMaterial.HasProperty(RATIO_PROPERTY))
            {
                m_NotFullMeterAsset.sharedMaterial.SetFloat(RATIO_PROPERTY, m_CurrentRatio);
            }
        }
    }
}
