/*
 * Spawns ember pickups from pooled prefabs at track positions, choosing a small or large prefab
 * for each lane cell and offsetting it by lane and height. Lane cell types in the individual ember
 * list all collapse to the plain ember type, which selects the small prefab; any other type
 * selects the large one. Start subscribes to the hidden-ember event and OnDestroy unsubscribes.
 * GenerateHiddenEmber reads the payload lethal obstacles fire with that event: a world position,
 * then a look-at point.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generate embers on the track
/// </summary>
public class EmberGenerator : PathItemGenerator
{
    public const string EMBER_PATH = "Ember";
    public const string LARGE_EMBER_PATH = "EmberLarge";

    /*
     * There are individual types in the lanes to test specific scenarios, but both should use the 
     * same EmberPrefab
     */
    private static readonly List<SegmentLaneCell.eType> INDIVIDUAL_EMBER_TYPES = new List<SegmentLaneCell.eType>()
    {
        SegmentLaneCell.eType.EMBER,
        SegmentLaneCell.eType.EMBER_PATH_ARC,
        SegmentLaneCell.eType.EMBER_PATH_BOUNDS,
        SegmentLaneCell.eType.EMBER_PATH_SEPARATOR,
    };

    /// <summary>
    /// Builds a new list on each access, holding the small prefab path and then the large one.
    /// </summary>
    public List<string> AllEmberPaths
    {
        get
        {
            List<string> ret = new List<string>();
            ret.Add(EMBER_PATH);
            ret.Add(LARGE_EMBER_PATH);
            return ret;
        }
    }

    protected override void Start()
    {
        base.Start();
        GameEvents.Register(GameEvent.GenerateHiddenEmber, this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.Unregister(GameEvent.GenerateHiddenEmber, this);
    }

    public void Initialize()
    {
        // Pre-pools only one small ember; nothing here pre-pools the large prefab.
        PrePool(EMBER_PATH, 1);
    }

    /// <summary>
    /// Places one ember for each cache entry around the shared position. An entry whose fetched
    /// item is not an Ember is skipped. The sideways offset comes from the lane index, and the
    /// height from the cell's own offset plus the offset for its floored lane.
    /// </summary>
    public void SpawnEmber(Vector3 position, Vector3 lookAt, IList<EmberCellCache> embers, float[] laneHeightOffsets)
    {
        Ember ember = null;

        foreach (EmberCellCache emberCache in embers)
        {
            SegmentLaneCell.eType emberType = GetEmberType(emberCache);
            if (emberType == SegmentLaneCell.eType.EMBER)
            {
                ember = FetchPathItem(EMBER_PATH) as Ember;
            }
            else
            {
                ember = FetchPathItem(LARGE_EMBER_PATH) as Ember;
            }

            if (ember != null)
            {
                ember.Initialize(emberType);

                Vector3 laneOffset = Vector3.zero;
                laneOffset.x = GetLaneOffset(emberCache.LaneIndex);
                laneOffset.y = emberCache.HeightOffset;
                // Lanes past the end of the array get no extra height: with three offsets, a
                // floored lane of 3 adds 0.
                laneOffset.y += emberCache.LaneIndexFloored < laneHeightOffsets.Length
                                ? laneHeightOffsets[emberCache.LaneIndexFloored] : 0f;

                ember.Reposition(position, lookAt, laneOffset);
            }
        }
    }

    /// <summary>
    /// Spawns one ember in each of lanes 0, 1 and 2, all of the same type, with no look-at point
    /// and their VFX started. Missing lane heights default to 0.
    /// </summary>
    public void SpawnEmberRow(Vector3 position, float[] laneHeights, SegmentLaneCell.eType emberType)
    {
        Ember ember = null;
        emberType = GetEmberType(emberType);

        for(int lane = 0; lane < 3; ++lane)
        {
            if (emberType == SegmentLaneCell.eType.EMBER)
            {
                ember = FetchPathItem(EMBER_PATH) as Ember;
            }
            else
            {
                ember = FetchPathItem(LARGE_EMBER_PATH) as Ember;
            }

            if (ember != null)
            {
                ember.Initialize(emberType);

                Vector3 laneOffset = Vector3.zero;
                laneOffset.x = GetLaneOffset(lane);
                laneOffset.y = lane < laneHeights.Length ? laneHeights[lane] : 0f;

                ember.Reposition(position, Vector3.zero, laneOffset);
                ember.PlayVFX();
            }
        }
    }

    /// <summary>
    ///	ERROR PREVENTION
    /// If the emberCache isn't the right type, make it to one anyways
    /// </summary>
    private SegmentLaneCell.eType GetEmberType(EmberCellCache cellCache)
    {
        return GetEmberType(cellCache.Cell.CellType);
    }

    /// <summary>
    /// Example: EMBER_PATH_ARC returns EMBER. A type outside the list is returned unchanged and
    /// later selects the large prefab.
    /// </summary>
    private SegmentLaneCell.eType GetEmberType(SegmentLaneCell.eType cellType)
    {
        if (INDIVIDUAL_EMBER_TYPES.Contains(cellType))
        {
            return SegmentLaneCell.eType.EMBER;
        }
        return cellType;
    }

    /// <summary>
    /// Generates a temporary ember when a hidden ember event is fired
    /// 0 - world position
    /// 1 - looks at point
    /// </summary>
    private void GenerateHiddenEmber(object sender, params object[] args)
    {
        // Needs at least the position and look-at entries; a shorter payload spawns nothing.
        if (args.Length > 1)
        {
            Ember ember = FetchPathItem(EMBER_PATH) as Ember;
            if (ember != null)
            {
                ember.Initialize(SegmentLaneCell.eType.EMBER);
                ember.Reposition((Vector3)args[0], (Vector3)args[1]);
            }
        }
    }
}
