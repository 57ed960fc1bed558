using UnityEngine;

/// <summary>
/// One item placed on a segment row: its cell (none for an obstacle anchor), its lane (fractional
/// between two lanes) and the height of what is stacked under it.
/// </summary>
public class ItemCellCache
{
    private SegmentLaneCell m_Cell;
    private float m_LaneIndex;
    private float m_HeightOffset;

    public ItemCellCache(SegmentLaneCell cell, int laneIndex, float heightOffset)
        : this(cell, (float)laneIndex, heightOffset)
    {
    }

    public ItemCellCache(SegmentLaneCell cell, float laneIndex, float heightOffset)
    {
        m_Cell = cell;
        m_LaneIndex = laneIndex;
        m_HeightOffset = heightOffset;
    }

    public SegmentLaneCell Cell
    {
        get { return m_Cell; }
    }

    public float LaneIndex
    {
        get { return m_LaneIndex; }
    }

    public int LaneIndexFloored
    {
        get { return Mathf.FloorToInt(m_LaneIndex); }
    }

    public float HeightOffset
    {
        get { return m_HeightOffset; }
    }
}
