using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for prop asset managers. Prop asset managers store the meshes that need to be spawned
/// into the terrain unit. Priority to the spawning is limit per unit and the prop masks generated on
/// the TerrainUnitMask map.
/// </summary>
public class PropAssetManager : MonoBehaviour, ITieredOptimization
{
	/// <summary>
	/// Keeps random offsets slightly inside the unit edge so they do not reach the neighbouring
	/// mask cell.
	/// </summary>
	protected const float EPSILON = 0.01f; // to prevent spawning interfering with terrain mask

	[SerializeField]
	protected bool m_IsPathProp;

	/// <summary> The maximum height an adjusted mesh can move </summary>
	protected float m_MaxElevationChange;


	protected MeshFilter m_MeshFilter;

	/// <summary>Stores the unique instance of the mesh as to not affect the original mesh</summary>
	protected Mesh m_SharedMesh;

	protected Renderer m_MeshRenderer;
	protected Vector2[] m_MeshUVs;

	[Header("Allowed Offset Within Limits")]
	[SerializeField, Range(0.0f, 1.0f)]
	protected float m_HorizontalOffsetRange = 1.0f;

	[SerializeField, Range(0.0f, 1.0f)]
	protected float m_DepthOffsetRange = 1.0f;

	[Header("Limit of generation")]
	[SerializeField, Range(0.0f, 1.0f)]
	protected float m_SteepnessThreshold = 1.0f;

    protected Vector2 m_UnitDimension = Vector2.zero;
    protected Vector2 m_HalfUnit = Vector2.zero;
    protected Vector2 m_OffsetRange = Vector2.zero;
	private Vector3 m_MeshOffset = Vector3.zero;

	private Quaternion m_MeshRotation = Quaternion.identity;
	private Vector3 m_MeshLossyScale = Vector3.one;
	private List<Vector3> m_MeshPositions = new List<Vector3>();

	private List<Prop.sTransform> propTransforms = new List<Prop.sTransform>();
	private Prop.sTransform propTransform = new Prop.sTransform();
	private Vector3 modifiedPos = Vector3.zero;

	/// <summary>The mesh from the mesh filter</summary>
	public Mesh Mesh
	{
		get
		{
			return m_SharedMesh;
		}
	}

	/// <summary>The material of the prop</summary>
	public Material SharedMaterial
	{
		get
		{
			return m_MeshRenderer.sharedMaterial;
		}
	}

	/// <summary>
	/// The limit of terrain steepness on which we can spawn meshes.
	/// </summary>
    protected float MaxAllowedSteepness
    {
        get
        {
            // A threshold of 1 allows the terrain's full elevation change; 0.5 allows half of it.
            return m_SteepnessThreshold * m_MaxElevationChange;
        }
    }

    /// <summary> Offset of the mesh relative to pivot point </summary>
    protected Vector3 MeshOffset
    {
        get
        {
            return m_MeshOffset;
        }
    }

    /// <summary>
    /// Initialize all data to construct a set of meshes in a terrain unit. 
    /// </summary>
    public virtual void Initialize(TerrainGenerator terrain)
    {
        // Tier tweaks run first because the unit sizes and spacing below are derived from the
        // adjusted densities and ranges.
        TieredOptimizationHelper.Optimize(this);

        // Let's get the data from our parent;
        m_UnitDimension.x = m_IsPathProp ? 2.6f : terrain.MeshUnitLength;
        // Path props use the path row depth: the unit length divided by the path row multiplier.
        m_UnitDimension.y = m_IsPathProp ? terrain.MeshUnitLength / PathMeshGenerator.ROW_MULTIPLIER : terrain.MeshUnitLength;
        m_HalfUnit = m_UnitDimension * 0.5f;

        m_MaxElevationChange = terrain.MaxElevationChange;

        GetMeshFilterData();

        // Offset ranges must be set before positions, since the returned spacing drives where
        // meshes are placed.
        Vector3 distanceBetweenProps = SetOffsetRanges();
        PopulateMeshPositions(distanceBetweenProps);
    }

    /// <summary>Destroy the local shared mesh that was created. </summary>
    public virtual void Clean()
    {
        if (m_SharedMesh != null)
        {
            // Destroys only the private copy made in GetMeshFilterData; the asset mesh is never
            // destroyed here.
            Destroy(m_SharedMesh);
            m_SharedMesh = null;
        }
    }

    /// <summary>
    /// Calculate the mesh position based on the reference point (e.g. the spawn point on the terrain).
    /// Vertices on the mesh can either be absolute or relative to the game object this script is attached to.
    /// </summary>
    public Prop.sTransform[] GetLocalTransforms(PropAssetParameters propParams)
    {
        // Should the mesh have spawned based on the terrain's steepness?
        if (Mathf.Abs(propParams.m_SpawnPosition.y - propParams.m_LowerRightVertex) >= MaxAllowedSteepness ||
            Mathf.Abs(propParams.m_SpawnPosition.y - propParams.m_UpperLeftVertex) >= MaxAllowedSteepness ||
            Mathf.Abs(propParams.m_SpawnPosition.y - propParams.m_UpperRightVertex) >= MaxAllowedSteepness)
        {
            // Any corner differing from the spawn height by the allowed steepness or more rejects
            // the whole prop.
            return null;
        }

        // The list and transform are reused between calls, so this is not reentrant; the returned
        // array is a fresh copy.
        propTransforms.Clear();
        propTransform.Rotation = GetWorldMeshRotation(propParams);
        propTransform.Scale = GetLossyMeshScale(propParams);
        propTransform.UVs = m_MeshUVs;

        // Set all vertices relative to the reference points
        for (int i = 0; i < m_MeshPositions.Count; i++)
        {
            // A new random offset is drawn per mesh on every call.
            modifiedPos = m_MeshPositions[i] + CreateOffset();

            // If we have offset limits, is the generation valid?
            if (propParams.MinOffset.IsClamped == true || propParams.MaxOffset.IsClamped == true)
            {
                // Distances are measured only along x, from the mesh's world x to the two path
                // reference points.
                float leftOffsetDistance = Mathf.Abs(propParams.m_SpawnPosition.x + modifiedPos.x - propParams.CurrRefPosition.x);
                float rightOffsetDistance = Mathf.Abs(propParams.m_SpawnPosition.x + modifiedPos.x - propParams.NextRefPosition.x);

                // If we have a min offset limit and its within it, are we restricted to it?
                if (propParams.MinOffset.IsClamped == true && (leftOffsetDistance < propParams.MinOffset.Distance || rightOffsetDistance < propParams.MinOffset.Distance))
                {
                    // Are we allowed to spawn clamped props?
                    if (propParams.MinOffset.DisableClampedProps == false)
                    {
                        // Is the left distance closer? If so, clamp it
                        if (leftOffsetDistance <= rightOffsetDistance)
                        {
                            // Pushes the mesh out to exactly the minimum distance from the nearer
                            // reference point.
                            modifiedPos.x += GetClampedOffset(propParams.MinOffset.Distance, modifiedPos + propParams.m_SpawnPosition, propParams.CurrRefPosition);
                        }
                        else
                        {
                            modifiedPos.x += GetClampedOffset(propParams.MinOffset.Distance, modifiedPos + propParams.m_SpawnPosition, propParams.NextRefPosition);
                        }
                    }
                    else
                    {
                        // With clamping disabled, a mesh inside the minimum band is dropped
                        // instead of moved.
                        continue;
                    }
                }

                // If we have a max offset limit and its outside of it, are we restricted to it?
                if (propParams.MaxOffset.IsClamped == true && (leftOffsetDistance > propParams.MaxOffset.Distance || rightOffsetDistance > propParams.MaxOffset.Distance))
                {
                    // Are we allowed to spawn clamped props?
                    if (propParams.MaxOffset.DisableClampedProps == false)
                    {
                        // Is the left distance farther? If so, clamp it
                        if (leftOffsetDistance >= rightOffsetDistance)
                        {
                            // Pulls the mesh back to the maximum distance from the farther
                            // reference point; it uses distances taken before any minimum shift.
                            modifiedPos.x += GetClampedOffset(propParams.MaxOffset.Distance, modifiedPos + propParams.m_SpawnPosition, propParams.CurrRefPosition);
                        }
                        else
                        {
                            modifiedPos.x += GetClampedOffset(propParams.MaxOffset.Distance, modifiedPos + propParams.m_SpawnPosition, propParams.NextRefPosition);
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            
            propTransform.Position = GetLocalMeshPosition(modifiedPos, propParams.m_SpawnPosition, propParams.m_LowerRightVertex, propParams.m_UpperLeftVertex, propParams.m_UpperRightVertex);

            // Do we want absolute scaling?
            if (propParams.m_ApplyScaling == true && propParams.Scale.Key == false && propParams.Scale.Value != Vector3.one)
            {
                // Only a relative scale that is not one stretches the pivot offset; otherwise the
                // offset is added unscaled.
                propTransform.Position += Vector3.Scale(MeshOffset, propParams.Scale.Value);
            }
            else
            {
                propTransform.Position += MeshOffset;           // We want relative positioning
            }

            propTransforms.Add(AdjustTransform(propParams, propTransform));
        }

        // Returns null instead of an empty array when every mesh was dropped.
        return propTransforms.Count == 0 ? null : propTransforms.ToArray();
    }

    /// <summary>Sets an offset range in which the meshes can spawn.</summary>
    /// <returns>The distances between spawnable sites</returns>
    protected virtual Vector3 SetOffsetRanges()
    {
        // With a unit 10 wide and range 1, offsets span ±4.99 around the centre.
        m_OffsetRange.x = (m_HalfUnit.x - EPSILON) * Mathf.Clamp01(m_HorizontalOffsetRange);
        m_OffsetRange.y = (m_HalfUnit.y - EPSILON) * Mathf.Clamp01(m_DepthOffsetRange);

        // The half unit is the unit centre, which the default population uses as its single
        // position.
        return new Vector3(m_HalfUnit.x, 0.0f, m_HalfUnit.y);
    }

    /// <summary>
    /// Polulates all positions of the meshes to be processed and bundled as one prop. Default is
    /// a single asset in the center of the terrain unit.
    /// </summary>
    protected virtual void PopulateMeshPositions(Vector3 unitCenter)
    {
        // Default setting; spawn a single asset in the center of the terrain unit
		AddToMeshPositions(unitCenter);
    }

    /// <summary>
    /// Adjusts the prop's transform after it has been positioned on the terrain unit
    /// </summary>
    /// <param name="propParams">The parameters used to spawn the prop</param>
    /// <param name="propTransform">The transform of the prop on the terrain</param>
    protected virtual Prop.sTransform AdjustTransform(PropAssetParameters propParams, Prop.sTransform propTransform)
    {
        // Meshes that need special attention to vertices should implement this method
        return propTransform;
    }

    /// <summary>Adds a position to the mesh's local space.</summary>
    /// <param name="localPosition">Local position.</param>
    protected void AddToMeshPositions(Vector3 localPosition)
    {
        m_MeshPositions.Add(localPosition);
    }

    /// <summary>Retrieves all the method data from the meshfilter and stores whatever is necessary.</summary>
    protected void GetMeshFilterData()
    {
        m_MeshFilter = GetComponentInChildren<MeshFilter>();
        m_MeshRenderer = GetComponentInChildren<MeshRenderer>();

        if (m_MeshFilter != null)
        {
            // Copies the mesh so later changes do not alter the shared asset; Clean destroys this
            // copy.
            m_SharedMesh = Instantiate<Mesh>(m_MeshFilter.sharedMesh);
            m_MeshFilter.sharedMesh = m_SharedMesh;

            // The offset is in world space, captured while the prop is at its authored placement.
            m_MeshOffset = m_MeshFilter.transform.position - this.transform.position;
            m_MeshRotation = m_MeshFilter.transform.rotation;
            m_MeshLossyScale = m_MeshFilter.transform.lossyScale;

            // Reading mesh.uv returns a copy, so the manual copy duplicates it once more into a
            // cached array.
            Vector2[] tempUVContainer = m_SharedMesh.uv;
            m_MeshUVs = new Vector2[tempUVContainer.Length];
            for (int i = 0; i < m_MeshUVs.Length; ++i )
            {
                m_MeshUVs[i] = tempUVContainer[i];
            }
        }
    }

    /// <summary>Generates a position that is translated by no more than the allowable factor along the x and z axis.</summary>
    protected virtual Vector3 CreateOffset()
    {
        return new Vector3(Random.Range(-m_OffsetRange.x, m_OffsetRange.x), 0.0f, Random.Range(-m_OffsetRange.y, m_OffsetRange.y));
    }

    /// <summary>
    /// Returns the local position relative to the game object's transform as well as the terrain's normal.
    /// </summary>
    protected Vector3 GetLocalMeshPosition(Vector3 position, Vector3 spawnPosition, float lowerRight, float upperLeft, float upperRight)
    {
        // Interpolate terrain normal that spans the terrain unit... incorporates the prop's offset
        float interpolationFactorX = 0.0f;
        float interpolationFactorZ = 0.0f;

        // Weights clamp to the unit, so offsets past an edge take that edge's height.
        interpolationFactorX = Mathf.Clamp01(position.x / m_UnitDimension.x);
        interpolationFactorZ = Mathf.Clamp01(position.z / m_UnitDimension.y);

        // Offset to the vertex's y position
		position.y += spawnPosition.y * ((1.0f - interpolationFactorX) * (1.0f - interpolationFactorZ)) +
					  lowerRight * ((interpolationFactorX) * (1.0f - interpolationFactorZ)) +
					  upperLeft * ((1.0f - interpolationFactorX) * (interpolationFactorZ)) +
					  upperRight * ((interpolationFactorX) * (interpolationFactorZ));

        // Bring back the vertex to the local space by subtracting the offset that was initially added.
        position.y -= spawnPosition.y;

        return position;
    }

    /// <summary>Gets the world rotation of the mesh</summary>
    /// <remarks>If the parent has a rotation, that rotation will carry over to the mesh if we don't want an absolute rotation.</remarks>
    protected Quaternion GetWorldMeshRotation(PropAssetParameters propParams)
    {
        if (propParams.m_ApplyRotation == true)
        {
            // A relative rotation is applied after the live mesh rotation, not the cached one.
            return propParams.Rotation.Key ? propParams.Rotation.Value : m_MeshFilter.transform.rotation * propParams.Rotation.Value;
        }

        return m_MeshRotation;
    }

    protected Vector3 GetLossyMeshScale(PropAssetParameters propParams)
    {
        if (propParams.m_ApplyScaling == true)
        {
            return propParams.Scale.Key ? propParams.Scale.Value : Vector3.Scale(m_MeshFilter.transform.lossyScale, propParams.Scale.Value);
        }

        return m_MeshLossyScale;
    }

    /// <summary>Generates an offset for the prop based on if it crossed the min or max offset limits.</summary>
    protected float GetClampedOffset(float minDistance, Vector3 meshPosition, Vector3 refPosition)
    {
        // Returns the x shift that puts the mesh exactly the given distance from the reference, on
        // its current side.
        return meshPosition.x > refPosition.x ? minDistance - (meshPosition.x - refPosition.x) : -(minDistance - (refPosition.x - meshPosition.x));
    }

	#region Optimizations
	public virtual void HighEndOptimization() { }
	public virtual void MidEndOptimization() { }
	public virtual void LowEndOptimization() { }
	public virtual void LowEndAndroidOptimization()
	{
		// Low-end Android uses the same reductions as low end unless overridden.
		LowEndOptimization();
	}
	#endregion
}

#region Structs
public struct sPathPointInfo
{
    Vector3 m_Position;
    public Vector3 Position
    {
        get
        {
            return m_Position;
        }
    }

    int m_PathMeshRow;
    public int PathMeshRow
    {
        get
        {
            return m_PathMeshRow;
        }
    }

    public sPathPointInfo(Vector3 position, int pathMeshRow)
    {
        m_Position = position;
        m_PathMeshRow = pathMeshRow;
    }
}

[System.Serializable]
public struct sOffsetLimit
{
    [SerializeField]
    float m_Distance;
    public bool IsEnabled
    {
        get
        {
            // Distance 0 or below counts as disabled, but the placement code checks IsClamped, not
            // this.
            return m_Distance > 0;
        }
    }

    public float Distance
    {
        get
        {
            return m_Distance;
        }
    }

    [SerializeField]
    bool m_IsClamped;
    public bool IsClamped
    {
        get
        {
            return m_IsClamped;
        }
    }

    [SerializeField]
    bool m_DisableClampedProps;
    public bool DisableClampedProps
    {
        get
        {
            return m_DisableClampedProps;
        }
    }
}

/// <summary>Information used to create a mesh's vertex information to be fitted into a terrain unit and rendered in the game.</summary>
[System.Serializable]
public struct PropAssetParameters
{
    [HideInInspector]
    public Vector3 m_SpawnPosition;

    [HideInInspector]
    public float m_LowerRightVertex;

    [HideInInspector]
    public float m_UpperLeftVertex;

    [HideInInspector]
    public float m_UpperRightVertex;

    Vector3 m_CurrWorldRefPosition;
    public Vector3 CurrRefPosition
    {
        get
        {
            return m_CurrWorldRefPosition;
        }
    }

    Vector3 m_NextWorldRefPosition;
    public Vector3 NextRefPosition
    {
        get
        {
            return m_NextWorldRefPosition;
        }
    }

    [SerializeField]
    sOffsetLimit m_MinOffset;
    public sOffsetLimit MinOffset
    {
        get
        {
            return m_MinOffset;
        }
    }

    [SerializeField]
    sOffsetLimit m_MaxOffset;
    public sOffsetLimit MaxOffset
    {
        get
        {
            return m_MaxOffset;
        }
    }

    [HideInInspector]
    public bool m_ApplyRotation;

    /// <summary> Provides the rotation of the Game Objct that is not associated with the spawned prop.
    /// If the boolean is true, the rotation is absolute and the prop's rotation is ignored.</summary>
    KeyValuePair<bool, Quaternion> m_RotationModifier;
    public KeyValuePair<bool, Quaternion> Rotation
    {
        get
        {
            return m_RotationModifier;
        }
    }

    [HideInInspector]
    public bool m_ApplyScaling;

    /// <summary> Informs whether the scaling is absolute (true) or a modification of the original mesh scale (false). </summary>
    KeyValuePair<bool, Vector3> m_ScalingModifier;
    public KeyValuePair<bool, Vector3> Scale
    {
        get
        {
            return m_ScalingModifier;
        }
    }

    /// <summary>Initializes all the fields in the struct.</summary>
    public void Initialize()
    {
        m_SpawnPosition = Vector3.zero;
        m_LowerRightVertex = 0;
        m_UpperLeftVertex = 0;
        m_UpperRightVertex = 0;

        m_CurrWorldRefPosition = Vector3.zero;
        m_NextWorldRefPosition = Vector3.zero;

        m_ApplyRotation = false;
        // Defaults are absolute identity rotation and unit scale, though both stay inactive until
        // the apply flags are set.
        m_RotationModifier = new KeyValuePair<bool, Quaternion>(true, Quaternion.identity);

        m_ApplyScaling = false;
        m_ScalingModifier = new KeyValuePair<bool, Vector3>(true, Vector3.one);
    }

    /// <summary>Sets the reference points of the prop.</summary>
    public void SetReferencePoints(sPathPointInfo currPoint, sPathPointInfo nextPoint)
    {
        m_CurrWorldRefPosition = currPoint.Position;
        m_NextWorldRefPosition = nextPoint.Position;
    }

    /// <summary>Sets the rotation of the prop</summary>
    public void SetRotation(bool isAbsolute, Quaternion rotation)
    {
        m_RotationModifier = new KeyValuePair<bool, Quaternion>(isAbsolute, rotation);
    }

    /// <summary>Sets the scaling of the prop</summary>
    public void SetScaling(bool isAbsolute, Vector3 scaleFactor)
    {
        m_ScalingModifier = new KeyValuePair<bool, Vector3>(isAbsolute, scaleFactor);
    }
}
#endregion
