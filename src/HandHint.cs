using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the hand hints that show the player a gesture: the hand (m_HandHint) appears, touches
/// down, makes its gesture, lifts, and waits m_TimerTime before looping. Subclasses make the
/// gesture in Hint, OnHintStarted, OnHintDone and LoopHint; m_HintTimer paces the steps.
/// </summary>
public class HandHint : MonoBehaviour
{
    protected const string ANIM_NAME_IDLE = "Idle";
    protected const string ANIM_NAME_TOUCH_START = "TouchStart";
    protected const string ANIM_NAME_TOUCHING = "Touching";
    protected const string ANIM_NAME_TOUCH_END = "TouchEnd";

    [SerializeField] protected GameObject m_HandHint;
    [SerializeField] protected ParticleSystem m_ParticleTrail;
    [SerializeField] protected float m_TimerTime = 0.5f;
    [SerializeField] protected bool m_IsLooping = true;
    [SerializeField] protected Vector3 m_CenteredOffset = Vector3.zero;

    protected Animation m_Animation;
    protected Timer m_HintTimer = new Timer(0f);
    protected bool m_IsPlaying;
    protected Vector3 m_StartPosition;
    protected Vector3 m_StartScale = Vector3.one;

    protected virtual void Awake()
    {
        if (m_HandHint != null)
        {
            m_StartPosition = m_HandHint.transform.localPosition;
            m_StartScale = m_HandHint.transform.localScale;
            m_Animation = m_HandHint.GetComponentInChildren<Animation>();

            if (m_Animation == null)
            {
                m_Animation = m_HandHint.AddComponent<Animation>();
            }

            m_HandHint.SetActive(false);
        }
    }

    protected virtual void Update()
    {
        m_HintTimer.Update();
    }

    public virtual void StartHint()
    {
        m_IsPlaying = true;
        Hint();
    }

    /// <summary>
    /// Starts the hint now, or after m_TimerTime unless immediate.
    /// </summary>
    public virtual void StartHint(bool immediate)
    {
        if (immediate)
        {
            StartHint();
        }
        else
        {
            ResetTimer();
            m_HintTimer = new Timer(m_TimerTime);
            m_HintTimer.m_OnDone = StartHint;
            m_HintTimer.Start();
        }
    }

    public virtual void StartHint(Dictionary<string, object> parameters)
    {
        StartHint();
    }

    public virtual void StopHint()
    {
        ResetTimer();
        m_IsPlaying = false;

        if (m_HandHint != null)
        {
            iTween.Stop(m_HandHint);
            m_HandHint.SetActive(false);
        }

        if (m_ParticleTrail != null)
        {
            m_ParticleTrail.Stop();
        }
    }

    /// <summary>
    /// Stops the pending step.
    /// </summary>
    protected void ResetTimer()
    {
        m_HintTimer.m_OnDone = null;
        m_HintTimer.Stop();
    }

    /// <summary>
    /// Shows the hand touching down; subclasses move it from there.
    /// </summary>
    protected virtual void Hint()
    {
        if (m_HandHint != null)
        {
            iTween.Stop(m_HandHint);
        }
    }

    /// <summary>
    /// The hand has touched down and its gesture begins.
    /// </summary>
    protected virtual void OnHintStarted()
    {
    }

    /// <summary>
    /// The gesture is over.
    /// </summary>
    protected virtual void OnHintDone()
    {
    }

    /// <summary>
    /// Plays the hint again while it is playing.
    /// </summary>
    protected virtual void LoopHint()
    {
        if (m_IsPlaying)
        {
            Hint();
        }
    }
}
