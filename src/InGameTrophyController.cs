/*
 * Tracks which trophies become complete during a run and hands newly completed ones to a
 * TrophyNotificationManager for banners. Initialize must run first. It creates the manager,
 * subscribes to run-completion and statistics events, records each in-progress trophy's completion
 * ratio, seeds the displayed list with trophies already complete, and starts a repeating
 * two-second timer. UpdateTrophyProgress ticks that timer, and each time it ends, banners are
 * queued only if a statistics event arrived since the last check. GetDisplayedTrophies returns the
 * whole list at the end and can mark each trophy as earned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TrophySystem;

/// <summary>
/// Tracks trophy progress during a run and queues banners for newly completed trophies.
/// </summary>
public class InGameTrophyController : MonoBehaviour
{
    //---------------------------------------------------------------------------//
    // CONSTS
    //---------------------------------------------------------------------------//
    const float DELAY_TIMER = 2f;

    //---------------------------------------------------------------------------//
    // SERIALIZED DATA MEMBERS
    //---------------------------------------------------------------------------//
    [SerializeField]
    InGameTrophyBanner m_DefaultBanner;
    [Header("GameEvent Cleanup")]
    [SerializeField]
    List<PathItemGenerator> m_PathItemGenerators = new List<PathItemGenerator>();

    //---------------------------------------------------------------------------//
    // PROPERTIES
    //---------------------------------------------------------------------------//
    Timer m_DelayTimer = new Timer(0f);
    /// <summary>
    /// Null until Initialize creates it; OnTimerDone queues banners through it.
    /// </summary>
    TrophyNotificationManager m_BannerManager = null;
    /// <summary>
    /// Set by any statistics event and cleared once its new trophies are queued, so the check runs
    /// at most once per timer period.
    /// </summary>
    bool m_EventReceived = false;
    /// <summary>
    /// Holds every trophy already queued or counted, so that UpdateDisplayedTrophies does not hand
    /// one out twice.
    /// </summary>
    List<Trophy> m_DisplayedTrophies = new List<Trophy>();
    /// <summary>
    /// Maps each trophy id to its completion ratio at run start. Dictionary.Add throws if an id
    /// repeats, including when Initialize is called twice.
    /// </summary>
    Dictionary<string, float> m_InitialTrophyCompletion = new Dictionary<string, float>();
    public Dictionary<string, float> InitialTrophyCompletion
    {
        get { return m_InitialTrophyCompletion; }
    }

    //---------------------------------------------------------------------------//
    // MONOBEHAVIOUR METHODS
    //---------------------------------------------------------------------------//
    void OnDestroy()
    {
        GameEvents.Unregister(GameEvent.OnRunCompleted, this);
        GameStatistics.Instance.OnEventRegistered -= OnStatisticsUpdated;
        m_DelayTimer.m_OnDone -= OnTimerDone;
        // Reports a quit to the trophy manager unless the run ended in payoff, and only if its
        // instance still exists during teardown.
        if (!PayoffController.IsInPayoff && !TrophyManager.IsInstanceNull)
        {
            TrophyManager.Instance.OnRunQuit();
        }
    }

    //---------------------------------------------------------------------------//
    // PUBLIC INTERFACE
    //---------------------------------------------------------------------------//
    public void Initialize()
    {
        m_BannerManager = new TrophyNotificationManager(m_DefaultBanner);
        GameEvents.Register(GameEvent.OnRunCompleted, this);
        GameStatistics.Instance.OnEventRegistered += OnStatisticsUpdated;
        m_DelayTimer.m_OnDone += OnTimerDone;
        
        List<Trophy> inProgressTrophies = TrophyManager.Instance.GetEarnedTrophies(false);
        for(int iTrophy = 0; iTrophy < inProgressTrophies.Count; iTrophy++)
        {
            m_InitialTrophyCompletion.Add(inProgressTrophies[iTrophy].Id, inProgressTrophies[iTrophy].CompletionRatio);
        }

        // Trophies already completed before the run starts count as displayed
        m_DisplayedTrophies = TrophyManager.Instance.GetCompletedUnearnedTrophies();

        // Starts the repeating check; OnTimerDone restarts the timer each time it ends.
        m_DelayTimer.Start(DELAY_TIMER);
    }

    public void UpdateTrophyProgress()
    {
        m_DelayTimer.Update();
    }

    public IList<Trophy> GetDisplayedTrophies(bool markAsEarned = true)
    {
        // Forces pending despawn events before the final collection so that progress from them can
        // still count.
        SweepForMissingTrophies();
        UpdateDisplayedTrophies();
        if (markAsEarned)
        {
            // Marks every displayed trophy as earned, including those complete before the run, and
            // reports each to Telemetry; each call with true reports them all again.
            for (int iEarned = 0; iEarned < m_DisplayedTrophies.Count; iEarned++)
            {
                m_DisplayedTrophies[iEarned].IsEarned = true;
                Telemetry.Achievement_Triggered(m_DisplayedTrophies[iEarned].Id);
            }
        }
        // A read-only view over the live list, so it also shows trophies added later.
        return m_DisplayedTrophies.AsReadOnly();
    }

    //---------------------------------------------------------------------------//
    // PRIVATE INTERFACE
    //---------------------------------------------------------------------------//
    List<Trophy> UpdateDisplayedTrophies()
    {
        List<Trophy> newTrophies = TrophyManager.Instance.GetCompletedUnearnedTrophies();
        // Drops trophies already in the list; only the rest are appended and returned, so a trophy
        // shown once is not queued again.
        newTrophies.RemoveAll(x => { return m_DisplayedTrophies.Contains(x); });
        m_DisplayedTrophies.AddRange(newTrophies);
        return newTrophies;
    }
    void OnStatisticsUpdated()
    {
        m_EventReceived = true;
    }

    void OnTimerDone()
    {
        if (m_EventReceived)
        {
            List<Trophy> newTrophies = UpdateDisplayedTrophies();
            m_BannerManager.QueueBanner(newTrophies);
            m_EventReceived = false;
        }
        // Restarted whether or not anything was queued, which makes the check repeat every
        // DELAY_TIMER seconds until the run completes.
        m_DelayTimer.Start(DELAY_TIMER);
    }

    // Forces pending despawn events so that no trophy progress is missed
    void SweepForMissingTrophies()
    {
        foreach (PathItemGenerator generator in m_PathItemGenerators)
        {
            generator.ForceActiveItemDespawnEvents();
        }
    }

    void OnRunCompleted(System.Object sender, params object[] args)
    {
        // Ends the periodic banner checks for the rest of the run; GetDisplayedTrophies still
        // picks up any trophies completed after this.
        m_DelayTimer.Stop();
        m_DelayTimer.m_OnDone -= OnTimerDone;
    }
}
