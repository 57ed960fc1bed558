/*
 * Turns the segment's lethal obstacle cells into anchors as they are parsed: the first cell met of
 * an obstacle that no placed obstacle of the same id covers creates an anchor there, lifted by the
 * height of items parsed before it in that lane, and later cells inside its size are taken as part
 * of it. Anchors sit in a flat list for coverage lookups and in a map keyed by spawn row for
 * GetRowObstacleAnchors; GetObstacleCellAction turns a covered cell into the obstacle's own cell
 * action.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The segment's lethal obstacles per row: an obstacle's first cell anchors it and the other cells
/// of its size belong to it.
/// </summary>
public class ObstacleCache : SegmentComponentCache
{
    /// <summary>
    /// One shared empty read-only list for rows without anchors.
    /// </summary>
    private static readonly IList<ObstacleAnchorCache> NO_ANCHORS = new List<ObstacleAnchorCache>().AsReadOnly();

    private Dictionary<int, List<ObstacleAnchorCache>> m_RowAnchors = new Dictionary<int, List<ObstacleAnchorCache>>();
    private List<ObstacleAnchorCache> m_Anchors = new List<ObstacleAnchorCache>();
    private float m_AccumulatedHeight;

    public ObstacleCache(Segment segment)
    {
        Initialize(segment);
    }

    public override void OnSegmentLaneStarted(int laneIndex)
    {
        base.OnSegmentLaneStarted(laneIndex);

        // Items stack within one lane of one row.
        m_AccumulatedHeight = 0f;
    }

    public override void ParseSegmentLaneCell(SegmentLaneCell cell)
    {
        if (cell.CellType == SegmentLaneCell.eType.LETHAL_OBSTACLE)
        {
            ObstacleData obstacleData = m_Segment.GetObstacle(cell.GetObstacleId());

            if (obstacleData == null)
            {
                m_ValidationInfo.AddWarning("Segments: Unknown obstacle '" + cell.GetObstacleId() + "' in row " + m_CurrRowIndex + ", lane " + m_CurrLaneIndex + " of " + m_Segment.SegmentId);
            }
            else if (FindAnchor(obstacleData, m_CurrRowIndex, m_CurrLaneIndex) == null)
            {
                // With three lanes, a two-lane obstacle from lane 2 needs lanes 2 and 3; 2 + 2 >
                // 3, so it logs an error but is still anchored.
                if (m_CurrLaneIndex + obstacleData.NbLanes > m_Segment.Lanes.Count)
                {
                    m_ValidationInfo.AddError("Segments: Obstacle '" + obstacleData.ObstacleId + "' is " + obstacleData.NbLanes + " lanes wide and does not fit from lane " + m_CurrLaneIndex + " of " + m_Segment.SegmentId);
                }

                AddObstacle(obstacleData, m_CurrRowIndex, m_CurrLaneIndex, m_AccumulatedHeight);
            }
        }

        // Every cell adds its height after the check, so an anchor gets the height of the cells
        // before it in this lane, not its own.
        m_AccumulatedHeight += m_Segment.GetCellItemHeight(m_CurrRowIndex, m_CurrLaneIndex, cell);
    }

    /// <summary>
    /// Anchors an obstacle whose first cell is at the given row and lane.
    /// </summary>
    public void AddObstacle(ObstacleData obstacleData, int rowIndex, int laneIndex, float heightOffset)
    {
        // The spawn row is the middle row: first row 4 gives row 5 for three rows, and row 4 for
        // two, as integer division drops the half.
        ObstacleAnchorCache anchor = new ObstacleAnchorCache(obstacleData, rowIndex, laneIndex, heightOffset);
        m_Anchors.Add(anchor);

        if (!m_RowAnchors.ContainsKey(anchor.RowIndex))
        {
            m_RowAnchors.Add(anchor.RowIndex, new List<ObstacleAnchorCache>());
        }

        m_RowAnchors[anchor.RowIndex].Add(anchor);
    }

    /// <summary>
    /// The action asked of the rider at a cell covered by a placed obstacle of this kind; null when
    /// no such obstacle covers the cell.
    /// </summary>
    public ObstacleData.sLaneAction? GetObstacleCellAction(ObstacleData obstacleData, int rowIndex, int laneIndex)
    {
        ObstacleAnchorCache anchor = FindAnchor(obstacleData, rowIndex, laneIndex);

        if (anchor == null)
        {
            return null;
        }

        // Offsets from the first cell: first cell at row 4, lane 1 and asked cell at row 5, lane 2
        // give GetCellAction(1, 1).
        return obstacleData.GetCellAction(rowIndex - anchor.FirstRowIndex, laneIndex - anchor.FirstLaneIndex);
    }

    public IList<ObstacleAnchorCache> GetRowObstacleAnchors(int rowIndex)
    {
        List<ObstacleAnchorCache> anchors;

        if (m_RowAnchors.TryGetValue(rowIndex, out anchors))
        {
            return anchors.AsReadOnly();
        }

        return NO_ANCHORS;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder("Obstacles:");
        List<int> rows = new List<int>(m_RowAnchors.Keys);
        // Sorted keys keep the listing in row order.
        rows.Sort();

        foreach (int row in rows)
        {
            builder.Append("\nRow ").Append(row).Append(": ");

            for (int i = 0; i < m_RowAnchors[row].Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }

                builder.Append(m_RowAnchors[row][i].ToString());
            }
        }

        return builder.ToString();
    }

    protected override void Initialize(Segment segment)
    {
        base.Initialize(segment);

        m_RowAnchors.Clear();
        m_Anchors.Clear();
    }

    private ObstacleAnchorCache FindAnchor(ObstacleData obstacleData, int rowIndex, int laneIndex)
    {
        // Linear scan; only anchors of the same id count, over half-open row and lane ranges, so
        // obstacles of different ids may overlap.
        foreach (ObstacleAnchorCache anchor in m_Anchors)
        {
            if (anchor.ObstacleId == obstacleData.ObstacleId
                && rowIndex >= anchor.FirstRowIndex && rowIndex < anchor.FirstRowIndex + obstacleData.NbRows
                && laneIndex >= anchor.FirstLaneIndex && laneIndex < anchor.FirstLaneIndex + obstacleData.NbLanes)
            {
                return anchor;
            }
        }

        return null;
    }
}
