using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steers particles to a target: those Emit sends from a position, and the burst its particle
/// system plays when Initialize starts a steering. Each particle arrives m_TravelTime after it
/// set off; the first to arrive calls onFirstParticleReached, and every arrival calls
/// onParticleReached.
/// </summary>
public class SteeredParticles : MonoBehaviour
{
    public delegate void ParticleReached(params object[] parameters);

    [SerializeField] private float m_TravelTime = 0.75f;

    private readonly List<float> m_Times = new List<float>();
    private Vector3 m_Target;
    private bool m_IsTargetLocal;
    private bool m_HasArrival;
    private ParticleReached m_OnFirstParticleReached;
    private ParticleReached m_OnParticleReached;
    private ParticleSystem m_ParticleSystem;

    /// <summary>
    /// Sets the target (in this object's space when isTargetLocal) and the callbacks. When the
    /// particle system is playing, or the caller waits for a first arrival, its burst is steered
    /// from here.
    /// </summary>
    public void Initialize(Vector3 target, bool isTargetLocal = false, ParticleReached onFirstParticleReached = null, ParticleReached onParticleReached = null)
    {
        m_Times.Clear();
        m_HasArrival = false;
        m_IsTargetLocal = isTargetLocal;
        m_OnFirstParticleReached = onFirstParticleReached;
        m_OnParticleReached = onParticleReached;
        SetTarget(target);

        if (onFirstParticleReached != null || (ParticleSystem != null && ParticleSystem.isPlaying))
        {
            AddParticles(1);
        }
    }

    public void SetTarget(Vector3 target)
    {
        m_Target = target;
    }

    /// <summary>
    /// Sends particles from a world position to the target.
    /// </summary>
    public void Emit(Vector3 position, int count = 1)
    {
        if (ParticleSystem != null)
        {
            ParticleSystem.transform.position = position;
            ParticleSystem.Emit(count);
        }

        AddParticles(count);
    }

    private ParticleSystem ParticleSystem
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

    private void AddParticles(int count)
    {
        for (int i = 0; i < count; i++)
        {
            m_Times.Add(0f);
        }
    }

    private void Update()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        for (int i = 0; i < m_Times.Count; i++)
        {
            m_Times[i] += Time.deltaTime;

            if (m_Times[i] >= m_TravelTime)
            {
                m_Times.RemoveAt(i);
                i--;
                OnArrival();
            }
        }
    }

    /// <summary>
    /// Where the target is in the world now.
    /// </summary>
    private Vector3 TargetPosition
    {
        get { return m_IsTargetLocal ? transform.TransformPoint(m_Target) : m_Target; }
    }

    private void OnArrival()
    {
        if (!m_HasArrival)
        {
            m_HasArrival = true;

            if (m_OnFirstParticleReached != null)
            {
                m_OnFirstParticleReached(TargetPosition);
            }
        }

        if (m_OnParticleReached != null)
        {
            m_OnParticleReached(TargetPosition);
        }
    }
}
