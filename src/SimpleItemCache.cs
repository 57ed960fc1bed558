/*
 * Collects, row by row, every cell of one chosen type in a segment, recording its lane index and
 * the height accumulated before it in that lane. The base SegmentComponentCache supplies the
 * current row and lane indices and the lane and cell callbacks.
 */
using System.Collections.Generic;

public class SimpleItemCache : SegmentComponentCache {
    private SegmentLaneCell.eType m_TargetType = SegmentLaneCell.eType.EMPTY;

    private float m_AccumulatedHeight = 0.0f;

    protected Dictionary<int, List<ItemCellCache>> m_RowItems = new Dictionary<int, List<ItemCellCache>>();

    #region Initialization

    public SimpleItemCache(Segment segment, SegmentLaneCell.eType targetType) {
        Initialize(segment);
        m_TargetType = targetType;
    }

    #endregion

    #region SegmentComponentCache

    public override void OnSegmentLaneStarted(int laneIndex) {
        base.OnSegmentLaneStarted(laneIndex);

        m_AccumulatedHeight = 0.0f;
    }

    public override void ParseSegmentLaneCell(SegmentLaneCell cell) {
        if (cell.CellType == m_TargetType) {
            if (!m_RowItems.ContainsKey(m_CurrRowIndex)) {
                m_RowItems.Add(m_CurrRowIndex, new List<ItemCellCache>());
            }
            m_RowItems[m_CurrRowIndex].Add(new ItemCellCache(cell, m_CurrLaneIndex, m_AccumulatedHeight));
        }

        // Height grows for every cell, matching or not, and OnSegmentLaneStarted resets it, so a
        // recorded height sums only earlier cells of the same lane.
        m_AccumulatedHeight += m_Segment.GetCellItemHeight(m_CurrRowIndex, m_CurrLaneIndex, cell);
    }

    public IList<ItemCellCache> GetRowItems(int rowIndex) {
        if(m_RowItems.ContainsKey(rowIndex)) {
            return m_RowItems[rowIndex].AsReadOnly();
        }

        // A row with no matches gets a fresh empty list rather than null.
        return new List<ItemCellCache>();
    }

    protected override void Initialize(Segment segment) {
        base.Initialize(segment);

        m_RowItems.Clear();
    }

    #endregion
}
