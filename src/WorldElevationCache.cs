using System.Collections.Generic;
using TelraTia.Audio;
using UnityEngine;

/// <summary>
/// Records at most one elevation offset per row and marks the segment as having dropoffs or
/// hillslides.
/// </summary>
public class WorldElevationCache : SegmentComponentCache {
    public const float MAX_ELEVATION_PER_CELL = 3.0f;

    /// <summary>
    /// The limit for how steep the ascent or descent between two cells can be as a ratio of maximum allowed elevation change.
    /// A perfectly flat path would have a ratio of 0.0f.
    /// A path that changes by 1 full cell height of elevation each cell would have a ratio of 1.0f (not allowed).
    /// The maximum ratio allowed is 0.96f.
    /// A path with no elevation change would of course have a max ratio of 0.0f.
    /// A path with a single cell elevation change would have a ratio of 0.33f.
    /// A path with a double cell elevation change would have a ratio of 0.66f.
    /// A path with a triple cell elevation change would of course be 1.0f -- not allowed.
    /// </summary>
    private const float MAX_ELEVATION_RATIO = 0.96f;

    /// <summary>
    /// How steep each cell can change in elevation as a ratio of cell length, when
    /// cell length is 1.0.
    /// </summary>
    public const float MAX_TAN_INCLINE = 0.96f;

    private bool m_HasElevationChange = false;
    private Dictionary<int, float> m_ElevationOffsets = new Dictionary<int, float>();

    #region Initialization

    public WorldElevationCache(Segment segment) {
        Initialize(segment);
    }

    #endregion

    #region SegmentComponentCache

    public override void OnSegmentRowStarted(int rowIndex) {
        base.OnSegmentRowStarted(rowIndex);

        // The one-change-per-row rule is checked per row, so the flag resets at the start of each
        // row.
        m_HasElevationChange = false;
    }

    public override void ParseSegmentLaneCell(SegmentLaneCell cell) {
        if (cell.CellType == SegmentLaneCell.eType.ELEVATION) {
            if (m_HasElevationChange) {
                m_ValidationInfo.AddError("Multiple elevation changes defined in row " + m_CurrRowIndex + " of " + m_Segment.SegmentId);
            } else {

                float offset = cell.GetElevation();
                if (offset != 0.0f) {
                    // An offset of -3 or above, rising offsets included, counts as a hillslide; only
                    // drops steeper than -3 count as dropoffs.
                    if (offset >= -MAX_ELEVATION_PER_CELL) {
                        m_Segment.HasHillslides = true;
                    } else {
                        m_Segment.HasDropoffs = true;
                    }
                }

                // Safe from a duplicate-key throw only while rows are not parsed twice without
                // Initialize clearing the dictionary.
                m_ElevationOffsets.Add(m_CurrRowIndex, offset);
                m_HasElevationChange = true;
            }
        }
    }

    public float GetElevationOffsetForRow(int rowIndex) {
        if (m_ElevationOffsets.ContainsKey(rowIndex)) {
            return m_ElevationOffsets[rowIndex];
        }
        return 0;
    }

    protected override void Initialize(Segment segment) {
        base.Initialize(segment);

        m_ElevationOffsets.Clear();
    }

    #endregion
}
