using System;

using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// A BatchController class inheriting the capability to handle combination mesh creation. Currently only used by PropBatchController but could
/// easily be applied to UIBatchController at a later time.
/// </summary>
public abstract class MeshedBatchController<T> : BatchController<T> where T : class
{
  protected const float DEFAULT_UNIT_DEPTH = 1000f;

  //See Transparent/Diffuse for more detail regarding material fade out.
  protected const string SHADER_COLOR_PROPERTY = "_Color";

  //Dynamic rendering variables.
  private MeshFilter m_CombinationFilter;
  private Mesh m_CombinationMesh;

  //Material fade.
  protected MeshRenderer m_MeshRenderer;  //Exposed for deriving PropBatchController to enable/disable the renderer.
  protected CombineInstance[] m_CombineInstances;
  protected bool m_IsFading;
  protected Shader m_TransparencyShader;

  #region Properties
  public virtual float FirstPropDepth
  {
    get
    {
      if (m_InUse.Count > 0)
      {
        // When the unit is a MonoBehaviour its local z is offset by the controller's world z;
        // other unit types fall back to the controller's own z.
        if (m_InUse[0] is MonoBehaviour)
        {
          return (m_InUse[0] as MonoBehaviour).transform.localPosition.z + transform.position.z;
        }
        else
        {
          return transform.position.z;
        }
      }
      else
      {
        // An empty batch reports DEFAULT_UNIT_DEPTH, which is 1000.
        return DEFAULT_UNIT_DEPTH;
      }
    }
  }

  public virtual float LastPropDepth
  {
    get
    {
      if (m_InUse.Count > 0)
      {
        if (m_InUse[m_InUse.Count - 1] is MonoBehaviour)
        {
          return (m_InUse[m_InUse.Count - 1] as MonoBehaviour).transform.localPosition.z + transform.position.z;
        }
        else
        {
          return transform.position.z;
        }
      }
      else
      {
        return DEFAULT_UNIT_DEPTH;
      }
    }
  }

  /// <summary>
  /// Accessor to the mesh reference. Publicly accessible to clear the mesh, if necessary.
  /// </summary>
  public Mesh CombinationMesh
  {
    get { return m_CombinationMesh; }
  }

  protected Shader TransparencyShader
  {
    get
    {
      // The shader lookup is cached after the first success; a name that Shader.Find cannot
      // resolve is looked up again on each access.
      if (m_TransparencyShader == null && !string.IsNullOrEmpty(m_DrawingLimit.TransparencyShader))
      {
        m_TransparencyShader = Shader.Find(m_DrawingLimit.TransparencyShader);
      }

      return m_TransparencyShader;
    }
  }

  protected Transform MeshTransform
  {
    get { return m_CombinationFilter.transform; }
  }
  #endregion

  #region Methods

  /// <summary>
  /// Creating the combine mesh and MeshRenderer.
  /// </summary>
  /// <param name="sourceMaterial"></param>
  /// <param name="parent"></param>
  /// <param name="drawingLimit"></param>
  public override void Initialize(Material sourceMaterial, Transform parent, BatchControllerDrawingLimit drawingLimit)
  {
    base.Initialize(sourceMaterial, parent, drawingLimit);

    m_CombinationMesh = new Mesh();
    // Marked dynamic because the combined mesh is rebuilt whenever the batch changes.
    m_CombinationMesh.MarkDynamic();

    m_CombinationFilter = gameObject.AddComponent<MeshFilter>();
    m_CombinationFilter.sharedMesh = m_CombinationMesh;

    m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
    m_MeshRenderer.sharedMaterial = sourceMaterial;
  }

  /// <summary>
  /// Destroying the mesh directory.
  /// </summary>
  public override void Destroy()
  {
    // Restoring the source material first destroys any fading clone, so it cannot leak when the
    // controller is torn down.
    OnFadingDone();

    base.Destroy();
    if (m_CombinationMesh != null)
    {
      UnityEngine.Object.Destroy(m_CombinationMesh);
      m_CombinationMesh = null;
    }
  }

  /// <summary>
  /// Cleaning a BatchController prompts the clearing of the mesh and the transition back to the source material.
  /// </summary>
  public override void Clean()
  {
    base.Clean();

    // Clears the combined geometry and drops any fade so the pooled controller starts opaque on
    // reuse.
    CombinationMesh.Clear();
    OnFadingDone();
  }

  /// <summary>
  /// Enables / Disables the CombinationMeshFilter from being rendered.
  /// </summary>
  /// <param name="isEnabled"></param>
  public void EnableMesh(bool isEnabled)
  {
    //Toggle the MeshFilter for this object.
    if (m_CombinationFilter.gameObject.activeSelf != isEnabled)
    {
      m_CombinationFilter.gameObject.SetActive(isEnabled);
    }
  }

  protected virtual void SetFadingMaterial()
  {
    // The renderer gets its own copy, so changing the alpha never alters m_SourceMaterial, which
    // is also the colour source in UpdateAlpha.
    m_MeshRenderer.sharedMaterial = UnityEngine.Object.Instantiate<Material>(m_SourceMaterial);
    if (TransparencyShader != null)
    {
      m_MeshRenderer.sharedMaterial.shader = TransparencyShader;
    }
  }

  /// <summary>
  /// Switches the renderer to a transparent copy of the source material and applies the starting alpha.
  /// </summary>
  /// <param name="alphaStartRatio">The initial alpha ratio.</param>
  protected void OnFadingStarted(float alphaStartRatio = 0f)
  {
    // Materials lacking _Color never fade and stay on the source material.
    if (!m_IsFading && m_MeshRenderer.sharedMaterial.HasProperty(SHADER_COLOR_PROPERTY))
    {
      //Change the material's shader to be transparent.
      SetFadingMaterial();

      m_IsFading = true;
      // This nested call sees m_IsFading already true, so OnFadingStarted inside UpdateAlpha does
      // nothing and there is no recursion.
      UpdateAlpha(alphaStartRatio);
    }
  }

  /// <summary>
  /// Scales the source material's alpha by the given ratio.
  /// </summary>
  /// <param name="ratio">The alpha ratio, clamped between 0 and 1.</param>
  protected void UpdateAlpha(float ratio)
  {
    // Starts a fade with alpha 0 if one is not already running, then overwrites it with the
    // requested ratio below.
    OnFadingStarted();

    if (m_IsFading)
    {
      //Update the alpha component.
      Color color = m_SourceMaterial.color;
      // The ratio scales the source alpha, so a source alpha of 0.8 with ratio 0.5 gives 0.4.
      color.a *= Mathf.Clamp01(ratio);
      m_MeshRenderer.sharedMaterial.color = color;
    }
  }

  /// <summary>
  /// Destroys the fading material and restores the source material.
  /// </summary>
  protected void OnFadingDone()
  {
    if (m_IsFading)
    {
      m_IsFading = false;

      // Only the clone made in SetFadingMaterial is destroyed, because m_IsFading is true only
      // after that clone has been assigned.
      UnityEngine.Object.Destroy(m_MeshRenderer.sharedMaterial);
      m_MeshRenderer.sharedMaterial = m_SourceMaterial;
    }
  }

  /// <summary>
  /// Batch the available Props into a single mesh reference.
  /// </summary>
  /// <returns></returns>
  protected abstract bool Batch();

  #endregion
}
