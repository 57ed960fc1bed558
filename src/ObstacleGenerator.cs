/*
 * Pre-pools and places lethal and respawn obstacles, skipping the non-lethal key that
 * NonLethalObstacleGenerator handles. LoadItem gives each lethal obstacle's mesh filters a shared
 * copy of their mesh, made once per mesh name and tinted by height in its red vertex channel.
 * SpawnObstacle positions each anchor's obstacle and, per floored lane, groups consecutive same-id
 * respawn obstacles into a RespawnObstacleCache so that earlier ones respawn at the furthest.
 * DestroyAllItems destroys the shared mesh copies.
 */
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class ObstacleGenerator : PathItemGenerator
{
    private const string CACHED_MESH_NAME_PREFIX = "Cached_";
    private const string CACHED_MESH_NAME_FORMAT = "Cached_{0}";

    /// <summary>
    /// Keyed by the original mesh name; the values are the Cached_ copies this generator creates
    /// and destroys.
    /// </summary>
    private Dictionary<string, Mesh> m_SharedMeshes = new Dictionary<string, Mesh>();
    private Dictionary<int, RespawnObstacleCache> m_ChasmCache = new Dictionary<int, RespawnObstacleCache>();
    private MeshFilter[] obstacleMeshFilters;
    private Mesh newSharedMesh;
    /// <summary>
    /// Reused by each SpawnObstacle call to collect lanes whose chasm cache should be dropped.
    /// </summary>
    private List<int> cacheEntriesToRemove = new List<int>();

    public void Initialize(IList<string> validObstacleIds)
    {
        string obstacleKey = string.Empty;

        foreach (string obstacle in validObstacleIds)
        {
            obstacleKey = EnumExtensions.EnumToAssetName(obstacle);

            if (obstacleKey.CompareTo(NonLethalObstacleGenerator.NON_LETHAL_OBSTACLE_KEY) == 0)
            {
                continue;
            }

            PrePool(obstacleKey, 1);
        }
    }

    public override void DestroyAllItems()
    {
        base.DestroyAllItems();

        m_ChasmCache.Clear();

        List<Mesh> meshes = new List<Mesh>(m_SharedMeshes.Values);
        m_SharedMeshes.Clear();

        for (int n = 0; n < meshes.Count; n++)
        {
            Destroy(meshes[n]);
        }

        meshes.Clear();
    }

    public void SpawnObstacle(Vector3 position, Vector3 lookAt, IList<ObstacleAnchorCache> obstacleAnchors, float[] laneHeightOffsets)
    {
        // Every cached lane starts marked for removal and is unmarked when this call places a
        // respawn obstacle in it, so a sequence survives only across consecutive calls.
        cacheEntriesToRemove.AddRange(m_ChasmCache.Keys);

        Obstacle obstacle = null;
        Vector3 offset = Vector3.zero;

        foreach (ObstacleAnchorCache obstacleAnchor in obstacleAnchors)
        {
            obstacle = FetchPathItem(EnumExtensions.EnumToAssetName(obstacleAnchor.ObstacleId)) as Obstacle;

            if (obstacle != null)
            {
                // An even row count shifts this obstacle by 1.5 on z.
                Vector3 obstaclePosition = position;
                if (obstacle.Data.NbRows % 2 == 0)
                {
                    obstaclePosition.z += 1.5f;
                }

                offset.x = GetLaneOffset(obstacleAnchor.LaneIndex);
                offset.y = obstacleAnchor.HeightOffset;
                // Height is the anchor's own offset plus the floored lane's offset, e.g. 0.5 plus
                // laneHeightOffsets[2] for lane 2.7; lanes past the array add 0.
                offset.y += obstacleAnchor.LaneIndexFloored < laneHeightOffsets.Length ? laneHeightOffsets[obstacleAnchor.LaneIndexFloored] : 0f;

                obstacle.Reposition(obstaclePosition, lookAt, offset);

                if (obstacle is RespawnObstacle)
                {
                    cacheEntriesToRemove.Remove(obstacleAnchor.LaneIndexFloored);

                    if (!m_ChasmCache.ContainsKey(obstacleAnchor.LaneIndexFloored))
                    {
                        m_ChasmCache.Add(obstacleAnchor.LaneIndexFloored, new RespawnObstacleCache(obstacle as RespawnObstacle));
                    }
                    else if (!m_ChasmCache[obstacleAnchor.LaneIndexFloored].AddObstacle(obstacle as RespawnObstacle))
                    {
                        // Reached when AddObstacle refuses a different obstacle id; a new sequence
                        // then replaces the lane's old one.
                        m_ChasmCache[obstacleAnchor.LaneIndexFloored] = new RespawnObstacleCache(obstacle as RespawnObstacle);
                    }
                }
            }
        }

        for (int n = 0; n < cacheEntriesToRemove.Count; n++)
        {
            m_ChasmCache.Remove(cacheEntriesToRemove[n]);
        }

        cacheEntriesToRemove.Clear();
    }

    #region Protected Functions

    protected override PathItem LoadItem(string itemKey)
    {
        PathItem item = base.LoadItem(itemKey);

        if (item is LethalObstacle)
        {
            obstacleMeshFilters = (item as LethalObstacle).GetMeshFilters();

            if (obstacleMeshFilters != null)
            {
                for (int n = 0; n < obstacleMeshFilters.Length; n++)
                {
                    AssignSharedMesh(obstacleMeshFilters[n]);
                }

                obstacleMeshFilters = null;
            }
        }

        return item;
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Keeps a lane's run of same-id respawn obstacles in spawn order; after each addition every
    /// earlier one takes the last added as its respawn point, so with A, B then C added, A and B
    /// respawn at C.
    /// </summary>
    class RespawnObstacleCache
    {
        private List<RespawnObstacle> m_SequencedObstacles = new List<RespawnObstacle>();

        public RespawnObstacleCache() { }

        public RespawnObstacleCache(RespawnObstacle firstObstacle)
        {
            if (firstObstacle != null)
            {
                m_SequencedObstacles.Add(firstObstacle);
            }
        }

        private RespawnObstacle FurthestRespawnObstacle
        {
            get
            {
                if (m_SequencedObstacles.Count > 0)
                {
                    return m_SequencedObstacles[m_SequencedObstacles.Count - 1];
                }

                return null;
            }
        }

        public bool AddObstacle(RespawnObstacle obstacle)
        {
            if (obstacle != null)
            {
                // Only the first element's id is compared; an empty list accepts any obstacle.
                if (m_SequencedObstacles.Count == 0 || m_SequencedObstacles[0].Data.ObstacleId.CompareTo(obstacle.Data.ObstacleId) == 0)
                {
                    m_SequencedObstacles.Add(obstacle);
                    UpdateRespawnPoints();

                    return true;
                }
            }

            return false;
        }

        private void UpdateRespawnPoints()
        {
            if (m_SequencedObstacles.Count > 1)
            {
                for (int n = 0; n < m_SequencedObstacles.Count - 1; n++)
                {
                    m_SequencedObstacles[n].SetRespawnPoint(FurthestRespawnObstacle);
                }
            }
        }
    }

    private void AssignSharedMesh(MeshFilter meshFilter)
    {
        string meshName = meshFilter.sharedMesh.name;

        // A mesh already carrying the Cached_ prefix was swapped on an earlier load and is left
        // alone.
        if (!meshName.Contains(CACHED_MESH_NAME_PREFIX))
        {
            if (!m_SharedMeshes.ContainsKey(meshName))
            {
                newSharedMesh = Instantiate(meshFilter.sharedMesh);
                newSharedMesh.name = string.Format(CACHED_MESH_NAME_FORMAT, meshName);
                SetVertexColours(meshFilter.transform, newSharedMesh);
                m_SharedMeshes.Add(meshName, newSharedMesh);
                newSharedMesh = null;
            }

            // Every filter whose mesh has this name then shares one copy, so the vertex colouring
            // is computed once per name.
            meshFilter.sharedMesh = m_SharedMeshes[meshName];
        }
    }

    #endregion

    private static Vector3[] vertices = null;

    /// <summary>
    /// Colours come from world-space heights, using the filter's transform at the moment the copy
    /// is first made.
    /// </summary>
    private static void SetVertexColours(Transform meshAnchor, Mesh mesh)
    {
        vertices = mesh.vertices;

        if (vertices.Length > 0)
        {
            List<Color> colorArray = new List<Color>();

            Vector3 vertex = vertices[0];
            vertex = meshAnchor.TransformPoint(vertex);
            vertices[0] = vertex;
            float actualMinHeight = vertex.y;
            float actualMaxHeight = vertex.y;

            for (int v = 1; v < vertices.Length; v++)
            {
                vertex = vertices[v];
                vertex = meshAnchor.TransformPoint(vertex);
                vertices[v] = vertex;

                actualMinHeight = Mathf.Min(actualMinHeight, vertex.y);
                actualMaxHeight = Mathf.Max(actualMaxHeight, vertex.y);
            }

            Color color = Color.white;
            float t = 0f;

            for (int v = 0; v < vertices.Length; v++)
            {
                // t is the vertex height normalised to the mesh's world range; e.g. with min 2 and
                // max 6, a vertex at y 3 gives t 0.25.
                t = (vertices[v].y - actualMinHeight) / (actualMaxHeight - actualMinHeight);
                // Only red changes, taken from InterpolateValue.QuadOut with t, 1 and 0; green,
                // blue and alpha stay at white's 1.
                color.r = InterpolateValue.QuadOut(t, 1f, 0f);
                colorArray.Add(color);
            }

            mesh.SetColors(colorArray);
        }

        vertices = null;
    }
}
