using UnityEngine;

/// <summary>
/// Container that caches all of the information required to batch mesh instances in PropBatchController.
/// </summary>
public class Prop : ITieredOptimization
{
  public struct sTransform
  {
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 Scale;
    public Vector2[] UVs;
  }

  #region Variables
  private static int m_LiveProps = 0;                   //Internal profiling for the number of total props (only this count, not sub-accessories))
  private Vector3 m_LocalPosition = Vector3.zero;       //Translated spawn position from global to batch root local space.

  //Mesh data cached for PropBatchController.
  private Transform m_RefTransform;                     //Cached from the PropBatchController to aid in localPosition translation rather than overallocation of _LocalPosition matrices.
  private Mesh m_SourceMesh;                            //The input mesh that we want batched.
  private Matrix4x4[] m_MeshTransforms;                 //The transform of the _SourceMesh per instance in _PropTransforms
  private Vector2[][] m_MeshUVs;                        //A jagged array of the UV data per mesh instance.
  /// <summary>
  /// Kept as fields only while Initialize runs and reset to null at its end, so the arrays are not
  /// held between calls.
  /// </summary>
  private Vector3[] sourceVertices;                     //Used when re-parsing the _SourceMesh for new billboard'ing.
  private Vector2[] uv2;

  //Used repeatedly and therefore iterators are not used in the loops.
  private int i;
  private int j;

  private bool m_DisableBillboarding;
  #endregion

  #region Constructors
  public Prop(Transform transform)
  {
    m_RefTransform = transform;
  }
  #endregion

  #region Properties
  public static int LivePropCount
  {
    get { return m_LiveProps; }
  }

  /// <summary>
  /// The mesh resource to be added to the combine list in PropBatchController.
  /// </summary>
  public Mesh SourceMesh
  {
    get { return m_SourceMesh; }
  }

  /// <summary>
  /// Mesh.Transforms to be applied to the _SourceMesh instance in PropBatchController.
  /// </summary>
  public Matrix4x4[] MeshTransforms
  {
    get { return m_MeshTransforms; }
  }

  public Vector3 LocalPosition
  {
    get { return m_LocalPosition; }
  }

  public Vector2[][] MeshUVs
  {
    get { return m_MeshUVs; }
  }
  #endregion

  #region Methods

  /// <summary>
  /// Initializes a unit of the PropBatchController thereby allowing the mesh instances to the included and submitted for batching.
  /// </summary>
  /// <param name="sourceMesh">The mesh to batch.</param>
  /// <param name="spawnPosition">The world spawn position.</param>
  /// <param name="propTransforms">The transform and UV data of each instance.</param>
  public void Initialize(Mesh sourceMesh, Vector3 spawnPosition, sTransform[] propTransforms)
  {
    // Optimize runs first so m_DisableBillboarding is already set before the billboard branch
    // below.
    TieredOptimizationHelper.Optimize(this);
    m_SourceMesh = sourceMesh;
    // propTransforms must hold at least one entry when billboarding is on, because uv2 scaling
    // reads index 0.
    m_MeshTransforms = new Matrix4x4[propTransforms.Length];
    m_MeshUVs = new Vector2[propTransforms.Length][];
    // Stored relative to the batch root so the combined mesh can be built in the root's local
    // space.
    m_LocalPosition = spawnPosition - m_RefTransform.position;

    //Need to update the m_SourceMesh.uv2 to include additional scaling data for the vertex position... otherwise the
    //billboarding of the camera will lead to incorrect results.
    if (!m_DisableBillboarding)
    {
      sourceVertices = m_SourceMesh.vertices;
      uv2 = new Vector2[sourceVertices.Length];
      for (j = 0; j < uv2.Length; ++j)
      {
        // uv2 is written into the shared source mesh and uses only the first instance's scale, so
        // every instance of this mesh gets the same billboard scale.
        uv2[j].x = sourceVertices[j].x * propTransforms[0].Scale.x;
        uv2[j].y = sourceVertices[j].y * propTransforms[0].Scale.y;
      }

      m_SourceMesh.uv2 = uv2;
    }

    for (i = 0; i < propTransforms.Length; ++i)
    {
      Matrix4x4 matrix = new Matrix4x4();
      matrix.SetTRS(m_LocalPosition + propTransforms[i].Position, propTransforms[i].Rotation, propTransforms[i].Scale);  //PropBatchController doesn't support children transforms atm... use _LocalPosition if you need that capability.

      m_MeshTransforms[i] = matrix;
      // The UV array is referenced, not copied; Batch later assigns it to the source mesh for each
      // instance.
      m_MeshUVs[i] = propTransforms[i].UVs;
    }

    sourceVertices = null;
    uv2 = null;
  }

  public void Clean()
  {
    m_MeshTransforms = null;
    m_MeshUVs = null;
    m_SourceMesh = null;
  }

  public static void ResetPropCount()
  {
    m_LiveProps = 0;
  }

  public void LowEndOptimization()
  {
    //Not supported.
  }

  public void MidEndOptimization()
  {
    //Not supported.
  }

  public void HighEndOptimization()
  {
    //Not supported.
  }

  public void LowEndAndroidOptimization()
  {
    m_DisableBillboarding = true;
  }

  #endregion
}
