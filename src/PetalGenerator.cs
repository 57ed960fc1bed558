using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Petal generator.
/// </summary>
public class PetalGenerator : PathItemGenerator
{
    /// <summary>
    /// The inspector header groups the petal path fields; each petal type maps to one or more
    /// prefab paths, and one path is picked at random per spawn.
    /// </summary>
    [Header("Petal Paths")]

	/// <summary>
	/// The dictionary of petal type to paths.
	/// </summary>
    [SerializeField]
    private DictionaryOfTypeToPaths m_PetalTypeToPath = new DictionaryOfTypeToPaths();

	/// <summary>
	/// The default petal path type.
	/// </summary>
    [SerializeField]
    private SegmentLaneCell.eType m_DefaultPetalPathType = SegmentLaneCell.eType.PETAL_INDIVIDUAL;

    /// <summary>
    /// All petal types that are considered individual types.
    /// </summary>
    private static readonly List<SegmentLaneCell.eType> INDIVIDUAL_PETAL_TYPES
        = new List<SegmentLaneCell.eType>()
        {
            SegmentLaneCell.eType.PETAL_INDIVIDUAL,
            SegmentLaneCell.eType.PETAL_PATH_BOUNDS,
            SegmentLaneCell.eType.PETAL_PATH_SEPARATOR,
            SegmentLaneCell.eType.PETAL_PATH_ARC
        };

	/// <summary>
	/// Gets all petal paths.
	/// </summary>
    public List<string> AllPetalPaths
    {
        get 
        {
            // Builds a new list on every read, so callers can change the result without touching
            // the map.
            List<string> allPaths = new List<string>();

            foreach (List<string> petalPaths in m_PetalTypeToPath.Values)
            {
                allPaths.AddRange(petalPaths);
            }

            return allPaths;
        }
    }

	/// <summary>
	/// Initialize this instance.
	/// </summary>
    public void Initialize()
    {
        // Each path list is warmed with 20 instances so that early spawns are less likely to
        // instantiate mid-run.
        foreach(List<string> pathList in m_PetalTypeToPath.Values)
        {
            PrePool(pathList, 20);
        }
    }

	/// <summary>
	/// Spawns a single petal along the specified position with respect to the specified lookAt.
	/// </summary>
	/// <param name="position">World position.</param>
	/// <param name="lookAt">Look at.</param>
	/// <param name="petals">Petals.</param>
	/// <param name="laneHeightOffsets">Lane height offsets.</param>
    public void SpawnPetal(Vector3 position, Vector3 lookAt, IList<PetalCellCache> petals, float[] laneHeightOffsets)
    {
        // Loop through all petals and spawn.
        Petal petal = null;

        foreach (PetalCellCache petalCache in petals)
        {
            // Bounds, separator and arc cells all collapse to PETAL_INDIVIDUAL, so those cell
            // kinds share one prefab pool.
            SegmentLaneCell.eType petalType = GetPetalType(petalCache);
            petal = GetPetalFromCellType(petalType);

            // A null petal means neither the requested type nor the default type has paths
            // configured; that cell is skipped.
            if (petal != null)
            {
                petal.Initialize(petalType);

                Vector3 laneOffset = Vector3.zero;
                laneOffset.x = GetLaneOffset(petalCache.LaneIndex);
                laneOffset.y = petalCache.HeightOffset;

                // The floored lane index selects the per-lane height; lanes past the end of the
                // array get no extra height instead of throwing.
                laneOffset.y += (petalCache.LaneIndexFloored < laneHeightOffsets.Length) ? laneHeightOffsets[petalCache.LaneIndexFloored] : 0f;
                
                petal.Reposition(position, lookAt, laneOffset);
            }
        }
    }

	/// <summary>
	/// Spawns a single petal at a specific position with the specified petalType.
	/// </summary>
	/// <param name="position">World position.</param>
	/// <param name="petalType">Petal type.</param>
    public void SpawnPetal(Vector3 position, SegmentLaneCell.eType petalType)
    {
        // Fix type.
        petalType = GetPetalType(petalType);

        // Get petal.
        Petal petal = GetPetalFromCellType(petalType);

        if (petal != null)
        {
            // Reposition.
            petal.Initialize(petalType);
            // A zero look-at with no lane offset places the petal exactly at the given world
            // position.
            petal.Reposition(position, Vector3.zero);
        }
    }

	/// <summary>
	/// Spawns a single row of petals.
	/// </summary>
	/// <param name="position">World position.</param>
	/// <param name="laneHeights">Lane heights.</param>
	/// <param name="petalType">Petal type.</param>
    public void SpawnPetalRow(Vector3 position, float[] laneHeights, SegmentLaneCell.eType petalType)
    {
        // Fix type.
        petalType = GetPetalType(petalType);

        // The row is fixed at three lanes, indices 0 to 2, whatever the length of laneHeights.
        for (int laneIdx = 0; laneIdx < 3; ++laneIdx)
        {
            // Get petal.
            Petal petal = GetPetalFromCellType(petalType);

            if (petal != null)
            {
                // Reposition.
                petal.Initialize(petalType);

                Vector3 laneOffset = Vector3.zero;
                laneOffset.x = GetLaneOffset(laneIdx);
                // Missing lane heights default to 0, so a shorter array only flattens the lanes it
                // does not cover.
                laneOffset.y = (laneIdx < laneHeights.Length) ? laneHeights[laneIdx] : 0f;

                petal.Reposition(position, Vector3.zero, laneOffset);

                // Particle effects.
                petal.PlayParticleBurst();
            }
        }
    }

	/// <summary>
	/// Spawns and replaces a petal.
	/// </summary>
	/// <param name="obstacle">Obstacle reference.</param>
	/// <param name="petalType">Petal type.</param>
    public void SpawnReplacePetal(LethalObstacle obstacle, SegmentLaneCell.eType petalType)
    {
        // Fix type.
        petalType = GetPetalType(petalType);

        // Reposition petals
        int centerLane = Mathf.FloorToInt(obstacle.Data.NbLanes / 2f);
        // Fills the obstacle's full grid of rows by lanes with petals, each copying the obstacle's
        // rotation.
        Petal petal = null;

        // Only z is rewritten inside the loop; x and y stay at the obstacle's world position.
        Vector3 pos = obstacle.transform.position;
        // The obstacle item's local height is kept so that replacement petals sit at the same
        // height as the obstacle they replace.
        Vector3 originalPos = new Vector3(0f, obstacle.ItemTransform.localPosition.y, 0f);

        for (int y = 0; y < obstacle.Data.NbRows; y++)
        {
            for (int x = 0; x < obstacle.Data.NbLanes; x++)
            {
                // Unlike the other spawn methods, this result is used without a null check, so the
                // type or the default type must have paths.
                petal = GetPetalFromCellType(petalType);
                petal.Initialize(petalType);

                // Rows are spaced 3 units apart and centred on the obstacle; with 3 rows the
                // offsets are -3, 0 and +3.
                pos.z = obstacle.transform.position.z - (1.5f * (obstacle.Data.NbRows - 1)) + (3f * y);
                petal.transform.position = pos;

                // The centre lane is the floor of NbLanes / 2; with 3 lanes that is lane 1, and
                // with 4 lanes it is lane 2.
                if (x == centerLane)
                {
                    // Middle lane load the petal which has been rotated to face the player without rotation
                    petal.transform.position += obstacle.PetalOffset;
                }
                petal.transform.rotation = obstacle.transform.rotation;


                // Lanes are spaced 2.6 units apart and centred on LaneOffset; with 3 lanes the
                // offsets are -2.6, 0 and +2.6 from it.
                originalPos.x = obstacle.LaneOffset - (1.3f * (obstacle.Data.NbLanes - 1)) + (2.6f * x);

                petal.Reposition(originalPos);
                // Picks up every leaf under the petal, not only the configured leaf containers, so
                // that this layout's leaves also get idle updates.
                petal.AddPetalsToList();

                // Particle effects.
                petal.PlayParticleBurst();
            }
        }
    }

	/// <summary>
	/// Updates the path item.
	/// </summary>
	/// <param name="pathItem">Path item.</param>
    protected override void UpdatePathItem(PathItem pathItem)
    {
        // Base update runs first, so the leaf idle animation happens after whatever the base class
        // does to the item that frame.
        base.UpdatePathItem(pathItem);

        if (pathItem is Petal)
        {
            (pathItem as Petal).PetalLeafsIdleUpdate();
        }
    }

    /// <summary>
    /// Gets the type of the petal.
    /// </summary>
    /// <returns>The petal type.</returns>
    /// <param name="cellCache">Cell cache.</param>
    private SegmentLaneCell.eType GetPetalType(PetalCellCache cellCache)
    {
        return GetPetalType(cellCache.Cell.CellType);
    }

    /// <summary>
    /// Gets the type of the petal.
    /// </summary>
    /// <returns>The petal type.</returns>
    /// <param name="cellType">Cell type.</param>
    private SegmentLaneCell.eType GetPetalType(SegmentLaneCell.eType cellType)
    {
        // Types not in the individual list, such as groups, are returned unchanged and need their
        // own entry in the map.
        if (INDIVIDUAL_PETAL_TYPES.Contains(cellType))
        {
            return SegmentLaneCell.eType.PETAL_INDIVIDUAL;
        }

        return cellType;
    }

    /// <summary>
    /// Gets the petal from cell type.
    /// </summary>
    /// <returns>The petal from cell type.</returns>
    /// <param name="petalType">Petal type.</param>
    private Petal GetPetalFromCellType(SegmentLaneCell.eType petalType)
    {
        // An unknown type falls back to the default type's paths rather than failing.
        if (m_PetalTypeToPath.ContainsKey(petalType))
        {
            // cast is valid only if getting via fetch path item from the whole list of paths.
            return FetchPathItem(m_PetalTypeToPath[petalType][UnityEngine.Random.Range(0, m_PetalTypeToPath[petalType].Count)]) as Petal;
        }

        if (m_PetalTypeToPath.ContainsKey(m_DefaultPetalPathType))
        {
            // cast is valid only if getting via fetch path item from the whole list of paths.
            return FetchPathItem(m_PetalTypeToPath[m_DefaultPetalPathType][UnityEngine.Random.Range(0, m_PetalTypeToPath[m_DefaultPetalPathType].Count)]) as Petal;
        }

        // Null is returned only when neither the requested type nor the default type has an entry.
        return null;
    }
}
