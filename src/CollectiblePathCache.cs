/*
 * Collects a segment's collectible items per row as its lane cells are parsed. Single cells become
 * items at once, at the height stacked up so far. Path bound, separator and arc cells are gathered
 * by path id until OnSegmentDone, which turns each path into one item per row from its first to
 * its last waypoint. Lane and height are interpolated between waypoints and raised into a hump by
 * the path's arc. Subclasses say which cells are which and make the items; GetRowCells reads the
 * results, which last until Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the petal and ember caches: single cells, and paths of one item per row between bound
/// and separator cells, lifted to a peak by an arc cell.
/// </summary>
public abstract class CollectiblePathCache<T> : SegmentComponentCache where T : ItemCellCache
{
    /// <summary>
    /// Lowest peak of an arc, one jump high.
    /// </summary>
    private const float MIN_ARC_HEIGHT = 3f;

    /// <summary>
    /// A path cell as it was parsed, with the row, lane and stacked height it had then; BuildPath
    /// works only from these copies.
    /// </summary>
    private struct sPathCell
    {
        public SegmentLaneCell Cell;
        public int RowIndex;
        public int LaneIndex;
        public float HeightOffset;
    }

    /// <summary>
    /// Finished items by row; kept across OnSegmentDone and cleared only by Initialize.
    /// </summary>
    private Dictionary<int, List<T>> m_RowCells = new Dictionary<int, List<T>>();
    /// <summary>
    /// Waypoint cells here and arc cells below, by path id; they are held only between parsing and
    /// OnSegmentDone.
    /// </summary>
    private Dictionary<string, List<sPathCell>> m_PathWaypoints = new Dictionary<string, List<sPathCell>>();
    private Dictionary<string, List<sPathCell>> m_PathArcs = new Dictionary<string, List<sPathCell>>();
    /// <summary>
    /// Sum of the item heights of every cell parsed so far in the current lane; reset only at each
    /// lane start.
    /// </summary>
    private float m_AccumulatedHeight;

    #region Properties
    /// <summary>
    /// Name used in warnings, e.g. "Petal".
    /// </summary>
    protected abstract string ItemName { get; }
    #endregion

    #region Protected Methods
    protected abstract bool IsSingleCell(SegmentLaneCell cell);

    protected abstract bool IsWaypointCell(SegmentLaneCell cell);

    protected abstract bool IsArcCell(SegmentLaneCell cell);

    /// <summary>
    /// The id shared by the bound, separator and arc cells of one path.
    /// </summary>
    protected abstract string GetPathId(SegmentLaneCell cell);

    protected abstract T CreateCellCache(SegmentLaneCell cell, float laneIndex, float heightOffset);
    #endregion

    #region SegmentComponentCache
    public override void OnSegmentLaneStarted(int laneIndex)
    {
        base.OnSegmentLaneStarted(laneIndex);

        m_AccumulatedHeight = 0f;
    }

    public override void ParseSegmentLaneCell(SegmentLaneCell cell)
    {
        if (IsSingleCell(cell))
        {
            AddRowCell(m_CurrRowIndex, CreateCellCache(cell, m_CurrLaneIndex, m_AccumulatedHeight));
        }
        else if (IsWaypointCell(cell) || IsArcCell(cell))
        {
            sPathCell pathCell = new sPathCell();
            pathCell.Cell = cell;
            pathCell.RowIndex = m_CurrRowIndex;
            pathCell.LaneIndex = m_CurrLaneIndex;
            pathCell.HeightOffset = m_AccumulatedHeight;

            // Arcs and waypoints are kept apart under the same id so OnSegmentDone can pair each
            // path with its arcs.
            Dictionary<string, List<sPathCell>> paths = IsArcCell(cell) ? m_PathArcs : m_PathWaypoints;
            string pathId = GetPathId(cell);

            if (!paths.ContainsKey(pathId))
            {
                paths.Add(pathId, new List<sPathCell>());
            }

            paths[pathId].Add(pathCell);
        }

        // Items stack: what follows in the same cell sits on top of this one.
        m_AccumulatedHeight += m_Segment.GetCellItemHeight(m_CurrRowIndex, m_CurrLaneIndex, cell);
    }

    public override void OnSegmentDone()
    {
        base.OnSegmentDone();

        foreach (KeyValuePair<string, List<sPathCell>> path in m_PathWaypoints)
        {
            List<sPathCell> arcs;
            // arcs stays null when the path has no arc cell, which BuildPath accepts.
            m_PathArcs.TryGetValue(path.Key, out arcs);
            BuildPath(path.Key, path.Value, arcs);
        }

        // Arcs whose id has no waypoints are never built; they only warn.
        foreach (string pathId in m_PathArcs.Keys)
        {
            if (!m_PathWaypoints.ContainsKey(pathId))
            {
                m_ValidationInfo.AddWarning(ItemName + " arc " + pathId + " of " + m_Segment.SegmentId + " has no path; it is ignored.");
            }
        }

        // Only the path lists are dropped; the built row items stay readable until Initialize.
        m_PathWaypoints.Clear();
        m_PathArcs.Clear();
    }

    protected IList<T> GetRowCells(int rowIndex)
    {
        List<T> cells;

        // A missing row gives a new empty list rather than null, and a present one a read-only
        // view.
        if (m_RowCells.TryGetValue(rowIndex, out cells))
        {
            return cells.AsReadOnly();
        }

        return new List<T>();
    }

    protected override void Initialize(Segment segment)
    {
        base.Initialize(segment);

        m_RowCells.Clear();
        m_PathWaypoints.Clear();
        m_PathArcs.Clear();
    }
    #endregion

    #region Private Methods
    private void AddRowCell(int rowIndex, T cellCache)
    {
        if (!m_RowCells.ContainsKey(rowIndex))
        {
            m_RowCells.Add(rowIndex, new List<T>());
        }

        m_RowCells[rowIndex].Add(cellCache);
    }

    private void BuildPath(string pathId, List<sPathCell> waypoints, List<sPathCell> arcs)
    {
        // Row order, then lane order within a row, so the first and last entries are the path's
        // ends and SampleWaypoints can walk pairs forward.
        waypoints.Sort((a, b) => a.RowIndex != b.RowIndex ? a.RowIndex.CompareTo(b.RowIndex) : a.LaneIndex.CompareTo(b.LaneIndex));

        // A path needs two ends; a lone cell stays a single item.
        if (waypoints.Count < 2)
        {
            m_ValidationInfo.AddWarning(ItemName + " path " + pathId + " of " + m_Segment.SegmentId + " has a single cell; it is placed alone.");
            AddRowCell(waypoints[0].RowIndex, CreateCellCache(waypoints[0].Cell, waypoints[0].LaneIndex, waypoints[0].HeightOffset));
            return;
        }

        int firstRow = waypoints[0].RowIndex;
        int lastRow = waypoints[waypoints.Count - 1].RowIndex;

        bool hasArc = false;
        sPathCell arc = new sPathCell();

        if (arcs != null && arcs.Count > 0)
        {
            if (arcs.Count > 1)
            {
                m_ValidationInfo.AddWarning(ItemName + " path " + pathId + " of " + m_Segment.SegmentId + " has more than one arc; the first is used.");
            }

            // Only the first arc counts, and only if its row lies within the path's rows, ends
            // included.
            if (arcs[0].RowIndex >= firstRow && arcs[0].RowIndex <= lastRow)
            {
                hasArc = true;
                arc = arcs[0];
            }
            else
            {
                m_ValidationInfo.AddWarning(ItemName + " arc of path " + pathId + " of " + m_Segment.SegmentId + " is outside its rows; it is ignored.");
            }
        }

        float arcRise = 0f;

        if (hasArc)
        {
            float baseHeight;
            float laneIndex;
            SegmentLaneCell cell;
            SampleWaypoints(waypoints, arc.RowIndex, out laneIndex, out baseHeight, out cell);
            // Lifts the path at the arc row to the arc cell's own stacked height, or to
            // MIN_ARC_HEIGHT if that is higher; e.g. a path at height 1 there and an arc cell at
            // height 0 rise by 3 - 1 = 2, so the peak sits at 3.
            arcRise = Mathf.Max(MIN_ARC_HEIGHT, arc.HeightOffset) - baseHeight;
        }

        for (int row = firstRow; row <= lastRow; row++)
        {
            float laneIndex;
            float height;
            SegmentLaneCell cell;
            SampleWaypoints(waypoints, row, out laneIndex, out height, out cell);

            if (hasArc)
            {
                // A parabola on each side of the peak, flat at the path's ends.
                float bump = 1f;

                // The arc.RowIndex > firstRow and lastRow > arc.RowIndex checks keep the divisors
                // above zero. E.g. first row 0, arc row 4, last row 8: row 2 gives t = 0.5 and
                // bump 0.75, row 0 and row 8 give bump 0, row 4 keeps bump 1.
                if (row < arc.RowIndex && arc.RowIndex > firstRow)
                {
                    float t = (float)(arc.RowIndex - row) / (arc.RowIndex - firstRow);
                    bump = 1f - t * t;
                }
                else if (row > arc.RowIndex && lastRow > arc.RowIndex)
                {
                    float t = (float)(row - arc.RowIndex) / (lastRow - arc.RowIndex);
                    bump = 1f - t * t;
                }

                height += arcRise * bump;
            }

            // One item per row from first to last, even between waypoints several rows apart; the
            // cell given is the waypoint at or before the row.
            AddRowCell(row, CreateCellCache(cell, laneIndex, height));
        }
    }

    /// <summary>
    /// Lane and height at a row, on the straight line between the waypoints around it; the cell is
    /// the waypoint at or before the row.
    /// </summary>
    private static void SampleWaypoints(List<sPathCell> waypoints, int rowIndex, out float laneIndex, out float height, out SegmentLaneCell cell)
    {
        for (int i = 0; i < waypoints.Count - 1; i++)
        {
            sPathCell from = waypoints[i];
            sPathCell to = waypoints[i + 1];

            if (rowIndex <= to.RowIndex)
            {
                // Rows before the first waypoint clamp to t = 0, and two waypoints on the same row
                // give t = 0. E.g. from row 2 lane 0 height 0 to row 6 lane 2 height 4, row 3
                // gives t = 0.25, lane 0.5 and height 1.
                float t = to.RowIndex > from.RowIndex ? Mathf.Clamp01((float)(rowIndex - from.RowIndex) / (to.RowIndex - from.RowIndex)) : 0f;
                laneIndex = Mathf.Lerp(from.LaneIndex, to.LaneIndex, t);
                height = Mathf.Lerp(from.HeightOffset, to.HeightOffset, t);
                cell = rowIndex == to.RowIndex ? to.Cell : from.Cell;
                return;
            }
        }

        // Reached for a row past every waypoint, or when there is a single waypoint: the last one
        // is used as it is.
        sPathCell last = waypoints[waypoints.Count - 1];
        laneIndex = last.LaneIndex;
        height = last.HeightOffset;
        cell = last.Cell;
    }
    #endregion
}
