/*
 * Shows a trophy banner through its UIPanel for a set time and reports back once it is hidden.
 * Show stores the callback and animates the panel in. The panel's animation-complete event then
 * starts the on-screen timer, and when the timer ends the panel is hidden. The next
 * animation-complete call, for the hidden state, runs the callback once and clears it. Update must
 * tick the timer for the hide to happen.
 */
using System;
using UnityEngine;

/// <summary>
/// Class for the in-game banner notifications for newly completed trophies.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class InGameTrophyBanner : TrophyBannerBase
{
    /// <summary>
    /// Returned as FormattedIconSpriteName, so it keeps its {0} placeholder for the caller to fill.
    /// </summary>
    private const string IN_GAME_ICON = "InGameAchievement_{0}";

    

    //---------------------------------------------------------------------------//
    // EVENTS
    //---------------------------------------------------------------------------//
    protected Action<InGameTrophyBanner> m_OnComplete = null;

    //---------------------------------------------------------------------------//
    // SERIALIZED DATA MEMBERS
    //---------------------------------------------------------------------------//
    [Header("Idle Time")]
    [SerializeField]
    protected float m_OnScreenTime = 1f;
    /// <summary>
    /// Ticked in Update and started for m_OnScreenTime on each show; when it ends, OnShown hides
    /// the panel.
    /// </summary>
    protected Timer m_OnScreenTimer = new Timer(0f);

    //---------------------------------------------------------------------------//
    // PROPERTIES
    //---------------------------------------------------------------------------//
    private UIPanel m_UIPanel = null;
    /// <summary>
    /// Cached on first access; RequireComponent makes sure the GameObject carries a UIPanel.
    /// </summary>
    protected UIPanel UIPanel
    {
        get
        {
            if (m_UIPanel == null)
            {
                m_UIPanel = GetComponent<UIPanel>();
            }
            return m_UIPanel;
        }
    }

    protected override string FormattedIconSpriteName
    {
        get { return IN_GAME_ICON; }
    }
    

    //---------------------------------------------------------------------------//
    // MONOBEHAVIOUR METHODS
    //---------------------------------------------------------------------------//
    protected void Awake()
    {
        // Each subscription made here is removed in OnDestroy.
        UIPanel.PanelAnimationComplete += OnAnimationComplete;
        m_OnScreenTimer.m_OnDone += OnShown;
    }

    protected void Update()
    {
        m_OnScreenTimer.Update();
    }

    protected void OnDestroy()
    {
        UIPanel.PanelAnimationComplete -= OnAnimationComplete;
        m_OnScreenTimer.m_OnDone -= OnShown;
    }

    //---------------------------------------------------------------------------//
    // PUBLIC INTERFACE
    //---------------------------------------------------------------------------//
    public void Show(Action<InGameTrophyBanner> onComplete)
    {
        // A second Show before the banner hides replaces the stored callback, so only the latest
        // one runs.
        m_OnComplete = onComplete;
        UIPanel.Show(true, true);
    }

    //---------------------------------------------------------------------------//
    // PRIVATE INTERFACE
    //---------------------------------------------------------------------------//
    protected void OnAnimationComplete(bool isHidden)
    {
        // If the panel is hiden, notify whoever listens that the banner is complete
        if (isHidden)
        {
            if (m_OnComplete != null)
            {
                // The callback is cleared after it runs so that a further hidden notification does
                // not call it twice.
                m_OnComplete(this);
                m_OnComplete = null;
            }
        }

        // Otherwise start timer on how long to keep it on screen
        else
        {
            m_OnScreenTimer.Start(m_OnScreenTime);
        }
    }

    protected void OnShown()
    {
        UIPanel.Hide(true, true);
    }
}
