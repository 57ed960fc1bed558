/*
 * Initialize hooks Sculpt to the terrain's update event, which fires before the terrain uploads
 * its mesh, so the heights set here are part of that upload. For each terrain row inside the
 * path's z range, Sculpt interpolates the path position at the row's depth. It then flattens a
 * band of columns to the path height, shifts the rest of the row by the same amount and sets the
 * matching path-mesh row. It then reports the path vertices to subscribers. Kill, which OnDestroy
 * also calls, unhooks it from the terrain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shapes the terrain and the path mesh along the path whenever either changes, then hands the
/// path's terrain vertices to the scenery.
/// </summary>
public class TerrainSculptor : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Terrain columns on each side of the path vertex that are flattened to the path.
    /// </summary>
    protected const int PATH_HALF_WIDTH = 4;
    #endregion

    #region Serialized Variables
    /// <summary>
    /// Optional, and every use checks it for null.
    /// </summary>
    [SerializeField]
    protected PathMeshGenerator m_PathMesh;
    #endregion

    #region Private Variables
    /// <summary>
    /// Set by Initialize and cleared by Kill. Sculpt does nothing while it is null.
    /// </summary>
    protected TerrainGenerator m_Terrain;

    /// <summary>
    /// A backing field lets Kill drop every subscriber at once.
    /// </summary>
    private Action<List<Coord2>, Dictionary<Coord2, sPathPointInfo>> m_OnTerrainSculptingComplete;
    #endregion

    #region Properties
    public event Action<List<Coord2>, Dictionary<Coord2, sPathPointInfo>> OnTerrainSculptingComplete
    {
        add { m_OnTerrainSculptingComplete += value; }
        remove { m_OnTerrainSculptingComplete -= value; }
    }

    public PathMeshGenerator PathMesh
    {
        get { return m_PathMesh; }
    }
    #endregion

    #region Public Methods
    public void Initialize(TerrainGenerator terrain)
    {
        // Unhooking from the previous terrain keeps a repeated Initialize from leaving Sculpt
        // subscribed twice.
        if (m_Terrain != null)
        {
            m_Terrain.OnTerrainUpdated -= Sculpt;
        }

        m_Terrain = terrain;
        m_Terrain.OnTerrainUpdated += Sculpt;

        if (m_PathMesh != null)
        {
            // The path mesh takes the terrain's origin, row count, scale and centre, so that its
            // row i lines up with terrain row i.
            m_PathMesh.transform.position = m_Terrain.transform.position;
            m_PathMesh.Initialize(m_Terrain.MeshDepth, m_Terrain.transform.localScale, m_Terrain.MeshCenter);
        }
    }

    /// <summary>
    /// Stops following the terrain; the biome is being destroyed.
    /// </summary>
    public void Kill()
    {
        if (m_Terrain != null)
        {
            m_Terrain.OnTerrainUpdated -= Sculpt;
            m_Terrain = null;
        }

        m_OnTerrainSculptingComplete = null;
    }
    #endregion

    #region Unity Methods
    protected virtual void OnDestroy()
    {
        Kill();
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Flattens the path band and keeps the rest of the row at the same height relative to the
    /// path as it has relative to the path vertex's natural height.
    /// </summary>
    protected virtual void AdjustTerrainAwayFromPath(Coord2 pathPoint, float startingHeight, float worldDepth)
    {
        // Example: a path vertex at column 2 gives a band of 0 to 6, because the left edge is
        // clamped to the mesh.
        int leftRange = Mathf.Max(0, pathPoint.x - PATH_HALF_WIDTH);
        int rightRange = Mathf.Min(m_Terrain.MeshWidth, pathPoint.x + PATH_HALF_WIDTH);
        AdjustTerrainAwayFromPath(pathPoint, startingHeight, worldDepth, leftRange, rightRange);

        Coord2 vertex = pathPoint;

        for (vertex.x = 0; vertex.x <= m_Terrain.MeshWidth; vertex.x++)
        {
            if (vertex.x < leftRange || vertex.x > rightRange)
            {
                // Example: a base height of 3, a path-vertex base height of 1 and a path height of
                // 0.5 give 2.5. The vertex stays 2 above the path, as it was 2 above the path
                // vertex's natural height.
                m_Terrain.SetMeshVertexToPathHeight(vertex, m_Terrain.GetBaseHeight(vertex) - startingHeight + worldDepth);
            }
        }
    }

    /// <summary>
    /// Sets the row's vertices from leftRange to rightRange (inclusive) to the path height.
    /// </summary>
    protected void AdjustTerrainAwayFromPath(Coord2 pathPoint, float startingHeight, float worldDepth, int leftRange, int rightRange)
    {
        Coord2 vertex = pathPoint;

        // The range is clamped again because subclasses can call this overload with any bounds.
        for (vertex.x = Mathf.Max(0, leftRange); vertex.x <= Mathf.Min(m_Terrain.MeshWidth, rightRange); vertex.x++)
        {
            m_Terrain.SetMeshVertexToPathHeight(vertex, worldDepth);
        }
    }
    #endregion

    #region Private Methods
    private void Sculpt(bool isPathUpdated)
    {
        IList<Vector3> pathPoints = FrameUpdateVariables.PathPoints;

        // At least two points are needed to interpolate. The row test below treats the first and
        // last points as the nearest and farthest z.
        if (m_Terrain == null || pathPoints.Count < 2)
        {
            return;
        }

        List<Coord2> pathVertices = new List<Coord2>();
        Dictionary<Coord2, sPathPointInfo> pathPositionCoordinates = new Dictionary<Coord2, sPathPointInfo>();
        IList<Vector3[]> laneOffsets = FrameUpdateVariables.PathLaneOffsets;
        // Lane offsets are interpolated only when there is one array per path point. Otherwise
        // each row gets the default lane heights.
        bool hasLaneOffsets = laneOffsets.Count == pathPoints.Count;

        if (m_PathMesh != null)
        {
            // The path mesh follows the terrain, which moves by whole units.
            m_PathMesh.transform.position = m_Terrain.transform.position;
        }

        for (int row = 0; row <= m_Terrain.MeshDepth; row++)
        {
            // The centre column's vertex z stands for the whole row and is compared directly with
            // the path points' z.
            float rowDepth = m_Terrain.GetMeshVertexPosition(new Coord2(m_Terrain.MeshCenter.x, row)).z;

            // Only the rows the path crosses are shaped.
            if (rowDepth < pathPoints[0].z || rowDepth > pathPoints[pathPoints.Count - 1].z)
            {
                continue;
            }

            int index = FrameUpdateVariables.FindClosestPathPointIndex(rowDepth);
            int nextIndex = Mathf.Min(index + 1, pathPoints.Count - 1);
            float zSpan = pathPoints[nextIndex].z - pathPoints[index].z;
            // Example: points at z 10 and 14 and a row at z 11 give a ratio of 0.25. At the last
            // point nextIndex equals index, so the span is 0 and the ratio is 0.
            float ratio = zSpan > 0f ? Mathf.Clamp01((rowDepth - pathPoints[index].z) / zSpan) : 0f;
            Vector3 pathPosition = Vector3.Lerp(pathPoints[index], pathPoints[nextIndex], ratio);

            Coord2 pathVertex = m_Terrain.GetClosestTerrainCoordinate(pathPosition, true);
            // Rounding z could pick a neighbouring row, so the row is forced to the one being
            // shaped.
            pathVertex.y = row;

            // The terrain stores heights above its own origin, so the path's world height is taken
            // relative to it.
            float worldDepth = pathPosition.y - m_Terrain.transform.position.y;
            AdjustTerrainAwayFromPath(pathVertex, m_Terrain.GetBaseHeight(pathVertex), worldDepth);

            if (m_PathMesh != null)
            {
                m_PathMesh.SetRowPosition(row, pathPosition, hasLaneOffsets ? LerpOffsets(laneOffsets[index], laneOffsets[nextIndex], ratio) : PathMeshGenerator.SetPathLaneOffsets(WorldModifiers.DEFAULT_LANE_HEIGHTS));
            }

            pathVertices.Add(pathVertex);
            pathPositionCoordinates[pathVertex] = new sPathPointInfo(pathPosition, row);
        }

        if (m_PathMesh != null)
        {
            m_PathMesh.UpdatePathMesh();
        }

        // The event is not raised when the path crosses no row.
        if (m_OnTerrainSculptingComplete != null && pathVertices.Count > 0)
        {
            m_OnTerrainSculptingComplete(pathVertices, pathPositionCoordinates);
        }
    }

    private static Vector3[] LerpOffsets(Vector3[] from, Vector3[] to, float ratio)
    {
        // Arrays of different length are cut to the shorter one. For example, lengths 3 and 2 give
        // 2 offsets.
        Vector3[] offsets = new Vector3[Mathf.Min(from.Length, to.Length)];

        for (int i = 0; i < offsets.Length; i++)
        {
            offsets[i] = Vector3.Lerp(from[i], to[i], ratio);
        }

        return offsets;
    }
    #endregion
}
