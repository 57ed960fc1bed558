using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The MonumentFogController revises the monument shader fog properties in relation to the current world elevation.
/// Applied to any objects in the monument fog prefab, the only requirement is to use one of the shaders listed in
/// MONUMENT_SHADER_NAMES.
/// </summary>
public class MonumentFogController : MonoBehaviour, ITieredOptimization
{
  #region Constants
  private static readonly List<string> MONUMENT_SHADER_NAMES = new List<string>()
  {
    "JalriZa/Scenery/Monuments",
    "JalriZa/Scenery/Particles"
  };

  private const string MONUMENT_SHADER_FOG_HEIGHT_PROPERTY    = "_FogHeight";
  private const string MONUMENT_SHADER_FOG_GRADIENT_PROPERTY  = "_Gradient";
  #endregion

  #region Variables
  /// <summary>
  /// Kept as a list so Update can index the materials without enumerating the dictionary's Keys
  /// each frame.
  /// </summary>
  private List<Material> m_MaterialKeys;              //The dictionary.Keys collection needs a persistent reference for runtime modifications.
  private float m_CurrentWorldHeight;                 //Cached from FrameUpdateVariables.CenteredWorldElevation.

  [SerializeField]
  private float m_LowEndFogHeight;

  [SerializeField]
  private float m_LowEndFogGradient;

  private float m_FogHeightAdjustment;
  private float m_FogGradientAdjustment;

  private Dictionary<Material, float> m_MaterialFogHeight = new Dictionary<Material, float>();
  #endregion

  #region Methods

  /// <summary>
  /// Caches all of the monument materials as they become visible. Note that the Fog Height and Gradient Height are incremented as the
  /// cloned material's _FogHeight and _GradientHeight is modified internally.
  /// </summary>
  private void Awake()
  {
    // Must run before the adjustments are read below, since LowEndOptimization sets
    // m_FogHeightAdjustment and m_FogGradientAdjustment.
    TieredOptimizationHelper.Optimize(this);

    //Gather up the monument shader materials.
    Dictionary<Material, Material> sourceMaterialsToClones = new Dictionary<Material, Material>();
    Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
    foreach (Renderer render in renderers)
    {
      // Renderers using other shaders keep their shared material untouched.
      if (MONUMENT_SHADER_NAMES.Contains(render.sharedMaterial.shader.name))
      {
        //Cache the source material and its clone reference in case it is re-used...
        if (!sourceMaterialsToClones.ContainsKey(render.sharedMaterial))
        {
          sourceMaterialsToClones.Add(render.sharedMaterial, Object.Instantiate(render.sharedMaterial));
        }

        //Set the renderer's material to the cached-clone version.
        render.sharedMaterial = sourceMaterialsToClones[render.sharedMaterial];
      }
    }

    //Cache the cloned materials, increment their property values and use it as a baseline for _FogHeight & _GradientHeight manipulations during Update().
    float fogValues = 0f;
    foreach (Material monumentMaterial in sourceMaterialsToClones.Values)
    {
      // The stored baseline already includes the tier adjustment; Update adds world height to it,
      // for example baseline 12 at elevation 3 gives _FogHeight 15.
      fogValues = monumentMaterial.GetFloat(MONUMENT_SHADER_FOG_HEIGHT_PROPERTY) + m_FogHeightAdjustment;
      monumentMaterial.SetFloat(MONUMENT_SHADER_FOG_HEIGHT_PROPERTY, fogValues);
      m_MaterialFogHeight.Add(monumentMaterial, fogValues);

      fogValues = monumentMaterial.GetFloat(MONUMENT_SHADER_FOG_GRADIENT_PROPERTY) + m_FogGradientAdjustment;
      monumentMaterial.SetFloat(MONUMENT_SHADER_FOG_GRADIENT_PROPERTY, fogValues);
    }

    m_MaterialKeys = new List<Material>(m_MaterialFogHeight.Keys);
  }

  /// <summary>
  /// If the FrameUpdateVariables.CenteredWorldElevation updates, then revision to the monument _FogHeight property is required.
  /// </summary>
  private void Update()
  {
    // Exact float comparison means the materials are rewritten only on frames where the elevation
    // value actually changes.
    if (FrameUpdateVariables.CenteredWorldElevation != m_CurrentWorldHeight)
    {
      m_CurrentWorldHeight = FrameUpdateVariables.CenteredWorldElevation;

      for (int i = 0; i < m_MaterialKeys.Count; ++i)
      {
        m_MaterialKeys[i].SetFloat(MONUMENT_SHADER_FOG_HEIGHT_PROPERTY, m_MaterialFogHeight[m_MaterialKeys[i]] + m_CurrentWorldHeight);
      }
    }
  }

  /// <summary>
  /// Destroy any internal dynamic materials.
  /// </summary>
  private void OnDestroy()
  {
    // The clones were created in Awake and belong to this component, so they are destroyed here to
    // avoid leaking materials.
    for (int i = 0; i < m_MaterialKeys.Count; ++i)
    {
      if (m_MaterialKeys[i] != null)
      {
        Destroy(m_MaterialKeys[i]);
        m_MaterialKeys[i] = null;
      }
    }

    m_MaterialKeys.Clear();
    m_MaterialFogHeight.Clear();
  }

  public void HighEndOptimization()
  {
    //Nothing to see here.
  }

  public void MidEndOptimization()
  {
    //Nothing to see here.
  }

  public void LowEndOptimization()
  {
    // Only takes effect if called before Awake reads the adjustments; later calls leave the
    // existing clones unchanged.
    m_FogHeightAdjustment = m_LowEndFogHeight;
    m_FogGradientAdjustment = m_LowEndFogGradient;
  }

  public virtual void LowEndAndroidOptimization()
  {
    LowEndOptimization();
  }

  #endregion
}
