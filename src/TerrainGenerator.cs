using System;
using UnityEngine;

/// <summary>
/// The ground of the ride: a grid whose hills follow the biome's topography, kept under the rider
/// by moving it whole units at a time.
/// </summary>
public class TerrainGenerator : ExtendedMeshGenerator
{
    #region Serialized Variables
    [Header("Monument Spawn Points")]
    [SerializeField] private Transform m_LeftSpawnPoint;
    [SerializeField] private Transform m_RightSpawnPoint;
    #endregion

    #region Private Variables
    private Topography m_Topography = new Topography();
    private float[] m_BaseHeights = new float[0];
    private Vector2 m_NoiseOffset = Vector2.zero;
    private bool m_IsInitialized;
    #endregion

    #region Events
    /// <summary>
    /// Raised after the terrain moved or the path changed (the argument), before the mesh is
    /// uploaded, so the sculptor can shape it.
    /// </summary>
    internal event Action<bool> OnTerrainUpdated;
    #endregion

    #region Properties
    public float MeshUnitLength
    {
        get { return m_Topography.UnitLength; }
    }

    public float MeshWorldDepth
    {
        get { return MeshDepth * MeshUnitLength; }
    }

    public float MaxElevationChange
    {
        get { return m_Topography.MaxElevationChange; }
    }

    public Transform LeftSpawnPoint
    {
        get { return m_LeftSpawnPoint; }
    }

    public Transform RightSpawnPoint
    {
        get { return m_RightSpawnPoint; }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Builds the grid for a biome at the origin, centred on its middle vertex, with a copy of the
    /// biome's material.
    /// </summary>
    public void Initialize(Topography topography, Material terrainMaterial, Vector3 maxHeightPerChannel, Vector3 maxDepthPerChannel)
    {
        m_Topography = topography != null ? topography : new Topography();
        m_MaxHeightPerChannel = maxHeightPerChannel;
        m_MaxDepthPerChannel = maxDepthPerChannel;

        float unitLength = m_Topography.UnitLength;
        transform.position = Vector3.zero;
        transform.localScale = new Vector3(unitLength, 1f, unitLength);
        RefreshScaleFactor();

        m_MeshCenter = new Coord2(m_Topography.MeshWidth / 2, m_Topography.MeshDepth / 2);
        CreateMesh(m_Topography.MeshWidth + 1, m_Topography.MeshDepth + 1, true);

        // A copy, because CleanMaterial destroys the terrain's material when the biome ends.
        if (terrainMaterial != null)
        {
            AssignMaterial(Instantiate(terrainMaterial));
        }

        // Each biome gets its own hills.
        m_NoiseOffset = new Vector2(UnityEngine.Random.Range(0f, 1000f), UnityEngine.Random.Range(0f, 1000f));
        m_BaseHeights = new float[m_Vertices.Length];
        ApplyBaseHeights();
        UpdateMeshFilter();

        m_IsInitialized = true;
    }

    /// <summary>
    /// Runs once the path and the rider are placed: shapes the terrain for the first stretch of
    /// path so the scenery can be spawned on it.
    /// </summary>
    public void PostInitialize()
    {
        RecenterTerrain(true);
    }

    /// <summary>
    /// Moves the terrain by whole units to stay under the rider, at the rider's world elevation,
    /// and has it reshaped when it moved or the path changed.
    /// </summary>
    public void RecenterTerrain(bool isPathUpdated)
    {
        if (!m_IsInitialized)
        {
            return;
        }

        float unitLength = MeshUnitLength;
        Vector3 offset = FrameUpdateVariables.CenteredPosition - transform.position;
        int forwardUnits = Mathf.FloorToInt(offset.z / unitLength);
        int horizontalUnits = Mathf.RoundToInt(offset.x / unitLength);

        FrameUpdateVariables.m_ForwardUnitMovement = forwardUnits;
        FrameUpdateVariables.m_HorizontalUnitMovement = horizontalUnits;

        bool hasMoved = forwardUnits != 0 || horizontalUnits != 0;

        if (hasMoved)
        {
            Vector3 position = transform.position;
            position.x += horizontalUnits * unitLength;
            position.z += forwardUnits * unitLength;
            position.y = FrameUpdateVariables.CenteredWorldElevation;
            transform.position = position;

            ApplyBaseHeights();
        }

        if (hasMoved || isPathUpdated)
        {
            if (OnTerrainUpdated != null)
            {
                OnTerrainUpdated(isPathUpdated);
            }

            UpdateMeshFilter();
        }
    }

    /// <summary>
    /// The vertex nearest to a world position; when clamped, the edge vertex for positions off the
    /// terrain.
    /// </summary>
    public Coord2 GetClosestTerrainCoordinate(Vector3 worldPosition, bool clampToMesh)
    {
        Vector3 local = worldPosition - transform.position;
        Coord2 coordinate = new Coord2(Mathf.RoundToInt(local.x / MeshUnitLength) + m_MeshCenter.x, Mathf.RoundToInt(local.z / MeshUnitLength) + m_MeshCenter.y);
        return clampToMesh ? Clamp(coordinate) : coordinate;
    }

    /// <summary>
    /// Like GetClosestTerrainCoordinate, but the row is the first one at or ahead of the position.
    /// </summary>
    public Coord2 GetClosestTerrainCoordinateAheadOf(Vector3 worldPosition, bool clampToMesh)
    {
        Vector3 local = worldPosition - transform.position;
        Coord2 coordinate = new Coord2(Mathf.RoundToInt(local.x / MeshUnitLength) + m_MeshCenter.x, Mathf.CeilToInt(local.z / MeshUnitLength) + m_MeshCenter.y);
        return clampToMesh ? Clamp(coordinate) : coordinate;
    }

    /// <summary>
    /// Sets a vertex to a height above the terrain's origin; vertices off the terrain are ignored.
    /// </summary>
    public void SetMeshVertexToPathHeight(Coord2 vertex, float height)
    {
        if (!IsOnMesh(vertex))
        {
            return;
        }

        int index = ToIndex(vertex);
        m_Vertices[index].y = height;
        m_Colours[index] = GetHeightColour(height);
    }

    /// <summary>
    /// The height a vertex has before any sculpting.
    /// </summary>
    internal float GetBaseHeight(Coord2 vertex)
    {
        return IsOnMesh(vertex) ? m_BaseHeights[ToIndex(vertex)] : 0f;
    }
    #endregion

    #region Base Class Overrides
    public override void CleanMaterial()
    {
        // Nothing is assigned before Initialize.
        if (m_IsInitialized)
        {
            base.CleanMaterial();
        }
    }
    #endregion

    #region Private Methods
    private void ApplyBaseHeights()
    {
        float unitLength = MeshUnitLength;
        float spacing = Mathf.Max(unitLength, m_Topography.HillSpacing);

        for (int row = 0; row <= MeshDepth; row++)
        {
            for (int col = 0; col <= MeshWidth; col++)
            {
                int index = ToIndex(new Coord2(col, row));
                float worldX = transform.position.x + (col - m_MeshCenter.x) * unitLength;
                float worldZ = transform.position.z + (row - m_MeshCenter.y) * unitLength;

                // Hills span -half to +half of the maximum change around the terrain's origin.
                float height = (SmoothNoise(worldX / spacing + m_NoiseOffset.x, worldZ / spacing + m_NoiseOffset.y) - 0.5f) * m_Topography.MaxElevationChange;

                m_BaseHeights[index] = height;
                m_Vertices[index].y = height;
                m_Colours[index] = GetHeightColour(height);
            }
        }
    }

    private Color32 GetHeightColour(float height)
    {
        return GetVertexColor(height >= 0f ? m_MaxHeightPerChannel : m_MaxDepthPerChannel, height);
    }

    private bool IsOnMesh(Coord2 vertex)
    {
        return vertex.x >= 0 && vertex.x <= MeshWidth && vertex.y >= 0 && vertex.y <= MeshDepth;
    }

    private Coord2 Clamp(Coord2 coordinate)
    {
        coordinate.x = Mathf.Clamp(coordinate.x, 0, MeshWidth);
        coordinate.y = Mathf.Clamp(coordinate.y, 0, MeshDepth);
        return coordinate;
    }

    /// <summary>
    /// Value noise in 0..1: random values on a unit lattice, blended with a smoothstep.
    /// </summary>
    private static float SmoothNoise(float x, float z)
    {
        int x0 = Mathf.FloorToInt(x);
        int z0 = Mathf.FloorToInt(z);
        float tx = x - x0;
        float tz = z - z0;
        tx = tx * tx * (3f - 2f * tx);
        tz = tz * tz * (3f - 2f * tz);

        float bottom = Mathf.Lerp(LatticeValue(x0, z0), LatticeValue(x0 + 1, z0), tx);
        float top = Mathf.Lerp(LatticeValue(x0, z0 + 1), LatticeValue(x0 + 1, z0 + 1), tx);
        return Mathf.Lerp(bottom, top, tz);
    }

    private static float LatticeValue(int x, int z)
    {
        unchecked
        {
            uint hash = (uint)(x * 374761393 + z * 668265263);
            hash = (hash ^ (hash >> 13)) * 1274126177u;
            hash ^= hash >> 16;
            return (hash & 0xFFFFFF) / 16777215f;
        }
    }
    #endregion
}
