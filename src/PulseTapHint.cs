/*
 * Plays one pulse of a tap hint per StartHint call, growing the object from its first-seen local
 * scale towards m_MaxScale times that scale while the sprite fades out. The timer is created on
 * first use, ticked from Update, and passes its Ratio to ShowPulse. When the timer finishes,
 * OnDoneDelegate may start the next pulse. StopHint puts the remembered scale back and hides the
 * sprite.
 */
using System;
using UnityEngine;

/// <summary>
/// A "tap here" hint: each StartHint plays one pulse, growing and fading out, then calls
/// OnDoneDelegate (which may start the next pulse).
/// </summary>
public class PulseTapHint : MonoBehaviour
{
    public Action OnDoneDelegate;

    [SerializeField] private float m_PulseTime = 1f;
    [SerializeField] private float m_MaxScale = 1.5f;
    [SerializeField] private LandanoSprite m_Sprite;

    private Timer m_Timer;
    private Vector3 m_StartScale = Vector3.one;
    private bool m_HasStartScale;

    private Timer PulseTimer
    {
        get
        {
            if (m_Timer == null)
            {
                m_Timer = new Timer();
                m_Timer.m_OnUpdate = OnPulseUpdate;
                m_Timer.m_OnDone = OnPulseDone;
                m_Timer.IsHandlingPauseManager = true;
            }

            return m_Timer;
        }
    }

    private void Update()
    {
        PulseTimer.Update();
    }

    public void StartHint()
    {
        if (!m_HasStartScale)
        {
            m_HasStartScale = true;
            // The scale is captured only on the first start, so later pulses grow from the resting
            // scale rather than from a scale left by an earlier pulse.
            m_StartScale = transform.localScale;
        }

        ShowPulse(0f);
        PulseTimer.Start(m_PulseTime);
    }

    public void StopHint()
    {
        PulseTimer.Stop();

        if (m_HasStartScale)
        {
            transform.localScale = m_StartScale;
        }

        if (m_Sprite != null)
        {
            m_Sprite.Alpha = 0f;
        }
    }

    private void OnPulseUpdate()
    {
        ShowPulse(PulseTimer.Ratio);
    }

    private void OnPulseDone()
    {
        // The pulse is set to its end before the delegate runs, since the delegate may call
        // StartHint, which resets it to ratio 0.
        ShowPulse(1f);

        if (OnDoneDelegate != null)
        {
            OnDoneDelegate();
        }
    }

    private void ShowPulse(float ratio)
    {
        // Example: with a start scale of 1 and m_MaxScale 1.5, a ratio of 0.5 gives a scale of
        // 1.25 and an alpha of 0.5.
        transform.localScale = m_StartScale * Mathf.Lerp(1f, m_MaxScale, ratio);

        if (m_Sprite != null)
        {
            m_Sprite.Alpha = 1f - ratio;
        }
    }
}
