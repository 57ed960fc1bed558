/*
 * Shows in-game trophy banners one after another. Each queued trophy takes a banner from a pool of
 * clones of the original banner, and a flag tracks whether one is on screen. When a banner
 * finishes it calls ShowNextBanner, which returns it to the pool and shows the next queued one, or
 * marks the manager idle.
 */
using System.Collections.Generic;
using TrophySystem;
using UnityEngine;

/// <summary>
/// Handle trophies notifications 
/// and display banners one at a time.
/// </summary>
public class TrophyNotificationManager
{
    #region Internal references
    private InGameTrophyBanner m_OriginalObject = null;
    private TelraTia.Patterns.Pooling.Generic.Pool<InGameTrophyBanner> m_BannerPool = null;
    private Queue<InGameTrophyBanner> m_BannerQueue = new Queue<InGameTrophyBanner>();
    /// <summary>
    /// True when no banner is showing; a new queue entry then starts display at once.
    /// </summary>
    private bool m_IsFreeToShowNext = true;
    #endregion

    #region Code
    #region Life cycle
    public TrophyNotificationManager(InGameTrophyBanner originalBanner)
    {
        m_OriginalObject = originalBanner;
        // The pool makes banners with CreateBanner and places them with OnBannerCreated; the last
        // two callbacks are null.
        m_BannerPool = new TelraTia.Patterns.Pooling.Generic.Pool<InGameTrophyBanner>(CreateBanner, OnBannerCreated, null, null);
    }

    public void QueueBanner(Trophy trophy)
    {
        InGameTrophyBanner banner = m_BannerPool.Get();
        banner.Initialize(trophy);

        m_BannerQueue.Enqueue(banner);
        if (m_IsFreeToShowNext)
        {
            // Passing null means there is no finished banner to release.
            ShowNextBanner(null);
        }
    }

    /// <summary>
    /// An empty list queues nothing; the call to ShowNextBanner then just leaves the manager idle.
    /// </summary>
    public void QueueBanner(List<Trophy> trophies)
    {
        InGameTrophyBanner banner = null;

        for (int i = 0; i < trophies.Count; ++i)
        {
            banner = m_BannerPool.Get();
            banner.Initialize(trophies[i]);

            m_BannerQueue.Enqueue(banner);
        }

        if (m_IsFreeToShowNext)
        {
            ShowNextBanner(null);
        }
    }
    #endregion

    #region Utils
    #region Pool
    private InGameTrophyBanner CreateBanner()
    {
        return Object.Instantiate<InGameTrophyBanner>(m_OriginalObject);
    }

    /// <summary>
    /// Copies the original's parent and local transform onto a clone and activates it, so every
    /// pooled banner appears where the original sits.
    /// </summary>
    private void OnBannerCreated(InGameTrophyBanner banner)
    {
        // Position it properly.
        banner.transform.parent = m_OriginalObject.transform.parent;
        banner.transform.localPosition = m_OriginalObject.transform.localPosition;
        banner.transform.localEulerAngles = m_OriginalObject.transform.localEulerAngles;
        banner.transform.localScale = m_OriginalObject.transform.localScale;
        banner.gameObject.SetActive(true);
    }
    #endregion

    private void ShowNextBanner(InGameTrophyBanner trophyBanner)
    {
        if (trophyBanner != null)
        {
            m_BannerPool.Release(trophyBanner);
        }
        if (m_BannerQueue.Count > 0)
        {
            InGameTrophyBanner banner = m_BannerQueue.Dequeue();
            // ShowNextBanner is handed over as the completion callback, chaining the queue.
            banner.Show(ShowNextBanner);
            m_IsFreeToShowNext = false;
        }
        else
        {
            m_IsFreeToShowNext = true;
        }
    }
    #endregion
    #endregion
}
