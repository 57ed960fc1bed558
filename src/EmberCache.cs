/*
 * Sets up the collectible path cache for embers: single and large ember cells are placed alone,
 * ember path bound and separator cells form paths, and ember arc cells lift them. GetRowEmberCells
 * hands out each row's embers. The constructor calls Initialize, so a new cache starts empty for
 * its segment.
 */
using System.Collections.Generic;

/// <summary>
/// The segment's embers per row: single and large embers, and ember paths.
/// </summary>
public class EmberCache : CollectiblePathCache<EmberCellCache>
{
    public EmberCache(Segment segment)
    {
        Initialize(segment);
    }

    protected override string ItemName
    {
        get { return "Ember"; }
    }

    public IList<EmberCellCache> GetRowEmberCells(int rowIndex)
    {
        return GetRowCells(rowIndex);
    }

    protected override bool IsSingleCell(SegmentLaneCell cell)
    {
        return cell.CellType == SegmentLaneCell.eType.EMBER || cell.CellType == SegmentLaneCell.eType.EMBER_LARGE;
    }

    protected override bool IsWaypointCell(SegmentLaneCell cell)
    {
        return cell.CellType == SegmentLaneCell.eType.EMBER_PATH_BOUNDS || cell.CellType == SegmentLaneCell.eType.EMBER_PATH_SEPARATOR;
    }

    protected override bool IsArcCell(SegmentLaneCell cell)
    {
        return cell.CellType == SegmentLaneCell.eType.EMBER_PATH_ARC;
    }

    protected override string GetPathId(SegmentLaneCell cell)
    {
        // Arc cells give their id through GetEmberArcId, the others through GetEmberPathId; the
        // two must match for an arc to join its path.
        return IsArcCell(cell) ? cell.GetEmberArcId() : cell.GetEmberPathId();
    }

    protected override EmberCellCache CreateCellCache(SegmentLaneCell cell, float laneIndex, float heightOffset)
    {
        return new EmberCellCache(cell, laneIndex, heightOffset);
    }
}
