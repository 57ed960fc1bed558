/*
 * Holds one biome skin's hit feedback and the mesh filters under its anchor that can be merged.
 * Initialize rebuilds the filter list from scratch, optionally turning the object to follow the
 * path first, and ToggleCurrentMeshes shows or hides the object of every collected filter.
 */
using System.Collections.Generic;
using UnityEngine;

public class NonLethalObstacleAsset : MonoBehaviour
{
    #region Inspector Variables

    [SerializeField]
    private Transform m_AssetAnchor;
    [SerializeField]
    private bool m_AngleToPath;
    [SerializeField]
    private ParticleSystem m_ParticleSystem;
    [SerializeField]
    private AudioClip m_OnHitSFX;

    #endregion

    #region Member Variables

    private List<MeshFilter> m_CurrentMeshFilters = new List<MeshFilter>();

    #endregion

    #region Properties

    public List<MeshFilter> CurrentMeshFilters
    {
        get
        {
            return m_CurrentMeshFilters;
        }
    }

    public ParticleSystem ParticleSystem
    {
        get
        {
            return m_ParticleSystem;
        }
    }

    public AudioClip OnHitSFX
    {
        get
        {
            return m_OnHitSFX;
        }
    }

    #endregion

    public void Initialize()
    {
        m_CurrentMeshFilters.Clear();

        if (m_AngleToPath)
        {
            AngleToPath();
        }

        // Passing true includes inactive children, so filters hidden by an earlier
        // ToggleCurrentMeshes(false) are still collected.
        m_CurrentMeshFilters.AddRange(m_AssetAnchor.GetComponentsInChildren<MeshFilter>(true));
    }

    public void ToggleCurrentMeshes(bool toggle)
    {
        for (int n = 0; n < m_CurrentMeshFilters.Count; n++)
        {
            m_CurrentMeshFilters[n].gameObject.SetActive(toggle);
        }
    }

    /// <summary>
    /// Points the object along the path around its closest point, from the previous point to the
    /// next; at either end the closest point itself replaces the missing neighbour, e.g. at index 0
    /// the direction runs from point 0 to point 1.
    /// </summary>
    private void AngleToPath()
    {
        int pathIndex = FrameUpdateVariables.FindClosestPathPointIndex(transform.position);

        Vector3 referencePoint = FrameUpdateVariables.PathPoints[pathIndex];
        Vector3 midPoint = FrameUpdateVariables.PathPoints[pathIndex];

        if (pathIndex > 0)
        {
            referencePoint = FrameUpdateVariables.PathPoints[pathIndex-1];
        }

        if (pathIndex < FrameUpdateVariables.PathPoints.Count - 1)
        {
            midPoint = FrameUpdateVariables.PathPoints[pathIndex + 1];
        }

        transform.forward = (midPoint - referencePoint).normalized;
    }
}
