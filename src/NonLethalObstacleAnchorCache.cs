using UnityEngine;

/// <summary>
/// A non-lethal obstacle on a segment row. Consecutive rows of one lane form a run whose meshes
/// are merged together; the merge type says where the anchor sits in its run.
/// </summary>
public class NonLethalObstacleAnchorCache
{
    /// <summary>
    /// SINGLE: inside a run, merged later; TOP: closes a run; BOTH: a run of one row.
    /// </summary>
    public enum eNonLethalMergeType
    {
        SINGLE,
        TOP,
        BOTH
    }

    private string m_ObstacleId;
    private float m_LaneIndex;
    private eNonLethalMergeType m_NonLethalMergeType;

    public NonLethalObstacleAnchorCache(string obstacleId, float laneIndex, eNonLethalMergeType mergeType)
    {
        m_ObstacleId = obstacleId;
        m_LaneIndex = laneIndex;
        m_NonLethalMergeType = mergeType;
    }

    public string ObstacleId
    {
        get { return m_ObstacleId; }
    }

    public float LaneIndex
    {
        get { return m_LaneIndex; }
    }

    public eNonLethalMergeType NonLethalMergeType
    {
        get { return m_NonLethalMergeType; }
        set { m_NonLethalMergeType = value; }
    }
}
