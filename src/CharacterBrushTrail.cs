/*
 * Spawns and drives a brush trail effect attached to the character. The visibility tiers turn
 * cleanliness into a loading threshold and a visibility ratio. A trail prefab is loaded only when
 * cleanliness reaches the threshold: one shared prefab for coloured brushes, otherwise one named
 * after the brush. It is parented to an anchor and initialized with the ratio. Data updates reload
 * or destroy the trail, and UpdateBrushEffect passes intensity and turns the super trail on at top
 * speed once energy meets a configured requirement.
 */
using UnityEngine;
using JalriZa.Extensions;
using TelraTia.Extensions;

public class CharacterBrushTrail : CharacterComponent
{
    private const string RESOURCE_PATH_BRUSH_TRAIL = "Prefabs/Scenes/GameScene/BrushTrails";
    private const string RESOURCE_PREFAB = "/{0}BrushTrail";
    private const string COLOURED_TRAIL_ID = "Coloured";

    private const string CONFIG_KEY_SUPER_ENERGY_REQUIREMENT = "SuperTrailEnergyRequirement";

    [System.Serializable]
    public struct sVisibilityTier
    {
        [Range(0f, 1f)]
        public float m_CleanlinessThreshold;
        public float m_VisibilityRatio;
    }

    [Header("Prefab path")]
    [SerializeField] private string m_LoaderPath = RESOURCE_PATH_BRUSH_TRAIL;

    [Header("Trail Anchor")]
    [SerializeField] private string m_TrailParentTransform = string.Empty;

    [Header("Requirements")]
    [SerializeField] private System.Collections.Generic.List<sVisibilityTier> m_VisibilityTiers = new System.Collections.Generic.List<sVisibilityTier>();

    protected BrushTrail m_BrushTrail;
    protected eBrushId m_CurrentBrush = eBrushId.DEFAULT;

    private float m_MinCleanlinessForLoading = 1f;
    private float m_VisibilityRatio = 0f;

    private bool m_IsAtTopSpeed = false;

    /// <summary>
    /// Read from configuration on every access, defaulting to 100.
    /// </summary>
    protected int EnergyRequirement { get { return ConfigurationManager.Instance.GetIntValue(CONFIG_KEY_SUPER_ENERGY_REQUIREMENT, 100); } }
    /// <summary>
    /// Happiness scaled to a whole number, e.g. 0.756 gives 76; a happiness of 1 gives 100, which
    /// meets the default requirement.
    /// </summary>
    protected int EnergyLevel { get { return Mathf.RoundToInt(m_CharacterData.Happiness * 100); } }

    public override void Initialize(eCharacterId characterId, CharacterData characterData)
    {
        base.Initialize(characterId, characterData);

        // The threshold and ratio must be computed before loading, which reads both.
        UpdateVisibilityValues();
        LoadBrushTrail();

        // Starting from not-at-top-speed makes ToggleSuperTrail switch the super mode off.
        m_IsAtTopSpeed = false;
        ToggleSuperTrail();
    }

    public virtual void UpdateBrushEffect(float intensityRatio, bool isAtTopSpeed)
    {
        if (m_BrushTrail != null)
        {
            m_BrushTrail.UpdateIntensity(intensityRatio);

            // The super trail is re-evaluated only when the top-speed flag changes, not on every
            // call.
            if (m_IsAtTopSpeed != isAtTopSpeed)
            {
                m_IsAtTopSpeed = isAtTopSpeed;
                ToggleSuperTrail();
            }
        }
    }

    protected override void OnDataUpdated()
    {
        base.OnDataUpdated();

        // Kept so a change in the visibility ratio can be detected after recomputing.
        float previousVisibilityRatio = m_VisibilityRatio;
        UpdateVisibilityValues();

        // A trail is reloaded when it is missing, the brush changed or its visibility ratio changed.
        // An existing trail for the same brush is destroyed once cleanliness drops below the lowest tier threshold.
        if (m_BrushTrail == null || m_CharacterData.BrushId != m_CurrentBrush || m_VisibilityRatio != previousVisibilityRatio)
        {
            LoadBrushTrail();
        }
        else if (m_CharacterData.Cleanliness < m_MinCleanlinessForLoading)
        {
            DestroyPreviousTrail();
        }
    }

    protected virtual void LoadBrushTrail()
    {
        // Any existing trail is destroyed first, so a reload below the threshold leaves no trail.
        DestroyPreviousTrail();
        if (m_CharacterData.Cleanliness >= m_MinCleanlinessForLoading)
        {
            if (eBrushId.COLOURED_VARIANTS.Contains(m_CharacterData.BrushId))
            {
                // Coloured variants share one prefab and receive their brush id in Initialize.
                ColouredBrushTrail prefab = Resources.Load<ColouredBrushTrail>(m_LoaderPath + string.Format(RESOURCE_PREFAB , COLOURED_TRAIL_ID));
                if (prefab != null)
                {
                    ColouredBrushTrail brushTrail = Instantiate(prefab);
                    m_BrushTrail = brushTrail;

                    // Anchored before Initialize so the trail is initialized in its final place.
                    AnchorBrushTrail();

                    brushTrail.Initialize(m_CharacterData.BrushId, m_VisibilityRatio);
                }
            }
            else
            {
                // The path is m_LoaderPath, then "/", then the brush's asset name followed by
                // "BrushTrail".
                BrushTrail prefab = Resources.Load<BrushTrail>(m_LoaderPath + string.Format(RESOURCE_PREFAB, ((string) m_CharacterData.BrushId).EnumToAssetName()));
                if (prefab != null)
                {
                    m_BrushTrail = Instantiate(prefab);

                    AnchorBrushTrail();

                    m_BrushTrail.Initialize(m_VisibilityRatio);
                }
            }
        }
        // Recorded even when nothing was loaded, so OnDataUpdated compares against the latest
        // request. A missing trail is still retried on each update.
        m_CurrentBrush = m_CharacterData.BrushId;
    }

    protected void DestroyPreviousTrail()
    {
        if (m_BrushTrail != null)
        {
            Destroy(m_BrushTrail.gameObject);
            m_BrushTrail = null;
        }
    }

    private void AnchorBrushTrail()
    {
        Transform parent = null;
        // An anchor name set on the trail prefab takes precedence over the inspector anchor.
        string parentName = string.IsNullOrEmpty(m_BrushTrail.OverrideAnchorName) ? m_TrailParentTransform : m_BrushTrail.OverrideAnchorName;
        parentName.FindTransformContainingName(transform.parent, ref parent, true, false);
        if (parent != null)
        {
            m_BrushTrail.transform.parent = parent;
        }
        else
        {
            Debug.LogError("Could not find parent \"" + parentName + "\".");
            // Falls back to this component's own transform so the trail still follows the
            // character.
            m_BrushTrail.transform.parent = transform;
        }
        // Resetting the local transform puts the trail exactly at the anchor's origin.
        m_BrushTrail.transform.localPosition = Vector3.zero;
        m_BrushTrail.transform.localEulerAngles = Vector3.zero;
        m_BrushTrail.transform.localScale = Vector3.one;
    }

    private void UpdateVisibilityValues()
    {
        // With no tiers the threshold stays 1 and the ratio 0, so a trail loads only at full
        // cleanliness.
        m_MinCleanlinessForLoading = 1f;
        m_VisibilityRatio = 0f;
        for (int index = 0; index < m_VisibilityTiers.Count; index++)
        {
            m_MinCleanlinessForLoading = Mathf.Min(m_MinCleanlinessForLoading, m_VisibilityTiers[index].m_CleanlinessThreshold);

            // Example: tiers (0.3, 0.5) and (0.7, 1.0) give a threshold of 0.3. Cleanliness 0.6
            // passes only the first tier, giving ratio 0.5, and 0.8 passes both, giving 1.0. At
            // 0.2 cleanliness is below the threshold, so no trail loads.
            if (m_VisibilityTiers[index].m_CleanlinessThreshold <= m_CharacterData.Cleanliness)
            {
                m_VisibilityRatio = Mathf.Max(m_VisibilityRatio, m_VisibilityTiers[index].m_VisibilityRatio);
            }
        }
    }

    private void ToggleSuperTrail()
    {
        if (m_BrushTrail != null)
        {
            if (m_IsAtTopSpeed && EnergyLevel >= EnergyRequirement)
            {
                m_BrushTrail.ActivateSuperTrail(true);
            }
            else
            {
                m_BrushTrail.ActivateSuperTrail(false);
            }
        }
    }
}
