/*
 * Animates a hand hint that shakes sideways a set number of times. StartHint resets it, normalises
 * its scale and calls Hint, which plays the touch animations and starts a timer that calls
 * OnHintStarted. Each OnHintStarted starts an iTween move whose completion calls OnHintDone by
 * name; that starts another shake until m_TotalShakes is reached. After the last shake, it plays
 * the end animation and times a call to LoopHint, which hides the hand and either loops or stops.
 */
using System.Collections;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// Shake hint.
/// </summary>
public class ShakeHint : HandHint
{    
    [Header("Shake Variables")]
    [SerializeField]
    private float m_ShakeSpeed = 1000.0f;

    [SerializeField]
    private float m_ShakeDistance = 200.0f;

    [SerializeField]
    private int m_TotalShakes = 3;

    private int m_CurrentNumShakes = 0;

    /// <summary>
    /// Setup and begin the hint.
    /// </summary>
    public override void StartHint()
    {
        ResetTimer();

        m_IsPlaying = true;

        Vector3 scale = this.transform.lossyScale;
        // Keeps only the sign of each axis, for example a lossy scale of (-2, 0.5, 3) becomes (-1,
        // 1, 1).
        scale.x = scale.x < 0 ? -1 : 1;
        scale.y = scale.y < 0 ? -1 : 1;
        scale.z = 1;
        this.transform.SetLossyScale(scale);

        m_HandHint.transform.localPosition = m_StartPosition;
        m_HandHint.transform.localScale = m_StartScale;

        m_HandHint.SetActive(true);

        Hint();
    }

    /// <summary>
    /// Stop the hint.
    /// </summary>
    public override void StopHint()
    {
        // Resetting here means the next start begins with the half-distance first swing.
        m_CurrentNumShakes = 0;

        base.StopHint();
    }

    /// <summary>
    /// Start the hint.
    /// </summary>
    protected override void Hint()
    {
        base.Hint();

        m_CurrentNumShakes = 0;
        m_HandHint.transform.localPosition = Vector3.zero;
        m_HandHint.SetActive(true);

        m_Animation.Play(ANIM_NAME_TOUCH_START);
        m_Animation.PlayQueued(ANIM_NAME_TOUCHING);

        m_HintTimer = new Timer(m_TimerTime);
        m_HintTimer.m_OnDone = OnHintStarted;
        m_HintTimer.Start();
    }

    /// <summary>
    /// On start of the hint.
    /// </summary>
    protected override void OnHintStarted()
    {
        //Play this only on first shake
        if (m_CurrentNumShakes % m_TotalShakes == 0)
        {
            // The counter is reset to 0 in Hint and never reaches m_TotalShakes here, so this runs
            // only on the first shake.
            base.OnHintStarted();
        }

        if (m_ParticleTrail != null && !m_ParticleTrail.isPlaying)
        {
            m_ParticleTrail.Play();
        }

        //Animate
        float distance = (m_CurrentNumShakes % 2 == 0) ? m_ShakeDistance : -m_ShakeDistance;
        if (m_CurrentNumShakes == 0)
        {
            // With distance 200 and three shakes, the moves are +100, -200 and +200, so the hand
            // swings between +100 and -100 around its start.
            distance /= 2.0f;
        }

        // on to the next
        m_CurrentNumShakes++;

        Hashtable param = new Hashtable();
        param.Add("x", distance);
        param.Add("easetype", iTween.EaseType.linear);
        param.Add("speed", m_ShakeSpeed);
        // OnHintDone is called by name on this gameObject, which continues the shake chain.
        param.Add("oncomplete", "OnHintDone");
        param.Add("oncompletetarget", gameObject);

        iTween.MoveBy(m_HandHint, param);
    }

    /// <summary>
    /// On done with this hint.
    /// </summary>
    protected override void OnHintDone()
    {
        // After the third move of three, the counter equals m_TotalShakes and the else branch ends
        // the cycle.
        if (m_CurrentNumShakes < m_TotalShakes)
        {
            OnHintStarted();
        }
        else
        {
            m_Animation.Play(ANIM_NAME_TOUCH_END);
            m_Animation.PlayQueued(ANIM_NAME_IDLE);

            m_HintTimer = new Timer(m_TimerTime);
            m_HintTimer.m_OnDone = LoopHint;
            m_HintTimer.Start();

            if (m_ParticleTrail != null)
            {
                m_ParticleTrail.Stop();
            }
        }
    }

    /// <summary>
    /// Loop the current hint.
    /// </summary>
    protected override void LoopHint()
    {
        m_HandHint.SetActive(false);
        m_HandHint.transform.localPosition = Vector3.zero;

        // Calls the base OnHintDone rather than the override, so the shake logic is not run again.
        base.OnHintDone();

        if (m_IsLooping)
        {
            base.LoopHint();
        }
        else
        {
            StopHint();
        }
    }
}
