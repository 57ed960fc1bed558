using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A glow that runs along the vine from one flower to the next. m_TrailPoints holds the vine's
/// point at each flower, the root first; the glow rests at the point of the last flower reached.
/// ProgressionVine moves it on through UpdateVine.
/// </summary>
public class GlowTrail : MonoBehaviour
{
    [SerializeField] private List<Transform> m_TrailPoints = new List<Transform>();
    [SerializeField] private Transform m_Glow;
    [SerializeField] private float m_TrailTime = 1.5f;

    private int m_ReachedIndex;
    private int m_TargetIndex;
    private float m_Time;
    private bool m_IsRunning;
    private Action m_OnTrailComplete;

    /// <summary>
    /// Puts the glow at the point of the given number of flowers reached.
    /// </summary>
    public void Initialize(int nbItemsReached)
    {
        m_IsRunning = false;
        m_ReachedIndex = nbItemsReached;
        PlaceGlow(PointPosition(m_ReachedIndex));
    }

    /// <summary>
    /// Runs the glow on to the point of the given number of flowers, then calls onComplete.
    /// </summary>
    public void StartNextTrail(int nbItemsReached, Action onComplete)
    {
        m_TargetIndex = nbItemsReached;
        m_OnTrailComplete = onComplete;
        m_Time = 0f;
        m_IsRunning = true;
    }

    public void UpdateVine()
    {
        if (!m_IsRunning)
        {
            return;
        }

        m_Time += Time.deltaTime;
        float ratio = m_TrailTime > 0f ? Mathf.Clamp01(m_Time / m_TrailTime) : 1f;
        PlaceGlow(Vector3.Lerp(PointPosition(m_ReachedIndex), PointPosition(m_TargetIndex), ratio));

        if (ratio >= 1f)
        {
            m_IsRunning = false;
            m_ReachedIndex = m_TargetIndex;
            Action onComplete = m_OnTrailComplete;
            m_OnTrailComplete = null;

            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    private Vector3 PointPosition(int index)
    {
        if (m_TrailPoints.Count == 0)
        {
            return transform.position;
        }

        Transform point = m_TrailPoints[Mathf.Clamp(index, 0, m_TrailPoints.Count - 1)];
        return point != null ? point.position : transform.position;
    }

    private void PlaceGlow(Vector3 position)
    {
        if (m_Glow != null)
        {
            m_Glow.position = position;
        }
    }
}
