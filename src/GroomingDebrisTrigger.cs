/*
 * Holds a debris particle system ready on the hair. Initialize emits a random burst within
 * m_EmissionRange, slows the simulation to 0.01 speed and pauses it. Until Trigger runs, either
 * from a trigger-enter event or from a direct call, the owner can move the system with SetPosition
 * and pause or play it; Trigger restores normal speed and locks both out. Initialize must run
 * before Trigger, which writes the cached main module.
 */
using JalriZa.Extensions;
using UnityEngine;

/// <summary>
/// Grooming debris trigger.
/// 
/// This can be applied to vertex particles that get generated from the Cloth positions
/// or static particles that will sit on their own position on the cloth.
/// </summary>
public class GroomingDebrisTrigger : MonoBehaviour
{
    private const float SIM_SPEED_NORMAL = 1.0f;
    private const float SIM_SPEED_STOPPED = 0.01f;

    private ParticleSystem m_ParticleSystem;
    protected ParticleSystem System
    {
        get
        {
            if (m_ParticleSystem == null)
            {
                m_ParticleSystem = GetComponent<ParticleSystem>();
            }
            return m_ParticleSystem;
        }
    }
    /// <summary>
    /// Cached in Initialize; because MainModule is a struct view of the system, writing
    /// simulationSpeed through it changes the particle system itself.
    /// </summary>
    ParticleSystem.MainModule m_Main;

    [SerializeField] private MinMaxInt m_EmissionRange = new MinMaxInt();
    private bool m_IsTriggered = false;

    private void OnParticleTrigger()
    {
        // Only the first entering particle triggers; later enter events are ignored.
        if (!m_IsTriggered && System.GetSafeTriggerParticlesSize(ParticleSystemTriggerEventType.Enter) > 0)
        {   
            Trigger();
        }
    }

    public void RandomizeSeed()
    {
        // Draws from 0 up to int.MaxValue - 1, so the cast to uint never wraps.
        System.randomSeed = (uint)UnityEngine.Random.Range(0, int.MaxValue);
    }

    public void Initialize()
    {
        m_Main = System.main;
        m_Main.simulationSpeed = SIM_SPEED_STOPPED;

        System.Emit(m_EmissionRange.GetRandomValue());

        m_IsTriggered = false;
        Pause(true);
    }

    public void SetPosition(Vector3 localPosition)
    {
        if(!m_IsTriggered)
        {
            transform.localPosition = localPosition;
        }
    }

    public void Pause(bool isPaused)
    {
        if(!m_IsTriggered)
        {
            if(isPaused)
            {
                System.Pause();
            }
            else
            {
                System.Play();
            }
        }
    }

    public void Trigger()
    {
        m_Main.simulationSpeed = SIM_SPEED_NORMAL;
        m_IsTriggered = true;
    }
}
