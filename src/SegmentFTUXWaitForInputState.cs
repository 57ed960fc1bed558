using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// First ride: lays the teaching segments and, before each of their obstacles, nearly stops the
/// ride until the player swipes, then passes the swipe to the rider.
/// </summary>
public class SegmentFTUXWaitForInputState : PathItemGeneratorSequencerState
{
    [Header("FTUX")]
    [SerializeField] private List<string> m_SegmentIds = new List<string>();
    [SerializeField] private float m_WaitDistance = 12f;
    [SerializeField] private float m_WaitTimeScale = 0.05f;

    private List<Segment> m_Segments = new List<Segment>();
    private List<float> m_WaitDepths = new List<float>();
    private int m_SegmentIndex;
    private bool m_IsWaiting;
    private PlayerController m_Player;

    public override void OnBegin()
    {
        base.OnBegin();

        m_Segments.Clear();
        m_WaitDepths.Clear();
        m_SegmentIndex = 0;

        for (int i = 0; i < m_SegmentIds.Count; i++)
        {
            Segment segment = SegmentManager.Instance.GetSegment(m_SegmentIds[i]);

            if (segment != null)
            {
                m_Segments.Add(segment);
            }
        }

        // The swipes come from the detectors listed, and go on to the rider.
        RegisterSubjectsList();

        if (m_SegmentSequencerContext.PlayerContext != null)
        {
            m_Player = m_SegmentSequencerContext.PlayerContext.GetComponent<PlayerController>();

            if (m_Player != null)
            {
                RegisterObserver(m_Player);
            }
        }
    }

    public override void OnEnd()
    {
        StopWaiting();

        base.OnEnd();
    }

    /// <summary>
    /// Every obstacle row of a teaching segment is a place to wait, a little before it.
    /// </summary>
    public override void OnSegmentStarted(Segment segment, float startDepth)
    {
        base.OnSegmentStarted(segment, startDepth);

        if (!m_Segments.Contains(segment))
        {
            return;
        }

        for (int row = 0; row < segment.Length; row++)
        {
            if (segment.GetRowObstacleAnchors(row).Count > 0)
            {
                m_WaitDepths.Add(startDepth + row * PathGenerator.PATH_ITEM_SEPARATION - m_WaitDistance);
            }
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (!m_IsWaiting && m_WaitDepths.Count > 0 && FrameUpdateVariables.CenteredPosition.z >= m_WaitDepths[0])
        {
            m_WaitDepths.RemoveAt(0);
            m_IsWaiting = true;
            Time.timeScale = m_WaitTimeScale;

            if (m_Player != null)
            {
                m_Player.InputDisabled = true;
            }
        }
    }

    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        base.OnNotify(aSubject, aArgs);

        if (m_IsWaiting && aArgs is SwipeDetector.eSwipeDirection && (SwipeDetector.eSwipeDirection)aArgs != SwipeDetector.eSwipeDirection.NONE)
        {
            StopWaiting();
            NotifyObservers(aArgs);
        }
    }

    protected override bool IsStateDone()
    {
        // Done once every teaching segment is laid and no wait is left ahead.
        if (m_SegmentIndex >= m_Segments.Count && m_WaitDepths.Count == 0 && !m_IsWaiting)
        {
            ForceNextState();
            return true;
        }

        return base.IsStateDone();
    }

    protected override Segment GetNextSegment(Segment previousSegment, string forcedTag = "")
    {
        if (m_SegmentIndex >= m_Segments.Count)
        {
            // Plain ground until the last wait is over.
            return m_SegmentSequencerContext.SegmentManager.GetEmptySegment(SegmentSequencerContext.DEFAULT_EMPTY_ROWS, previousSegment);
        }

        return m_Segments[m_SegmentIndex++];
    }

    private void StopWaiting()
    {
        if (m_IsWaiting)
        {
            m_IsWaiting = false;
            Time.timeScale = 1f;

            if (m_Player != null)
            {
                m_Player.InputDisabled = false;
            }
        }
    }
}
