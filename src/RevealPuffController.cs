/*
 * Plays every child particle system, inactive ones included, as one effect and reports two
 * moments. TriggerEvent fires m_TimeToTriggerEvent seconds after Play, and OnSystemDone fires
 * after the longest non-looping duration. Awake builds the timers, and Update advances them only
 * while PauseManager is not paused. OnPause and OnResume pause or replay only the systems in the
 * matching state.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class RevealPuffController : MonoBehaviour, IPausable
{
    [SerializeField]
    float m_TimeToTriggerEvent;
    List<ParticleSystem> m_ParticleSystems = null;

    Timer m_EventTimer;

    public event Action<RevealPuffController> TriggerEvent
    {
        add
        {
            m_TriggerEvent += value;
        }

        remove
        {
            m_TriggerEvent -= value;
        }
    }

    public event Action<RevealPuffController> OnSystemDone
    {
        add
        {
            m_OnSystemDone += value;
        }

        remove
        {
            m_OnSystemDone -= value;
        }
    }

    Action<RevealPuffController> m_TriggerEvent;
    
    Timer m_SystemTimer;

    Action<RevealPuffController> m_OnSystemDone;

    private List<ParticleSystem> ParticleSystems
    {
        get
        {
            if( m_ParticleSystems == null )
            {
                // The list is built once on first use, so systems added later are never included.
                m_ParticleSystems = new List<ParticleSystem>( GetComponentsInChildren<ParticleSystem>( true ) );
            }

            return m_ParticleSystems;
        }
    }

    private void Awake()
    {
        // Looping systems are skipped; if every system loops or there are none, maxDuration stays
        // 0 and no OnSystemDone timer is created.
        float maxDuration = 0.0f;

        for( int i = 0; i < ParticleSystems.Count; i++ )
        {
            if( !ParticleSystems[ i ].main.loop )
            {
                maxDuration = Mathf.Max( maxDuration, ParticleSystems[ i ].main.duration );
            }
        }

        if( maxDuration > 0.0f )
        {
            m_SystemTimer = new Timer( maxDuration );
            m_SystemTimer.m_OnDone += OnSystemTimerDone;
        }

        if( m_TimeToTriggerEvent > 0.0f )
        {
            // The trigger must fall strictly inside the duration. For example, non-looping
            // durations of 1.5 and 3 give 3, so a trigger at 2 works, but one at 3 or 4 only logs
            // a warning and never fires.
            if( m_TimeToTriggerEvent < maxDuration )
            {
                m_EventTimer = new Timer( m_TimeToTriggerEvent );
                m_EventTimer.m_OnDone += OnEventTimerDone;
            }
            else
            {
                Debug.LogWarning( "Cannot trigger event on system; trigger time is not within range of particle system max duration." );
            }
        }
    }

    private void Update()
    {
        // The timers freeze while paused, keeping the callbacks in step with the paused particles.
        if( PauseManager.Instance.IsPaused )
        {
            return;
        }

        if( m_EventTimer != null )
        {
            m_EventTimer.Update();
        }

        if( m_SystemTimer != null )
        {
            m_SystemTimer.Update();
        }
    }

    public void Play()
    {
        for( int i = 0; i < ParticleSystems.Count; i++ )
        {
            ParticleSystems[ i ].Play();
        }

        // Play restarts both timers, while Stop halts only the particles and leaves any running
        // timer going.
        if( m_EventTimer != null )
        {
            m_EventTimer.Start();
        }

        if( m_SystemTimer != null )
        {
            m_SystemTimer.Start();
        }
    }

    public void Stop()
    {
        for( int i = 0; i < ParticleSystems.Count; i++ )
        {
            ParticleSystems[ i ].Stop();
        }
    }

    public void OnPause()
    {
        for( int i = 0; i < ParticleSystems.Count; i++ )
        {
            if( ParticleSystems[ i ].isPlaying )
            {
                ParticleSystems[ i ].Pause();
            }
        }
    }

    public void OnResume()
    {
        for( int i = 0; i < ParticleSystems.Count; i++ )
        {
            // Only paused systems resume, so stopped or never-played ones stay idle.
            if( ParticleSystems[ i ].isPaused )
            {
                ParticleSystems[ i ].Play();
            }
        }
    }

    private void OnEventTimerDone()
    {
        if( m_TriggerEvent != null )
        {
            m_TriggerEvent( this );
        }
    }

    private void OnSystemTimerDone()
    {
        if( m_OnSystemDone != null )
        {
            m_OnSystemDone( this );
        }
    }
}
