/*
 * Turns runs of non-lethal obstacles into a few combined meshes. One base obstacle is fetched at
 * Initialize and kept inactive; for each anchor, SpawnObstacle moves it into place, re-skins it,
 * captures its meshes as world-space CombineInstances in a per-lane list and hides them again. A
 * lane's list is merged into a pooled NonLethalMergedMesh when its merge flag is set, and all
 * remaining lists are flushed in OnPathItemGenerationDone. Merged meshes return to the pool when
 * they reach the despawn distance or when ClearAllItems runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class NonLethalObstacleGenerator : PathItemGenerator
{
    public const string NON_LETHAL_OBSTACLE_KEY = "NonLethal";

    #region Inspector Variables

    [Header("Non-Lethal")]

    [SerializeField]
    private int m_MaxNonLethalObstaclesBeforeMerge = 10;
    [SerializeField]
    private int m_PoolStartAmount = 10;
    [SerializeField]
    private float m_DespawnDistance;
    [SerializeField]
    private WeatherRendererCollection m_ObstacleRendererCollection;

    #endregion

    #region Member Variables

    /// <summary>
    /// Both dictionaries are keyed by the unrounded float lane index, so a lane such as 1.5 gets
    /// its own list; entries are always added and cleared in both together.
    /// </summary>
    private Dictionary<float, List<CombineInstance>> m_CombineDict = new Dictionary<float, List<CombineInstance>>();
    private Dictionary<float, bool> m_MergeDict = new Dictionary<float, bool>();
    private List<NonLethalMergedMesh> m_MergedMeshesInUse = new List<NonLethalMergedMesh>();
    private List<NonLethalMergedMesh> m_MergedMeshesInPool = new List<NonLethalMergedMesh>();
    private eBiomeId m_BiomeId = eBiomeId.DESERT;

    private NonLethalObstacle m_BaseObstacle;
    private Renderer m_BaseRenderer;
    /// <summary>
    /// Scratch references shared between methods instead of locals; most are reset to null after
    /// use.
    /// </summary>
    private List<MeshFilter> meshes;
    private CombineInstance[] combines;
    private NonLethalMergedMesh mergedMesh;
    private NonLethalObstacle obstacle;

    #endregion

    /// <summary>
    /// Pools the initial non-lethal obstacles
    /// </summary>
    public void Initialize(eBiomeId biomeId)
    {
        m_BiomeId = biomeId;

        PrePool(NON_LETHAL_OBSTACLE_KEY, 1);

        m_BaseObstacle = FetchPathItem(NON_LETHAL_OBSTACLE_KEY) as NonLethalObstacle;

        // The base is skinned, and its material copied to the pooled merged meshes, only when its
        // data lists this biome.
        if (m_BaseObstacle != null && m_BaseObstacle.Data.BiomeIds.Contains(m_BiomeId))
        {
            m_BaseObstacle.SetupNonLethal(m_BiomeId, NonLethalObstacleAnchorCache.eNonLethalMergeType.SINGLE);
            m_BaseRenderer = m_BaseObstacle.GetComponentInChildren<Renderer>(true);

            if (m_BaseRenderer != null)
            {
                for (int n = 0; n < m_MergedMeshesInPool.Count; n++)
                {
                    m_MergedMeshesInPool[n].SetMaterial(m_BaseRenderer.sharedMaterial);
                }
            }

            // Kept inactive between spawns; SpawnObstacle enables it only while capturing meshes.
            m_BaseObstacle.gameObject.SetActive(false);
        }

        // Meshes are created only when the pool is below the start amount, and then a full
        // m_PoolStartAmount more are added.
        if (m_MergedMeshesInPool.Count < m_PoolStartAmount)
        {
            CreateMergedMeshes(m_PoolStartAmount);
        }
    }

    public void SpawnObstacle(Vector3 position, Vector3 lookAt, IList<NonLethalObstacleAnchorCache> obstacleAnchors, float[] laneHeightOffsets)
    {
        if (m_BaseObstacle != null)
        {
            m_BaseObstacle.gameObject.SetActive(true);
        }

        Vector3 offset = Vector3.zero;
        int index = 0;

        foreach (NonLethalObstacleAnchorCache obstacleAnchor in obstacleAnchors)
        {
            obstacle = FetchPathItem(EnumExtensions.EnumToAssetName(obstacleAnchor.ObstacleId)) as NonLethalObstacle;

            if (m_BaseObstacle != null)
            {
                // The floored lane picks the height offset while the unrounded lane sets the x
                // offset and keys the lists; e.g. lane 1.5 uses laneHeightOffsets[1], and a lane
                // past the array gets 0.
                index = Mathf.FloorToInt(obstacleAnchor.LaneIndex);
                offset.x = GetLaneOffset(obstacleAnchor.LaneIndex);
                offset.y = index < laneHeightOffsets.Length ? laneHeightOffsets[index] : 0f;

                m_BaseObstacle.Reposition(position, lookAt, offset);
                // The fetched obstacle takes the same placement, but only the base's meshes go
                // into the combine list.
                obstacle.Reposition(position, lookAt, offset);
                m_BaseObstacle.SetupNonLethal(m_BiomeId, obstacleAnchor.NonLethalMergeType);

                if (!m_CombineDict.ContainsKey(obstacleAnchor.LaneIndex))
                {
                    m_CombineDict.Add(obstacleAnchor.LaneIndex, new List<CombineInstance>());
                    m_MergeDict.Add(obstacleAnchor.LaneIndex, false);
                }

                // The count is of combine instances, not obstacles, since one obstacle can add
                // several meshes; past the limit the base is set up again as TOP to force a merge
                // of this lane.
                if (m_CombineDict[obstacleAnchor.LaneIndex].Count > m_MaxNonLethalObstaclesBeforeMerge)
                {
                    m_BaseObstacle.SetupNonLethal(m_BiomeId, NonLethalObstacleAnchorCache.eNonLethalMergeType.TOP);
                }

                if (m_BaseObstacle.MergeType == NonLethalObstacleAnchorCache.eNonLethalMergeType.TOP || m_BaseObstacle.MergeType == NonLethalObstacleAnchorCache.eNonLethalMergeType.BOTH)
                {
                    m_MergeDict[obstacleAnchor.LaneIndex] = true;
                }

                // Meshes are shown so GetCombines can read them, and GetCombines hides them again.
                m_BaseObstacle.ToggleCurrentMeshFilters(true);
                m_CombineDict[obstacleAnchor.LaneIndex].AddRange(GetCombines());
            }
        }

        obstacle = null;

        // Only lanes flagged during this call are merged; the others keep accumulating until a
        // later flagged anchor or OnPathItemGenerationDone.
        foreach (KeyValuePair<float, List<CombineInstance>> laneCombines in m_CombineDict)
        {
            if (laneCombines.Value.Count > 0 && m_MergeDict[laneCombines.Key])
            {
                MergeNonLethalLane(laneCombines.Value);
                laneCombines.Value.Clear();
                m_MergeDict[laneCombines.Key] = false;
            }
        }

        if (m_BaseObstacle != null)
        {
            m_BaseObstacle.gameObject.SetActive(false);
        }
    }

    public override void Clean()
    {
        for (int n = 0; n < m_MergedMeshesInPool.Count; n++)
        {
            m_MergedMeshesInPool[n].Clean();
        }

        base.Clean();
    }

    public override void ClearAllItems()
    {
        base.ClearAllItems();
        m_BaseObstacle = null;
        m_BaseRenderer = null;
        m_CombineDict.Clear();
        m_MergeDict.Clear();

        // Copied because ReleaseMergedMesh removes entries from m_MergedMeshesInUse during the
        // loop.
        List<NonLethalMergedMesh> mergedMeshesInUse = new List<NonLethalMergedMesh>(m_MergedMeshesInUse);

        foreach (NonLethalMergedMesh mm in mergedMeshesInUse)
        {
            ReleaseMergedMesh(mm);
        }
    }

    public override void OnPathItemGenerationDone()
    {
        base.OnPathItemGenerationDone();

        foreach (KeyValuePair<float, List<CombineInstance>> laneCombines in m_CombineDict)
        {
            if (laneCombines.Value.Count > 0)
            {
                MergeNonLethalLane(laneCombines.Value);
                laneCombines.Value.Clear();
                m_MergeDict[laneCombines.Key] = false;
            }
        }
    }

    #region Private Functions

    private void CreateMergedMeshes(int amount)
    {
        for (int n = 0; n < amount; n++)
        {
            mergedMesh = new GameObject("MergedMesh").AddComponent<NonLethalMergedMesh>();
            mergedMesh.transform.parent = m_ItemAnchor;
            mergedMesh.transform.position = Vector3.zero;
            // Each merged mesh reports back through OnMergedMeshReachedDespawn, which returns it
            // to the pool.
            mergedMesh.Initialize(m_DespawnDistance, OnMergedMeshReachedDespawn);
            mergedMesh.gameObject.SetActive(false);

            if (m_BaseRenderer != null)
            {
                mergedMesh.SetMaterial(m_BaseRenderer.sharedMaterial);
            }

            m_MergedMeshesInPool.Add(mergedMesh);
        }

        mergedMesh = null;
        m_ObstacleRendererCollection.UpdateMaterialsList();
    }

    private NonLethalMergedMesh GetMergedMesh()
    {
        if (m_MergedMeshesInPool.Count == 0)
        {
            // An empty pool grows by as many meshes as are in use, so 6 in use adds 6 new ones.
            CreateMergedMeshes(m_MergedMeshesInUse.Count);
        }

        mergedMesh = m_MergedMeshesInPool[0];
        m_MergedMeshesInPool.Remove(mergedMesh);
        mergedMesh.gameObject.SetActive(true);

        return mergedMesh;
    }

    private void ReleaseMergedMesh(NonLethalMergedMesh mm)
    {
        mm.Reset();
        mm.gameObject.SetActive(false);
        m_MergedMeshesInUse.Remove(mm);
        m_MergedMeshesInPool.Add(mm);
    }

    private CombineInstance[] GetCombines()
    {
        meshes = m_BaseObstacle.GetCurrentMeshes();
        combines = new CombineInstance[meshes.Count];

        for (int n = 0; n < combines.Length; n++)
        {
            combines[n].mesh = meshes[n].sharedMesh;
            // localToWorldMatrix bakes each mesh into world space, which is why MergeNonLethalLane
            // places the merged mesh at the origin.
            combines[n].transform = meshes[n].transform.localToWorldMatrix;
        }

        m_BaseObstacle.ToggleCurrentMeshFilters(false);

        meshes = null;

        return combines;
    }

    private void MergeNonLethalLane(List<CombineInstance> combineInstances)
    {
        if (combineInstances.Count > 0)
        {
            mergedMesh = GetMergedMesh();
            mergedMesh.transform.position = Vector3.zero;
            // mergeSubMeshes true yields a single submesh, and useMatrices true applies each
            // instance's stored transform.
            mergedMesh.Mesh.CombineMeshes(combineInstances.ToArray(), true, true);
            m_MergedMeshesInUse.Add(mergedMesh);
        }

        mergedMesh = null;
    }

    private void OnMergedMeshReachedDespawn(NonLethalMergedMesh mm)
    {
        ReleaseMergedMesh(mm);
    }

    #endregion
}
