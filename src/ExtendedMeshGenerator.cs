/*
 * Extends MeshGenerator with two read-only per-channel height and depth vectors for vertex
 * colours, and with SetSpawnArea. SetSpawnArea fills a caller-owned sSpawnArea with unit-spaced
 * world positions across one grid cell. It also records the heights of that cell's other three
 * corners.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExtendedMeshGenerator : MeshGenerator
{
    [Header("Vertex Color Modifiers")]
    [SerializeField] protected Vector3 m_MaxHeightPerChannel = Vector3.zero;
    [SerializeField] protected Vector3 m_MaxDepthPerChannel = Vector3.zero;

    /// <summary>
    /// Filled in place by SetSpawnArea, which clears m_SpawnPositions without creating it, so
    /// Initialize must run first.
    /// </summary>
    public struct sSpawnArea
    {
        public List<Vector3> m_SpawnPositions;
        public float m_LRVertexHeight;
        public float m_ULVertexHeight;
        public float m_URVertexHeight;

        public void Initialize()
        {
            m_SpawnPositions = new List<Vector3>();
            m_LRVertexHeight = 0f;
            m_ULVertexHeight = 0f;
            m_URVertexHeight = 0f;
        }
    }

    public Vector3 MaxHeightPerChannel
    {
        get { return m_MaxHeightPerChannel; }
    }

    public Vector3 MaxDepthPerChannel
    {
        get { return m_MaxDepthPerChannel; }
    }

    /// <summary>
    /// The struct is passed by ref so the caller's copy receives the list contents and corner
    /// heights.
    /// </summary>
    public void SetSpawnArea(ref sSpawnArea spawnArea, Coord2 spawnVertex)
    {
        int nUlIndex = ToIndex(spawnVertex);
        spawnArea.m_SpawnPositions.Clear();
        Vector3 vert = m_Vertices[nUlIndex];

        // Steps one unit in z from the vertex toward the vertex one row on (index + NbCols), and
        // one unit in x toward the next vertex. Every point keeps the starting vertex's y.
        // Example: vertex at x 2, z 5, with neighbours at x 4 and z 7, gives (2,5), (3,5), (2,6)
        // and (3,6).
        for (float y = m_Vertices[nUlIndex].z; nUlIndex + NbCols < m_Vertices.Length && y < m_Vertices[nUlIndex + NbCols].z; y++)
        {
            for (float x = m_Vertices[nUlIndex].x; nUlIndex + 1 < m_Vertices.Length && x < m_Vertices[nUlIndex + 1].x; x++)
            {
                vert.x = x;
                vert.z = y;
                spawnArea.m_SpawnPositions.Add(VertexWorldPosition(vert));
            }
        }

        // Past the grid edge, all three heights fall back to the first spawn position's y. With no
        // positions they keep their old values.
        if (m_Vertices.Length > nUlIndex + NbCols + 1)
        {
            spawnArea.m_LRVertexHeight = transform.position.y + m_Vertices[nUlIndex + 1].y;
            spawnArea.m_ULVertexHeight = transform.position.y + m_Vertices[nUlIndex + NbCols].y;
            spawnArea.m_URVertexHeight = transform.position.y + m_Vertices[nUlIndex + NbCols + 1].y;
        }
        else if (spawnArea.m_SpawnPositions.Count > 0)
        {
            spawnArea.m_LRVertexHeight = spawnArea.m_ULVertexHeight = spawnArea.m_URVertexHeight = spawnArea.m_SpawnPositions[0].y;
        }
    }
}
