/// <summary>
/// Where a lethal obstacle spawns: the row of its centre, the lane of its centre (between two
/// lanes for an obstacle two lanes wide) and the height of what is stacked under it.
/// </summary>
public class ObstacleAnchorCache : ItemCellCache
{
    private string m_ObstacleId;
    private int m_RowIndex;
    private int m_FirstRowIndex;
    private int m_FirstLaneIndex;

    public ObstacleAnchorCache(ObstacleData obstacleData, int firstRowIndex, int firstLaneIndex, float heightOffset)
        : base(null, firstLaneIndex + (obstacleData.NbLanes - 1) * 0.5f, heightOffset)
    {
        m_ObstacleId = obstacleData.ObstacleId;
        m_FirstRowIndex = firstRowIndex;
        m_FirstLaneIndex = firstLaneIndex;
        m_RowIndex = firstRowIndex + (obstacleData.NbRows - 1) / 2;
    }

    public string ObstacleId
    {
        get { return m_ObstacleId; }
    }

    /// <summary>
    /// The row the obstacle spawns on; an obstacle with an even row count is moved half a row on.
    /// </summary>
    public int RowIndex
    {
        get { return m_RowIndex; }
    }

    /// <summary>
    /// The row and lane of the obstacle's first cell.
    /// </summary>
    public int FirstRowIndex
    {
        get { return m_FirstRowIndex; }
    }

    public int FirstLaneIndex
    {
        get { return m_FirstLaneIndex; }
    }

    public override string ToString()
    {
        return m_ObstacleId + " (lane " + LaneIndex + ", height " + HeightOffset + ")";
    }
}
