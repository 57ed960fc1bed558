/*
 * Gives a pooled non-lethal obstacle a biome-specific skin and exposes that skin's meshes so a
 * generator can bake them into a merged mesh. SetupNonLethal records the merge type, then SetAsset
 * either keeps the child asset, when its name matches the biome's asset name, or destroys it and
 * instantiates a fresh skin. The asset is then initialized and its hit sound adopted, and the mesh
 * methods act on whichever asset SetAsset last chose.
 */
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// A script that allows us to swap out the visuals of an obstacle every time it spawns
/// </summary>
public class NonLethalObstacle : Obstacle
{
    private MergedMesh m_CurrentMergedMesh;
    private NonLethalObstacleAsset m_CurrentAsset;
    private NonLethalObstacleAnchorCache.eNonLethalMergeType m_MergeType;

    public NonLethalObstacleAnchorCache.eNonLethalMergeType MergeType
    {
        get
        {
            return m_MergeType;
        }
    }

    public MergedMesh CurrentMergedMesh
    {
        get
        {
            return m_CurrentMergedMesh;
        }
        set
        {
            m_CurrentMergedMesh = value;
        }
    }

    /// <summary>
    /// Unlike Obstacle.OnHit, this never calls base.OnHit, and the sound plays even when gameOver
    /// is true; only the collider is disabled and the feedback played.
    /// </summary>
    public override void OnHit(bool gameOver = false)
    {
        EnableCollider(false);

        if (m_OnCollisionSystem != null)
        {
            m_OnCollisionSystem.Play(true);
        }

        AudioManager.Instance.PlaySFX(m_OnHitSFX);
    }

    public void SetupNonLethal(eBiomeId biome, NonLethalObstacleAnchorCache.eNonLethalMergeType mergeType)
    {
        m_MergeType = mergeType;

        SetAsset(biome);

        if (m_CurrentAsset != null)
        {
            m_CurrentAsset.Initialize();
            m_OnHitSFX = m_CurrentAsset.OnHitSFX;
        }
    }

    /// <summary>
    /// Returns the asset's own list rather than a copy when it has entries, otherwise a new empty
    /// list, so callers never receive null.
    /// </summary>
    public List<MeshFilter> GetCurrentMeshes()
    {
        List<MeshFilter> currentMeshesList = new List<MeshFilter>();

        if (m_CurrentAsset != null && m_CurrentAsset.CurrentMeshFilters.Count > 0)
        {
            currentMeshesList = m_CurrentAsset.CurrentMeshFilters;
        }

        return currentMeshesList;
    }

    public void ToggleCurrentMeshFilters(bool toggle)
    {
        if(m_CurrentAsset != null)
        {
            m_CurrentAsset.ToggleCurrentMeshes(toggle);
        }
    }

    protected virtual void SetAsset(eBiomeId biome)
    {
        m_CurrentAsset = GetComponentInChildren<NonLethalObstacleAsset>();

        string assetName = EnumExtensions.EnumToAssetName(biome);

        // A skin left from another biome is destroyed and dropped so the skin for the requested
        // biome replaces it below.
        if (m_CurrentAsset != null && m_CurrentAsset.name != assetName)
        {
            Destroy(m_CurrentAsset.gameObject);
            m_CurrentAsset = null;
        }

        if (m_CurrentAsset == null)
        {
            GameObject newBiomeSkin = InstantiateSkin(biome);

            if (newBiomeSkin != null)
            {
                m_CurrentAsset = newBiomeSkin.GetComponent<NonLethalObstacleAsset>();
                m_OnCollisionSystem = m_CurrentAsset.ParticleSystem;
            }
        }
    }
}
