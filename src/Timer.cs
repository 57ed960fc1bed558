using UnityEngine;

/// <summary>
/// Countdown driven by its owner's Update: m_OnUpdate is called on each running step and m_OnDone
/// once the time is spent. With IsHandlingPauseManager set it stands still while the game is paused.
/// </summary>
public class Timer
{
    public delegate void OnDone();
    public delegate void OnUpdate();

    public OnDone m_OnDone;
    public OnUpdate m_OnUpdate;

    private float m_TimeSpent;
    private bool m_IsStarted;
    private bool m_IsPaused;
    private bool m_IsDone;

    public Timer()
    {
    }

    public Timer(float startTime)
    {
        StartTime = startTime;
    }

    /// <summary>
    /// Length of the countdown, in seconds.
    /// </summary>
    public float StartTime { get; set; }

    public bool IsHandlingPauseManager { get; set; }

    public bool IsStarted
    {
        get { return m_IsStarted; }
    }

    public bool IsDone
    {
        get { return m_IsDone; }
    }

    public float TimeSpent
    {
        get { return m_TimeSpent; }
    }

    public float TimeLeft
    {
        get { return Mathf.Max(0f, StartTime - m_TimeSpent); }
    }

    /// <summary>
    /// Share of the time spent, from 0 to 1.
    /// </summary>
    public float Ratio
    {
        get { return StartTime > 0f ? Mathf.Clamp01(m_TimeSpent / StartTime) : (m_IsDone ? 1f : 0f); }
    }

    public void Start()
    {
        m_TimeSpent = 0f;
        m_IsDone = false;
        m_IsPaused = false;
        m_IsStarted = true;
    }

    public void Start(float startTime)
    {
        StartTime = startTime;
        Start();
    }

    public void Restart()
    {
        Start();
    }

    /// <summary>
    /// Stops the countdown without calling m_OnDone.
    /// </summary>
    public void Stop()
    {
        m_IsStarted = false;
        m_IsPaused = false;
    }

    /// <summary>
    /// Stops the countdown and forgets the time spent.
    /// </summary>
    public void Reset()
    {
        Stop();
        m_TimeSpent = 0f;
        m_IsDone = false;
    }

    public void Pause()
    {
        m_IsPaused = true;
    }

    public void Resume()
    {
        m_IsPaused = false;
    }

    public void Update()
    {
        if (!m_IsStarted || m_IsPaused || (IsHandlingPauseManager && PauseManager.Instance.IsPaused))
        {
            return;
        }

        m_TimeSpent = Mathf.Min(m_TimeSpent + Time.deltaTime, StartTime);

        if (m_OnUpdate != null)
        {
            m_OnUpdate();
        }

        // A callback may have stopped or restarted the timer.
        if (m_IsStarted && m_TimeSpent >= StartTime)
        {
            m_IsStarted = false;
            m_IsDone = true;

            if (m_OnDone != null)
            {
                m_OnDone();
            }
        }
    }
}
