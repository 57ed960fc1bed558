using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logic for handling the zooming of main levels during
/// transitions from one of the main level flows states to another
/// </summary>
public class MainMenuToLoadingZoom : MonoBehaviour
{
    [SerializeField] private ZoomableObject m_ZoomAnchor;
	[SerializeField] private Transform m_ComponentSearchAnchor;
    [SerializeField] private List<string> m_ComponentsToZoom;
	private Dictionary<Transform, Transform> m_OriginalComponentAnchors = new Dictionary<Transform, Transform>();

    /// <summary>
    /// Set the anchor and next level time and call the zoom function
    /// </summary>
    /// <param name="isLeavingMainMenu">If set to <c>true</c> is leaving main menu.</param>
    /// <param name="timeForZoom">The zoom time.</param>
    public void Zoom(bool isLeavingMainMenu, float timeForZoom)
    {
        // Must run before the zoom starts so the chosen components move together with the anchor.
        SetComponentsToZoomAnchor();

		m_ZoomAnchor.SetZoomTimes(timeForZoom);

        System.Action callback = null;

        GameObject callingObject = null;

        if (!isLeavingMainMenu)
        {
			// When returning to the main menu, the anchor snaps to its zoom values before zooming
			// back.
			m_ZoomAnchor.SnapToZoomValues(true);

            // Restore the original anchors once the zoom has completed
            callback = ResetComponentAnchors;
                    
            callingObject = this.gameObject;
        }

		m_ZoomAnchor.Zoom(isLeavingMainMenu, callback, callingObject);
    }

    /// <summary>
    /// Finds and switches the parent of the components marked for zooming to the zoom anchor
    /// </summary>
    private void SetComponentsToZoomAnchor()
    {
		// Cleared on each call. A component found twice across search strings would throw in Add.
		m_OriginalComponentAnchors.Clear();

		List<Transform> foundAnchors = new List<Transform>();
		
		foreach (string currentSearchStr in m_ComponentsToZoom)
		{
			if (!string.IsNullOrEmpty(currentSearchStr))
			{
				JalriZa.Extensions.TransformExtensions.FindAllTransformsContainingName(
					currentSearchStr, m_ComponentSearchAnchor, ref foundAnchors, true, false);
					
				if (foundAnchors != null && foundAnchors.Count > 0)
				{
					foreach (Transform found in foundAnchors)
					{
						// The original parent is stored before reparenting so
						// ResetComponentAnchors can restore it.
						m_OriginalComponentAnchors.Add(found, found.parent);
						
						found.parent = m_ZoomAnchor.GameObject.transform;
					}
				}
			}
		}
    }
	
    /// <summary>
    /// Goes through and resets the anchors of the components we had zoomed
    /// </summary>
    private void ResetComponentAnchors()
    {
        foreach (KeyValuePair<Transform, Transform> entry in m_OriginalComponentAnchors)
        {
            entry.Key.parent = entry.Value;
        }
    }
}
