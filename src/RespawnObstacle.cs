using UnityEngine;

/// <summary>
/// A chasm: the rider falls in and is put back on the path past it. Chasms in a row of the same
/// kind share one respawn point, past the furthest of them.
/// </summary>
public class RespawnObstacle : LethalObstacle
{
    /// <summary>
    /// Distance past the chasm where the rider is put back.
    /// </summary>
    [SerializeField] private float m_RespawnDistance = 5f;

    private RespawnObstacle m_RespawnPoint;

    /// <summary>
    /// The path depth (z) where the rider comes back.
    /// </summary>
    public float RespawnDepth
    {
        get
        {
            RespawnObstacle furthest = m_RespawnPoint != null ? m_RespawnPoint : this;
            return furthest.ItemTransform.position.z + furthest.m_RespawnDistance;
        }
    }

    public void SetRespawnPoint(RespawnObstacle respawnPoint)
    {
        m_RespawnPoint = respawnPoint;
    }

    public override void Reposition(Vector3 worldPosition, Vector3 lookAt, Vector3 laneOffset)
    {
        // A new row starts its own chain.
        m_RespawnPoint = null;

        base.Reposition(worldPosition, lookAt, laneOffset);
    }

    public override void OnDespawnEvent()
    {
        m_RespawnPoint = null;

        base.OnDespawnEvent();
    }
}
