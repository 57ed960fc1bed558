/// <summary>
/// An ember placed on a segment row, alone or as one step of an ember path.
/// </summary>
public class EmberCellCache : ItemCellCache
{
    public EmberCellCache(SegmentLaneCell cell, float laneIndex, float heightOffset)
        : base(cell, laneIndex, heightOffset)
    {
    }
}
