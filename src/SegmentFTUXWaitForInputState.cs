using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// First ride: lays the teaching segments and, a little before each of their obstacles that stands
/// in the rider's lane, holds the ride and shows the swipe that gets past it (up over an
/// obstacle to jump, left or right around one to avoid). The ride goes on when the player makes
/// that swipe, which is passed on to the rider. Other rides skip this state.
/// </summary>
public class SegmentFTUXWaitForInputState : PathItemGeneratorSequencerState
{
    #region Structs
    private struct sWait
    {
        public float Depth;
        public int FirstLane;
        public int LastLane;
        public bool IsJump;
    }
    #endregion

    #region Serialized Variables
    [Header("FTUX")]
    [SerializeField] private List<string> m_SegmentIds = new List<string>();
    [SerializeField] private float m_WaitDistance = 6f;
    [SerializeField] private float m_WaitTimeScale = 0f;

    [Header("Hint")]
    [SerializeField] private SinglePathHint m_SwipeHint;
    /// <summary>
    /// Length of the hint's stroke on the screen.
    /// </summary>
    [SerializeField] private float m_HintLength = 200f;
    #endregion

    #region Private Variables
    private List<Segment> m_Segments = new List<Segment>();
    private List<sWait> m_Waits = new List<sWait>();
    private List<SwipeDetector.eSwipeDirection> m_TaughtSwipes = new List<SwipeDetector.eSwipeDirection>();
    private int m_SegmentIndex;
    private bool m_IsWaiting;
    private bool m_IsInputHeld;
    private PlayerController m_Player;
    #endregion

    #region Properties/Accessors
    private bool IsFtuxRide
    {
        get { return m_SegmentSequencerContext.Ride != null && m_SegmentSequencerContext.Ride.IsFTUX; }
    }
    #endregion

    #region Base Class Overrides
    public override void OnBegin()
    {
        base.OnBegin();

        m_Segments.Clear();
        m_Waits.Clear();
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
        ReleaseInput();

        base.OnEnd();
    }

    /// <summary>
    /// Every obstacle of a teaching segment is a place to wait, a little before its row.
    /// </summary>
    public override void OnSegmentStarted(Segment segment, float startDepth)
    {
        base.OnSegmentStarted(segment, startDepth);

        if (!IsFtuxRide || !m_Segments.Contains(segment))
        {
            return;
        }

        for (int row = 0; row < segment.Length; row++)
        {
            foreach (ObstacleAnchorCache anchor in segment.GetRowObstacleAnchors(row))
            {
                ObstacleData data = ObstacleManager.Instance.GetObstacle(anchor.ObstacleId);

                if (data == null || data.IsEventTrigger)
                {
                    continue;
                }

                ObstacleData.sLaneAction? action = data.GetCellAction(0, 0);

                sWait wait = new sWait();
                wait.Depth = startDepth + row * PathGenerator.PATH_ITEM_SEPARATION - m_WaitDistance;
                wait.FirstLane = anchor.FirstLaneIndex;
                wait.LastLane = anchor.FirstLaneIndex + data.NbLanes - 1;
                wait.IsJump = action.HasValue && action.Value.Action == ObstacleData.eAction.JUMP;
                m_Waits.Add(wait);
            }
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // The rider takes swipes again once the taught swipe has reached it.
        if (!m_IsWaiting)
        {
            ReleaseInput();
        }
        else if (!PauseManager.Instance.IsPaused)
        {
            // The resume from a pause sets the time scale back to 1: the lesson holds the ride again.
            Time.timeScale = m_WaitTimeScale;
        }

        while (!m_IsWaiting && m_Waits.Count > 0 && FrameUpdateVariables.CenteredPosition.z >= m_Waits[0].Depth)
        {
            sWait wait = m_Waits[0];
            m_Waits.RemoveAt(0);
            StartWaiting(wait);
        }
    }

    public override void OnNotify(ISubject aSubject, object aArgs)
    {
        base.OnNotify(aSubject, aArgs);

        if (m_IsWaiting && aArgs is SwipeDetector.eSwipeDirection && m_TaughtSwipes.Contains((SwipeDetector.eSwipeDirection)aArgs))
        {
            StopWaiting();
            NotifyObservers(aArgs);
        }
    }

    protected override bool IsStateDone()
    {
        // Done at once on other rides; on the first ride once every teaching segment is laid and
        // no wait is left ahead.
        if (!IsFtuxRide || (m_SegmentIndex >= m_Segments.Count && m_Waits.Count == 0 && !m_IsWaiting))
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
    #endregion

    #region Private Methods
    /// <summary>
    /// Waits for the swipe that gets past an obstacle in the rider's lane; an obstacle in
    /// another lane is passed by.
    /// </summary>
    private void StartWaiting(sWait wait)
    {
        int lane = m_Player != null ? Mathf.RoundToInt(m_Player.LanePositionOffset / FrameUpdateVariables.LaneWidth) + 1 : 1;

        if (lane < wait.FirstLane || lane > wait.LastLane)
        {
            return;
        }

        m_TaughtSwipes.Clear();

        if (wait.IsJump)
        {
            m_TaughtSwipes.Add(SwipeDetector.eSwipeDirection.UP);
        }
        else
        {
            if (wait.FirstLane > 0)
            {
                m_TaughtSwipes.Add(SwipeDetector.eSwipeDirection.LEFT);
            }
            if (wait.LastLane < 2)
            {
                m_TaughtSwipes.Add(SwipeDetector.eSwipeDirection.RIGHT);
            }
        }

        if (m_TaughtSwipes.Count == 0)
        {
            return;
        }

        m_IsWaiting = true;
        m_IsInputHeld = true;
        Time.timeScale = m_WaitTimeScale;

        if (m_Player != null)
        {
            m_Player.InputDisabled = true;
        }

        ShowHint(m_TaughtSwipes[0]);
    }

    private void StopWaiting()
    {
        if (m_IsWaiting)
        {
            m_IsWaiting = false;
            m_TaughtSwipes.Clear();
            Time.timeScale = 1f;

            if (m_SwipeHint != null)
            {
                m_SwipeHint.StopHint();
            }
        }
    }

    private void ReleaseInput()
    {
        if (m_IsInputHeld)
        {
            m_IsInputHeld = false;

            if (m_Player != null)
            {
                m_Player.InputDisabled = false;
            }
        }
    }

    /// <summary>
    /// The hand hint draws the swipe from the middle of the hint.
    /// </summary>
    private void ShowHint(SwipeDetector.eSwipeDirection direction)
    {
        if (m_SwipeHint == null)
        {
            return;
        }

        Vector3 stroke = Vector3.zero;

        switch (direction)
        {
            case SwipeDetector.eSwipeDirection.UP: stroke = Vector3.up; break;
            case SwipeDetector.eSwipeDirection.LEFT: stroke = Vector3.left; break;
            case SwipeDetector.eSwipeDirection.RIGHT: stroke = Vector3.right; break;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(SinglePathHint.PARAM_NODES, new List<Vector3> { Vector3.zero, stroke * m_HintLength });
        parameters.Add(SinglePathHint.PARAM_ISLOCAL, true);
        parameters.Add(SinglePathHint.PARAM_IMMEDIATE, true);
        m_SwipeHint.StartHint(parameters);
    }
    #endregion
}
