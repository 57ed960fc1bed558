/*
 * Keeps a ring on a target's position and scales it in a repeating ramp: Initialize stores the
 * target and the starting scale and hides the ring, Activate restarts the clock, and each unpaused
 * Update advances the clock and calls Pulse.
 */
using UnityEngine;

/// <summary>
/// A ring that pulses around the character while active: it follows the character and grows
/// from m_MinScale to m_MaxScale over each m_PulseTime, again and again.
/// </summary>
public class TransformPulse : MonoBehaviour
{
    [SerializeField] private float m_PulseTime = 0.5f;
    [SerializeField] private float m_MinScale = 0.5f;
    [SerializeField] private float m_MaxScale = 2f;

    private Transform m_Target;
    private Vector3 m_BaseScale = Vector3.one;
    private float m_Time;
    private bool m_IsActive;

    public void Initialize(InGameCharacterBehaviour character)
    {
        m_Target = character != null ? character.transform : null;
        m_BaseScale = transform.localScale;
        Disable();
    }

    public void Activate()
    {
        m_IsActive = true;
        m_Time = 0f;
        gameObject.SetActive(true);
        Pulse();
    }

    public void Disable()
    {
        m_IsActive = false;
        transform.localScale = m_BaseScale;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (!m_IsActive || PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_Time += Time.deltaTime;
        Pulse();
    }

    private void Pulse()
    {
        if (m_Target != null)
        {
            transform.position = m_Target.position;
        }

        // Position within the current pulse, from 0 to 1: with a 0.5 s pulse at 0.6 s, the ratio
        // is 0.2 and the scale is 0.8 times base; a non-positive pulse time holds the maximum.
        float ratio = m_PulseTime > 0f ? (m_Time % m_PulseTime) / m_PulseTime : 1f;
        transform.localScale = m_BaseScale * Mathf.Lerp(m_MinScale, m_MaxScale, ratio);
    }
}
