using System;
using UnityEngine;

/// <summary>
/// A merged run of non-lethal obstacles; once the rider is the despawn distance past its far end,
/// it reports so its generator can pool it.
/// </summary>
public class NonLethalMergedMesh : MergedMesh
{
    private float m_DespawnDistance;
    private Action<NonLethalMergedMesh> m_OnReachedDespawn;

    public void Initialize(float despawnDistance, Action<NonLethalMergedMesh> onReachedDespawn)
    {
        m_DespawnDistance = despawnDistance;
        m_OnReachedDespawn = onReachedDespawn;
    }

    private void Update()
    {
        if (PauseManager.Instance.IsPaused || Mesh.vertexCount == 0)
        {
            return;
        }

        // The merged vertices are in world space, the object sitting at the origin.
        if (Mesh.bounds.max.z + transform.position.z + m_DespawnDistance < FrameUpdateVariables.CenteredPosition.z && m_OnReachedDespawn != null)
        {
            m_OnReachedDespawn(this);
        }
    }
}
