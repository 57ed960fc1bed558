using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's pause flag. Pause and Resume tell the registered pausables (see PausableComponent);
/// scripts and timers that handle the pause stand still while IsPaused.
/// </summary>
public class PauseManager : SingletonComponent<PauseManager>
{

    private readonly List<IPausable> m_Pausables = new List<IPausable>();
    private bool m_IsPaused;

    public bool IsPaused
    {
        get { return m_IsPaused; }
    }

    /// <summary>
    /// Whether voiceovers pause with the game.
    /// </summary>
    public bool VOPausable { get; set; } = true;

    public void Pause()
    {
        if (m_IsPaused)
        {
            return;
        }

        m_IsPaused = true;

        foreach (IPausable pausable in LivePausables())
        {
            pausable.OnPause();
        }
    }

    public void Resume()
    {
        if (!m_IsPaused)
        {
            return;
        }

        m_IsPaused = false;

        foreach (IPausable pausable in LivePausables())
        {
            pausable.OnResume();
        }
    }

    public void Register(IPausable pausable)
    {
        if (pausable != null && !m_Pausables.Contains(pausable))
        {
            m_Pausables.Add(pausable);

            // Joining a paused game pauses at once, so its OnResume undoes it with the others.
            if (m_IsPaused)
            {
                pausable.OnPause();
            }
        }
    }

    public void Unregister(IPausable pausable)
    {
        m_Pausables.Remove(pausable);
    }

    /// <summary>
    /// The registered pausables, less the components destroyed without unregistering.
    /// </summary>
    private List<IPausable> LivePausables()
    {
        m_Pausables.RemoveAll(pausable => pausable is Object && (Object)pausable == null);
        return new List<IPausable>(m_Pausables);
    }
}
