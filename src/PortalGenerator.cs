using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Portal generator.
/// </summary>
public class PortalGenerator : PathItemGenerator
{
    /// <summary>
    /// The portal item to instantiate.
    /// </summary>
    private const string PORTAL_OBJECT_NAME = "Portal";

	/// <summary>
	/// Initialize this instance.
	/// </summary>
    public void Initialize()
    {
        // Load portal path
        PrePool(PORTAL_OBJECT_NAME, 1);
    }

	/// <summary>
	/// Spawns a portal.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="deltaPosition">Delta position.</param>
	/// <param name="laneCellInfo">Lane cell info.</param>
    public void SpawnPortal(Vector3 position, Vector3 deltaPosition, Dictionary<KeyValuePair<int, int>, SegmentLaneCell> laneCellInfo)
    {
        // Portals are limited to 1 per platform, currently.
        if (!m_InUse.ContainsKey(PORTAL_OBJECT_NAME) || m_InUse[PORTAL_OBJECT_NAME].Count == 0)
        {
            // Mount data.
            if (laneCellInfo.Count > 0)
            {
                // Grab portal item.
                Portal portal = FetchPathItem(PORTAL_OBJECT_NAME) as Portal;

                // A portal spawns only when none is in use and the lane cell dictionary is not
                // empty; the cell contents themselves are not read.
                if (portal != null)
                {
                    // Reposition.
                    portal.Reposition(position, deltaPosition);
                }
            }
        }
    }
}
