/// <summary>
/// A petal placed on a segment row, alone or as one step of a petal path.
/// </summary>
public class PetalCellCache : ItemCellCache
{
    public PetalCellCache(SegmentLaneCell cell, float laneIndex, float heightOffset)
        : base(cell, laneIndex, heightOffset)
    {
    }
}
