/*
 * Shapes the terrain beside a path by setting columns just outside a band around the path to a
 * forced elevation. With m_UseRange off, the band reaches the outer offset and only its two edge
 * columns get the forced height. With m_UseRange on, the band stops at the inner offset, and
 * heights are blended outward column by column up to the outer offset. The band's interior is
 * passed to the base overload that takes explicit column bounds.
 */
using UnityEngine;

public class ExtendedTerrainSculptor : TerrainSculptor
{
    private const float FORCED_TERRAIN_ELEVATION = 60f;
    [SerializeField]
    private bool m_UseRange;

    [Header("Forced Terrain Elevation")]
    [SerializeField]
    private float m_ForcedElevation = FORCED_TERRAIN_ELEVATION;
    [SerializeField]
    private MinMaxInt m_OffsetRangeFromPath = new MinMaxInt(3, 10);

    protected override void AdjustTerrainAwayFromPath(Coord2 pathPoint, float startingHeight, float worldDepth)
    {
        if (m_UseRange)
        {
            // Each band edge is 4 columns plus the inner offset away from the path, clamped to the
            // mesh; the base overload works only on the columns strictly between the two edges.
            int leftRange = Mathf.Max(0, pathPoint.x - 4 - m_OffsetRangeFromPath.Min);
            int rightRange = Mathf.Min(m_Terrain.MeshWidth - 1, pathPoint.x + 4 + m_OffsetRangeFromPath.Min);
            AdjustTerrainAwayFromPath(pathPoint, startingHeight, worldDepth, leftRange + 1, rightRange - 1);

            // This is the per-column step, so the blend ratio climbs from 0 at the band edge. For
            // example, Min 3 and Max 10 give a step of 1/7; at x = 50 the left loop covers columns
            // 43 down to 36 and reaches a ratio of 1 on the last one.
            float rangeRatio = 1 / (float)(m_OffsetRangeFromPath.Max - m_OffsetRangeFromPath.Min);
            float distanceFromStart;
            float offset;
            Coord2 adjustedPath = pathPoint;
            adjustedPath.x = leftRange;

            float ratioFromPath = 0f;
            int leftSmoothingRange = Mathf.Max(0, pathPoint.x - 4 - m_OffsetRangeFromPath.Max);
            while (adjustedPath.x >= leftSmoothingRange)
            {
                // The height is the ExpoIn blend of m_ForcedElevation and startingHeight at the
                // current ratio, with worldDepth added.
                distanceFromStart = InterpolateValue.ExpoIn(ratioFromPath, m_ForcedElevation, startingHeight);
                m_Terrain.SetMeshVertexToPathHeight(adjustedPath, distanceFromStart + worldDepth);

                adjustedPath.x--;
                ratioFromPath += rangeRatio;
            }

            adjustedPath.x = rightRange;

            int rightSmoothingRange = Mathf.Min(m_Terrain.MeshWidth - 1, pathPoint.x + 4 + m_OffsetRangeFromPath.Max);
            ratioFromPath = 0f;
            while (adjustedPath.x <= rightSmoothingRange)
            {
                distanceFromStart = InterpolateValue.ExpoIn(ratioFromPath, m_ForcedElevation, startingHeight);

                m_Terrain.SetMeshVertexToPathHeight(adjustedPath, distanceFromStart + worldDepth);
                adjustedPath.x++;
                ratioFromPath += rangeRatio;
            }

        }
        else
        {
            // Here the band uses the outer offset, and only the two edge columns are written.
            int leftRange = Mathf.Max(0, pathPoint.x - 4 - m_OffsetRangeFromPath.Max);
            int rightRange = Mathf.Min(m_Terrain.MeshWidth - 1, pathPoint.x + 4 + m_OffsetRangeFromPath.Max);
            AdjustTerrainAwayFromPath(pathPoint, startingHeight, worldDepth, leftRange + 1, rightRange - 1);

            Coord2 described = pathPoint;
            described.x = leftRange;
            m_Terrain.SetMeshVertexToPathHeight(described, m_ForcedElevation + worldDepth);

            described.x = rightRange;
            m_Terrain.SetMeshVertexToPathHeight(described, m_ForcedElevation + worldDepth);
        }
    }
}
