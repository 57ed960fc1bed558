/*
 * Spreads copies of one mesh over a terrain unit as an evenly spaced grid of m_SideDensity by
 * m_DepthDensity cells, each copy placed at its cell centre. The base Initialize runs the tier
 * optimizations first, so SetOffsetRanges divides the unit by the already reduced densities. The
 * cell spacing it returns is passed to PopulateMeshPositions, and the random jitter from
 * CreateOffset stays within half a cell.
 */
using UnityEngine;

/// <summary>
/// Manager for props that used multiple instances of the same mesh to create the final prop.
/// ie: Bush, flowers, mushrooms;
/// </summary>
public class MultiPropAssetManager : PropAssetManager
{
    [Header("Nb meshes per unit")]
	[SerializeField]
	protected int m_SideDensity = 1;

    [SerializeField]
    protected int m_DepthDensity = 1;

    private float OPTIMIZED_DENSITY_MODIFIER = 0.5f;

    /// <summary>x = DistanceBetweenMeshesAlongX; z = DistanceBetweenMeshesAlongZ </summary>
    protected override Vector3 SetOffsetRanges()
    {
        // Example: a unit 4 wide with a side density of 2 gives a spacing of 2 and an x jitter of
        // 1 - 0.01 = 0.99, then scaled by m_HorizontalOffsetRange.
        float distanceBetweenMeshesAlongX = m_UnitDimension.x / m_SideDensity;
        m_OffsetRange.x = (distanceBetweenMeshesAlongX / 2.0f) - EPSILON;
        m_OffsetRange.x *= m_HorizontalOffsetRange;

        // The depth jitter uses the unit's y dimension, and no range factor scales it.
        float distanceBetweenMeshesAlongZ = m_UnitDimension.y / m_DepthDensity;
        m_OffsetRange.y = (distanceBetweenMeshesAlongZ / 2.0f) - EPSILON;

        return new Vector3(distanceBetweenMeshesAlongX, 0, distanceBetweenMeshesAlongZ);
    }

    protected override void PopulateMeshPositions(Vector3 distanceBetweenProps)
    {
        Vector3 pos = Vector3.zero;

        for (int depth = 0; depth < m_DepthDensity; depth++)
        {
            for (int side = 0; side < m_SideDensity; side++)
            {
                // Each position is a cell centre: with a spacing of 2 and a side density of 2, x
                // is 1 and then 3.
                pos.x = (side * distanceBetweenProps.x) + (distanceBetweenProps.x / 2.0f);
                pos.z = (depth * distanceBetweenProps.z) + (distanceBetweenProps.z / 2.0f);
                
                AddToMeshPositions(pos);
            }
        }
    }

    public override void HighEndOptimization()
    {
        base.HighEndOptimization();

        m_SideDensity = Mathf.Max(1, m_SideDensity);
        m_DepthDensity = Mathf.Max(1, m_DepthDensity);
    }

    public override void MidEndOptimization()
    {
        base.MidEndOptimization();

        m_SideDensity = Mathf.Max(1, m_SideDensity);
        // Halves the depth density, rounding down but keeping at least one: 3 becomes 1, and 1
        // stays 1.
        m_DepthDensity = Mathf.Max(1, Mathf.FloorToInt(m_DepthDensity * OPTIMIZED_DENSITY_MODIFIER));
    }

    public override void LowEndOptimization()
    {
        base.LowEndOptimization();

        m_SideDensity = Mathf.Max(1, Mathf.FloorToInt(m_SideDensity * OPTIMIZED_DENSITY_MODIFIER));
        m_DepthDensity = Mathf.Max(1, Mathf.FloorToInt(m_DepthDensity * OPTIMIZED_DENSITY_MODIFIER));
        // Dividing by 0.5 doubles the horizontal jitter factor, which SetOffsetRanges here applies
        // without clamping.
        m_HorizontalOffsetRange /= OPTIMIZED_DENSITY_MODIFIER;
    }
}
