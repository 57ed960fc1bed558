using UnityEngine;

/// <summary>
/// Specialized BatchController that handles combination of Props into a single mesh instance. Uses a pooling mechanism, which recycles the Prop container structure.
/// Handles material alpha'ing to a transparent shader and decrementing depth values.
/// </summary>
public class PropBatchController : MeshedBatchController<Prop>
{
  #region Constants
  private const string BATCH_NAME = "{0}_PropBatch";
  #endregion

  #region Variables
  private int m_TotalMeshCount;
  private bool m_BatchModified;
  #endregion

  #region Variables for Method Scope
  private Prop prop;
  private CombineInstance combine = new CombineInstance();
  #endregion

  #region Variables for FadeIn / FadeOut
  private float m_FadeDistance;
  private float m_TargetDepth;
  #endregion

  #region Properties
  public override float FirstPropDepth
  {
    get
    {
      if (m_InUse.Count > 0)
      {
        return m_InUse[0].LocalPosition.z + transform.position.z;
      }
      else
      {
        return base.FirstPropDepth;
      }
    }
  }

  public override float LastPropDepth
  {
    get
    {
      if (m_InUse.Count > 0)
      {
        return m_InUse[m_InUse.Count - 1].LocalPosition.z + transform.position.z;
      }
      else
      {
        return base.LastPropDepth;
      }
    }
  }

  public bool IsFading
  {
    get { return m_IsFading; }
  }

  protected override string BatchName
  {
    get { return BATCH_NAME; }
  }
  #endregion

  #region Methods

  /// <summary>
  /// This method activates the controller, sets its baseline transparency state and passes the required visibility data.
  /// </summary>
  /// <param name="visibilityThreshold"></param>
  public void StartFadingIn(float visibilityThreshold)
  {
    gameObject.SetActive(true);

    // The threshold becomes a world z ahead of the player; for example, threshold 50 at player z
    // 100 with the first prop at z 180 gives fade distance 30 and a target z of 130.
    visibilityThreshold += FrameUpdateVariables.CenteredPosition.z;
    m_FadeDistance = FirstPropDepth - visibilityThreshold;
    m_TargetDepth = FrameUpdateVariables.CenteredPosition.z + m_FadeDistance;

    // A batch already inside the threshold (distance 0 or less) appears fully opaque with no fade.
    if (m_FadeDistance > 0f)
    {
      //Start at strongest translucency...
      OnFadingStarted(0f);
    }
  }

  /// <summary>
  /// This method updates the alpha component for the internal Material over time. Returns whether the alphaing process is done (false).
  /// </summary>
  /// <returns></returns>
  public bool UpdateFading()
  {
    if (m_IsFading)
    {
      if (FrameUpdateVariables.CenteredPosition.z >= m_TargetDepth)
      {
        UpdateAlpha(1f);
        OnFadingDone();
      }
      else
      {
        //Map _TargetDepth <> _FadeDistance between 0f and 1f...
        UpdateAlpha(1f - (m_TargetDepth - FrameUpdateVariables.CenteredPosition.z) / m_FadeDistance);
      }
    }

    // Returns true while the fade is still running and false once it has finished or never
    // started.
    return m_IsFading;
  }

  public override bool AddToBatch(Mesh sourceMesh, Vector3 spawnPosition, Prop.sTransform[] propTransforms)
  {
    m_BatchModified = true;

    prop = FetchUnit();
    prop.Initialize(sourceMesh, spawnPosition, propTransforms);
    // Clears the shared scratch field so the unit is not held after use.
    prop = null;

    m_TotalMeshCount += propTransforms.Length;

    // Combines early once the unit count limit or the z span limit is exceeded; the caller learns
    // from the return value that the mesh was rebuilt.
    if (m_InUse.Count >= m_BatchCountLimit || Mathf.Abs(LastPropDepth - FirstPropDepth) > m_BatchSizeLimit)
    {
      Batch();
      return true;
    }

    return false;
  }

  public override bool OnAddComplete()
  {
    //Do a final batch if there are any left to batch.
    if (m_InUse.Count > 0)
    {
      return Batch();
    }

    return false;
  }

  /// <summary>
  /// Clear mesh counter state.
  /// </summary>
  public override void Clean()
  {
    base.Clean();
    // Resetting the count keeps the next Batch from sizing its array with meshes from the previous
    // cycle.
    m_TotalMeshCount = 0;
  }

  protected override Prop CreateUnit()
  {
    return new Prop(transform);
  }

  protected override void CleanUnit(Prop batchUnit)
  {
    batchUnit.Clean();
  }

  protected override bool Batch()
  {
    if (m_BatchModified)
    {
      //Create a single array and polpulate with each individual Prop's mesh and mesh.transform daa.
      m_CombineInstances = new CombineInstance[m_TotalMeshCount];
      int j;
      int k = 0;

      for (int i = 0; i < m_InUse.Count; ++i)
      {
        prop = m_InUse[i];
        combine.mesh = prop.SourceMesh;

        for (j = 0; j < prop.MeshTransforms.Length; ++j)
        {
          combine.transform = prop.MeshTransforms[j];
          // Copies the source mesh for each instance and sets its UVs there, so each instance
          // keeps its own UVs until CombineMeshes reads them.
          combine.mesh = Instantiate(prop.SourceMesh);
          combine.mesh.uv = prop.MeshUVs[j];
          m_CombineInstances[k] = combine;
          ++k;
        }
      }

      //Create the _CombinationMesh.
      CombinationMesh.CombineMeshes(m_CombineInstances, true);

      //Release the per-instance mesh copies.
      for (k = 0; k < m_CombineInstances.Length; ++k)
      {
        Destroy(m_CombineInstances[k].mesh);
      }

      //Reset.
      m_BatchModified = false;

      return true;
    }

    return false;
  }

  #endregion
}
