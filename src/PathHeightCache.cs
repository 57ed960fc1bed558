/*
 * Notes each lane height cell by row and lane while the segment is parsed, then on OnSegmentDone
 * builds one array of lane heights per row, each lane keeping its height from row to row until a
 * later cell changes it; GetLaneHeightsForRow hands these out, all zero for rows outside the
 * segment.
 */
using System.Collections.Generic;

/// <summary>
/// The height of each lane on every row of the segment: a lane height cell ("^1") sets its lane's
/// level from its row on.
/// </summary>
public class PathHeightCache : SegmentComponentCache
{
    /// <summary>
    /// World height of one lane level, one jump high.
    /// </summary>
    public const float HEIGHT_PER_LEVEL = 3f;

    public struct sRowHeights
    {
        public float[] LaneHeights;

        public sRowHeights(float[] laneHeights)
        {
            LaneHeights = laneHeights;
        }
    }

    private Dictionary<int, Dictionary<int, float>> m_HeightChanges = new Dictionary<int, Dictionary<int, float>>();
    private List<float[]> m_RowHeights = new List<float[]>();
    /// <summary>
    /// -1 until a row starts; OnSegmentDone then builds no rows.
    /// </summary>
    private int m_LastRowIndex = -1;

    public PathHeightCache(Segment segment)
    {
        Initialize(segment);
    }

    public override void OnSegmentRowStarted(int rowIndex)
    {
        base.OnSegmentRowStarted(rowIndex);

        m_LastRowIndex = rowIndex;
    }

    public override void ParseSegmentLaneCell(SegmentLaneCell cell)
    {
        if (cell.CellType == SegmentLaneCell.eType.LANE_HEIGHT)
        {
            if (!m_HeightChanges.ContainsKey(m_CurrRowIndex))
            {
                m_HeightChanges.Add(m_CurrRowIndex, new Dictionary<int, float>());
            }

            // The first height in a row and lane wins; later ones only warn.
            if (m_HeightChanges[m_CurrRowIndex].ContainsKey(m_CurrLaneIndex))
            {
                m_ValidationInfo.AddWarning("Multiple lane heights defined in row " + m_CurrRowIndex + ", lane " + m_CurrLaneIndex + " of " + m_Segment.SegmentId);
            }
            else
            {
                // Levels to world height: an elevation of 2 gives 6.
                m_HeightChanges[m_CurrRowIndex].Add(m_CurrLaneIndex, cell.GetElevation() * HEIGHT_PER_LEVEL);
            }
        }
    }

    public override void OnSegmentDone()
    {
        base.OnSegmentDone();

        float[] heights = new float[m_Segment.Lanes.Count];

        for (int row = 0; row <= m_LastRowIndex; row++)
        {
            Dictionary<int, float> changes;

            if (m_HeightChanges.TryGetValue(row, out changes))
            {
                // Copy on change: rows with no change share the previous array and earlier rows
                // keep theirs. With three lanes, a change to 3 in lane 1 at row 3 gives rows 0 to
                // 2 one array of zeros and rows 3 on one array [0, 3, 0], so a returned array must
                // not be written to.
                heights = (float[])heights.Clone();

                foreach (KeyValuePair<int, float> change in changes)
                {
                    // Lanes past the segment's lane count are dropped without a warning.
                    if (change.Key < heights.Length)
                    {
                        heights[change.Key] = change.Value;
                    }
                }
            }

            m_RowHeights.Add(heights);
        }

        for (int lane = 0; lane < heights.Length; lane++)
        {
            if (heights[lane] != 0f)
            {
                m_ValidationInfo.AddWarning("Lane " + lane + " of " + m_Segment.SegmentId + " ends raised; the next segment starts level.");
            }
        }
    }

    public sRowHeights GetLaneHeightsForRow(int rowIndex)
    {
        if (rowIndex >= 0 && rowIndex < m_RowHeights.Count)
        {
            // The struct holds the stored array itself, not a copy.
            return new sRowHeights(m_RowHeights[rowIndex]);
        }

        return new sRowHeights(new float[m_Segment.Lanes.Count]);
    }

    protected override void Initialize(Segment segment)
    {
        base.Initialize(segment);

        m_HeightChanges.Clear();
        m_RowHeights.Clear();
        m_LastRowIndex = -1;
    }
}
