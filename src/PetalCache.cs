/*
 * Sorts a segment's lane cells for the generic collectible path cache. Individual, group and super
 * petals count as single cells, while path bounds and separators are waypoints. Arc cells are
 * recognized on their own. Rows are read back through GetRowPetalCells as the PetalCellCache
 * entries that CreateCellCache makes.
 */
using System.Collections.Generic;

/// <summary>
/// The segment's petals per row: single petals, groups and super petals, and petal paths.
/// </summary>
public class PetalCache : CollectiblePathCache<PetalCellCache>
{
    public PetalCache(Segment segment)
    {
        Initialize(segment);
    }

    protected override string ItemName
    {
        get { return "Petal"; }
    }

    public IList<PetalCellCache> GetRowPetalCells(int rowIndex)
    {
        return GetRowCells(rowIndex);
    }

    protected override bool IsSingleCell(SegmentLaneCell cell)
    {
        return cell.CellType == SegmentLaneCell.eType.PETAL_INDIVIDUAL
            || cell.CellType == SegmentLaneCell.eType.PETAL_GROUP
            || cell.CellType == SegmentLaneCell.eType.PETAL_SUPER;
    }

    protected override bool IsWaypointCell(SegmentLaneCell cell)
    {
        return cell.CellType == SegmentLaneCell.eType.PETAL_PATH_BOUNDS || cell.CellType == SegmentLaneCell.eType.PETAL_PATH_SEPARATOR;
    }

    protected override bool IsArcCell(SegmentLaneCell cell)
    {
        return cell.CellType == SegmentLaneCell.eType.PETAL_PATH_ARC;
    }

    protected override string GetPathId(SegmentLaneCell cell)
    {
        // Arc cells are keyed by their arc id, and every other cell by its petal path id.
        return IsArcCell(cell) ? cell.GetPetalArcId() : cell.GetPetalPathId();
    }

    protected override PetalCellCache CreateCellCache(SegmentLaneCell cell, float laneIndex, float heightOffset)
    {
        return new PetalCellCache(cell, laneIndex, heightOffset);
    }
}
