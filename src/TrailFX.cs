/*
 * Plays the child particle systems one by one: StartSequence gathers them and resets the clock,
 * Update advances the clock, and PlayDueSteps activates and plays each step whose time has come.
 */
using UnityEngine;

/// <summary>
/// A trail of particles drawn along a branch: StartSequence plays its particle systems one after
/// the other, m_StepDelay apart; PauseParticles freezes them.
/// </summary>
public class TrailFX : MonoBehaviour
{
    [SerializeField] private float m_StepDelay = 0.2f;

    private ParticleSystem[] m_Particles = new ParticleSystem[0];
    /// <summary>
    /// Index of the next system to play; -1 means no sequence is running.
    /// </summary>
    private int m_NextStep = -1;
    private float m_Time;

    public void StartSequence()
    {
        m_Particles = GetComponentsInChildren<ParticleSystem>(true);
        m_NextStep = 0;
        m_Time = 0f;
        PlayDueSteps();
    }

    public void PauseParticles()
    {
        m_NextStep = -1;

        foreach (ParticleSystem particles in m_Particles)
        {
            if (particles != null)
            {
                particles.Pause();
            }
        }
    }

    private void Update()
    {
        if (m_NextStep >= 0)
        {
            m_Time += Time.deltaTime;
            PlayDueSteps();
        }
    }

    private void PlayDueSteps()
    {
        // Plays every step that is already due, so one long frame can start several: with 0.2 s
        // steps and 0.45 s elapsed, steps 0 to 2 play and step 3 waits for 0.6 s.
        while (m_NextStep >= 0 && m_NextStep < m_Particles.Length && m_Time >= m_NextStep * m_StepDelay)
        {
            if (m_Particles[m_NextStep] != null)
            {
                m_Particles[m_NextStep].gameObject.SetActive(true);
                m_Particles[m_NextStep].Play(false);
            }

            m_NextStep++;
        }

        if (m_NextStep >= m_Particles.Length)
        {
            m_NextStep = -1;
        }
    }
}
