/*
 * Scales the transform up and down around the scale captured in Awake, following a sine of a timer
 * that advances by frame time times speed and is mapped between the min and max scale on the
 * chosen axes. Update drives the pulse each frame unless the global pause (when handled) or the
 * local pause flag is set, and setting IsEnabled restarts the timer. CountedPulse runs the same
 * pulse and invokes a callback once the timer has covered the requested number of full sine
 * cycles.
 */
using System;
using UnityEngine;

public class Pulse : MonoBehaviour {
    //////////////////////////////////////////
    // Serialized Variables
    //////////////////////////////////////////

    [SerializeField] protected bool m_PlayOnAwake = false;
    [SerializeField] protected bool m_ResetScaleOnDisable = false;
    [SerializeField] protected float m_MinScale = 0.9f;
    [SerializeField] protected float m_MaxScale = 1.2f;
    [SerializeField] protected float m_Speed = 1.0f;

    [SerializeField] protected bool m_ScaleX = true;
    [SerializeField] protected bool m_ScaleY = true;
    [SerializeField] protected bool m_ScaleZ = true;
    [Header("Pause")][SerializeField] private bool m_HandlePauseManager = true;

    //////////////////////////////////////////
    // Variables
    //////////////////////////////////////////
    protected Vector3 m_OriginalScale = Vector3.zero;
    protected float m_Timer = 0;

    protected bool m_IsEnabled = false;
    protected bool m_IsPaused = false;

    private Action m_OnCyclesComplete;
    private bool m_IsCycling;
    private float m_CyclesStartTime;
    private float m_NumCycles;

    public virtual bool IsEnabled {
        get { return m_IsEnabled; }
        set {
            // Every enable restarts at timer 0, where the sine is 0 and the scale sits midway
            // between min and max before the first step.
            m_Timer = 0;
            m_IsEnabled = value;
            if( m_IsEnabled ) {
                UpdatePulse();
            }
            else if( m_ResetScaleOnDisable ) {
                transform.localScale = m_OriginalScale;
            }
        }
    }

    public bool IsPaused {
        get { return m_IsPaused; }
        set { m_IsPaused = value; }
    }

    public float Speed {
        get { return m_Speed; }
        set { m_Speed = value; }
    }

    //////////////////////////////////////////
    // MonoBehaviour
    //////////////////////////////////////////

    protected virtual void Awake() {
        m_OriginalScale = transform.localScale;
        IsEnabled = m_PlayOnAwake;
    }
    
    protected virtual void Update() {
        if( PauseManager.Instance.IsPaused && m_HandlePauseManager) {
            return;
        }
        
        if( m_IsEnabled && !m_IsPaused ) {
            UpdatePulse();
        }
    }

    public void CountedPulse(float cycles, Action onComplete = null ) {
        m_NumCycles = cycles;
        // A start time of zero matches the timer reset that setting IsEnabled performs just below,
        // so cycles are counted from that restart.
        m_CyclesStartTime = 0f;
        m_OnCyclesComplete = onComplete;
        m_IsCycling = true;
        IsEnabled = true;
    }

    public void Reset() {
        m_Timer = 0;
    }

    //////////////////////////////////////////
    // Functions
    //////////////////////////////////////////
    protected virtual void UpdatePulse() {
        m_Timer += Time.deltaTime * m_Speed;

        // The sine is mapped from -1..1 to 0..1; for example, a timer of π/2 gives 1 and so
        // m_MaxScale, and 3π/2 gives m_MinScale.
        float val = ( Mathf.Sin( m_Timer ) + 1f ) / 2f;
        val = Mathf.Lerp( m_MinScale, m_MaxScale, val );

        transform.localScale = Vector3.Scale( m_OriginalScale, new Vector3(
            m_ScaleX ? val : 1f,
            m_ScaleY ? val : 1f,
            m_ScaleZ ? val : 1f ) );

        // One cycle is 2π of timer; two cycles at speed 1 complete after about 12.57 seconds of
        // unpaused updates, and the callback is cleared so it fires once.
        if (m_IsCycling && ( m_Timer - m_CyclesStartTime ) >= 2f * Mathf.PI * m_NumCycles ) {
            m_IsCycling = false;
            if (m_OnCyclesComplete != null) {
                m_OnCyclesComplete();
                m_OnCyclesComplete = null;
            }
        }
    }
}
