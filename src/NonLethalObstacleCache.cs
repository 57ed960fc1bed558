/*
 * Gathers, as the segment is parsed, the distinct rows of each lane that hold a non-lethal cell;
 * OnSegmentDone sorts each lane's rows, splits them into runs of consecutive rows and files one
 * anchor per row under that row, typed by where it sits in its run, for GetRowObstacleAnchors to
 * hand out.
 */
using System.Collections.Generic;

/// <summary>
/// The segment's non-lethal obstacles per row, typed by their place in their lane's run.
/// </summary>
public class NonLethalObstacleCache : SegmentComponentCache
{
    private const string NON_LETHAL_OBSTACLE_ID = "NON_LETHAL";

    /// <summary>
    /// Row index to its anchors, at most one per lane; filled only in OnSegmentDone.
    /// </summary>
    private Dictionary<int, List<NonLethalObstacleAnchorCache>> m_RowAnchors = new Dictionary<int, List<NonLethalObstacleAnchorCache>>();
    /// <summary>
    /// Lane index to its rows, dropped once the anchors are built.
    /// </summary>
    private Dictionary<int, List<int>> m_LaneRows = new Dictionary<int, List<int>>();

    public NonLethalObstacleCache(Segment segment)
    {
        Initialize(segment);
    }

    public override void ParseSegmentLaneCell(SegmentLaneCell cell)
    {
        if (cell.CellType == SegmentLaneCell.eType.NON_LETHAL_OBSTACLE)
        {
            if (!m_LaneRows.ContainsKey(m_CurrLaneIndex))
            {
                m_LaneRows.Add(m_CurrLaneIndex, new List<int>());
            }

            // Two non-lethal cells stacked in one row and lane are one obstacle.
            if (!m_LaneRows[m_CurrLaneIndex].Contains(m_CurrRowIndex))
            {
                m_LaneRows[m_CurrLaneIndex].Add(m_CurrRowIndex);
            }
        }
    }

    public override void OnSegmentDone()
    {
        base.OnSegmentDone();

        // This only warns: anchors are still built for the unknown id.
        if (m_LaneRows.Count > 0 && m_Segment.GetObstacle(NON_LETHAL_OBSTACLE_ID) == null)
        {
            m_ValidationInfo.AddWarning("Segments: Unknown obstacle '" + NON_LETHAL_OBSTACLE_ID + "' used by " + m_Segment.SegmentId);
        }

        foreach (KeyValuePair<int, List<int>> lane in m_LaneRows)
        {
            List<int> rows = lane.Value;
            rows.Sort();

            for (int i = 0; i < rows.Count; i++)
            {
                // Rows are distinct and sorted, so any gap splits runs: rows 2, 3, 4, 7 give
                // SINGLE, SINGLE, TOP for 2 to 4 and BOTH for 7; a run's first row is SINGLE
                // unless it also ends the run.
                bool startsRun = i == 0 || rows[i - 1] != rows[i] - 1;
                bool endsRun = i == rows.Count - 1 || rows[i + 1] != rows[i] + 1;

                NonLethalObstacleAnchorCache.eNonLethalMergeType mergeType = NonLethalObstacleAnchorCache.eNonLethalMergeType.SINGLE;

                if (startsRun && endsRun)
                {
                    mergeType = NonLethalObstacleAnchorCache.eNonLethalMergeType.BOTH;
                }
                else if (endsRun)
                {
                    mergeType = NonLethalObstacleAnchorCache.eNonLethalMergeType.TOP;
                }

                if (!m_RowAnchors.ContainsKey(rows[i]))
                {
                    m_RowAnchors.Add(rows[i], new List<NonLethalObstacleAnchorCache>());
                }

                m_RowAnchors[rows[i]].Add(new NonLethalObstacleAnchorCache(NON_LETHAL_OBSTACLE_ID, lane.Key, mergeType));
            }
        }

        // With the parsed rows gone, another call adds no anchors.
        m_LaneRows.Clear();
    }

    public IList<NonLethalObstacleAnchorCache> GetRowObstacleAnchors(int rowIndex)
    {
        List<NonLethalObstacleAnchorCache> anchors;

        if (m_RowAnchors.TryGetValue(rowIndex, out anchors))
        {
            return anchors.AsReadOnly();
        }

        // A row with no anchors gets a new empty list on each call.
        return new List<NonLethalObstacleAnchorCache>();
    }

    protected override void Initialize(Segment segment)
    {
        base.Initialize(segment);

        m_RowAnchors.Clear();
        m_LaneRows.Clear();
    }
}
