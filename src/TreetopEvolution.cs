using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The treetop's look follows the progression state (from bleak to sunny as rewards are earned).
/// A state reached since the treetop was initialized is played as an evolution, told to the
/// observers (the treetop's voiceovers) with the stage it grows from.
/// </summary>
public class TreetopEvolution : Subject
{
    private const string SHOWN_STATE_KEY = "TreetopShownProgressionState";

    /// <summary>
    /// One look per progression state, in order.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_StateLooks = new List<GameObject>();

    [SerializeField]
    private ParticleSystem m_EvolutionParticles;

    [SerializeField]
    private float m_EvolutionTime = 2f;

    private int m_ProgressionState;

    /// <summary>
    /// The state the treetop shows.
    /// </summary>
    public int ProgressionState
    {
        get { return m_ProgressionState; }
    }

    public bool HasEvolution
    {
        get { return AchievementManager.Instance.GetProgressionState() > m_ProgressionState; }
    }

    public void Initialize()
    {
        int reached = AchievementManager.Instance.GetProgressionState();

        // In a payoff the treetop first shows the state it last showed, so a state reached in the run evolves.
        m_ProgressionState = PayoffController.IsInPayoff ? Mathf.Min(SaveManager.Instance.Load(SHOWN_STATE_KEY, reached), reached) : reached;
        ShowState(m_ProgressionState);
    }

    /// <summary>
    /// Plays the change to the state reached, then calls onDone.
    /// </summary>
    public void StartEvolution(Action onDone)
    {
        StartCoroutine(Evolve(onDone));
    }

    private IEnumerator Evolve(Action onDone)
    {
        NotifyObservers(VoiceoverEventHandler.BuildParameters("TreetopEvolutionStarted", m_ProgressionState));

        if (m_EvolutionParticles != null)
        {
            m_EvolutionParticles.Play();
        }

        yield return new WaitForSeconds(m_EvolutionTime * 0.5f);

        m_ProgressionState = AchievementManager.Instance.GetProgressionState();
        ShowState(m_ProgressionState);

        yield return new WaitForSeconds(m_EvolutionTime * 0.5f);

        if (onDone != null)
        {
            onDone();
        }
    }

    private void ShowState(int progressionState)
    {
        SaveManager.Instance.Save(SHOWN_STATE_KEY, progressionState);

        for (int i = 0; i < m_StateLooks.Count; i++)
        {
            if (m_StateLooks[i] != null)
            {
                // States past the last look keep the last one.
                m_StateLooks[i].SetActive(i == Mathf.Min(progressionState, m_StateLooks.Count - 1));
            }
        }
    }
}
