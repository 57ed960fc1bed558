using System.Collections.Generic;
using Cytera.MobileNetwork;
using UnityEngine;
using UnityEngine.UI;

using TrophySystem;
using JalriZa.Extensions;

/// <summary>
/// Trophy menu Debug view.
/// </summary>
public class TrophyMenuDebugView : View
{
    /// <summary>
    /// The prefab banner is cloned per trophy and then deactivated itself.
    /// </summary>
    [Header("Banner Setup")]
    [SerializeField] private TrophyDebugBanner              m_BaseTrophy            = null;     // Prefab to clone for the trophies.

    [Header("Scroller")]
    [SerializeField] private ScrollableView                 m_Scroller              = null;     // Parent view.
    [SerializeField] private BoxCollider                    m_ScrollableCollider    = null;     // Box Collider for the scroll view.
    [SerializeField] private Vector3                        m_TrophySize            = Vector3.one;
    [SerializeField] private Vector3                        m_FirstBannerPos        = Vector3.zero;

    #region Base Methods
    /// <summary>
    /// Standard Start callback.
    /// </summary>
    protected override void Start () 
	{
        base.Start();
	}
    #endregion Base Methods

    #region View Methods        
    /// <summary>
    /// Called when the view is loaded with the VIEW_LOADED event.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public override void OnViewLoaded(Dictionary<string,object> parameters)
    {
        base.OnViewLoaded(parameters);

        // Default to the current transform, unless scroller is specified.
        Transform parent = base.transform;
        if (m_Scroller != null)
        {
            // Banners go under the scrolling object so they move with the scroll.
            parent = m_Scroller.m_ScrollingObject.transform;
        }

        // Get the trophy list.
        List<Trophy> allTrophies = new List<Trophy>();
        // The same list is passed for all three outputs, so every category ends up in one list;
        // the order depends on how the manager fills them.
        TrophyManager.Instance.PopulateTrophyLists( ref allTrophies, ref allTrophies, ref allTrophies );

        // Generate the banners.
        TrophyDebugBanner banner = null;
        Vector3 bannerPosition = m_FirstBannerPos;
        for (int i = 0; i < allTrophies.Count; ++i)
        {
            banner = Instantiate(m_BaseTrophy);
            banner.transform.parent         = parent;
            banner.transform.localPosition  = bannerPosition;
            banner.Initialize(allTrophies[i]);

            // Banners stack downward, one trophy height apart, from the first position.
            bannerPosition.y -= m_TrophySize.y;
        }

        // Disable the original trophy.
        m_BaseTrophy.gameObject.SetActive(false);

        // Update the collider size for scrolling purposes.
        UpdateScroller(allTrophies.Count);
    }
    #endregion View Methods

    /// <summary>
    /// Method used to update the scroller information so we can make it scrollable.
    /// </summary>
    /// <param name="nbScrollables">
    /// Number of scrollable items expected on the panel.
    /// This will be used to update the scroller box size info so we can limit
    /// scrolling to the area of the panel.
    /// </param>
    private void UpdateScroller(int nbScrollables)
    {
        // Only set if possible.
        if (m_ScrollableCollider != null)
        {
            // Setup data.
            Vector3 size        = m_ScrollableCollider.size;
            size.x              = m_TrophySize.x;
            // The collider covers every banner, e.g. 10 trophies of height 2 give a height of 20.
            size.y              = m_TrophySize.y * nbScrollables;

            // Set up data.
            m_ScrollableCollider.size = size;
            // The centre sits half the height below the top so the box extends down from the first
            // banner.
            m_ScrollableCollider.center = new Vector3(0, size.y * -0.5f, 0);
        }

        // Refresh the component so that the mobile compoents appear correctly.
        if( m_Scroller != null )
        {
            // Refresh runs after the collider resize so the scroller picks up the new bounds.
            m_Scroller.Refresh();
        }
   }
}
