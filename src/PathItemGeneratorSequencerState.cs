using UnityEngine;

/// <summary>
/// A stretch of the segment sequence: it picks the segments to lay, here from the biome's segment
/// manager for a number of segments (0: no end).
/// </summary>
public class PathItemGeneratorSequencerState : State
{
    [Header("Sequencer State")]
    [SerializeField] private string m_SequencerStateId;
    [SerializeField] private int m_NbSegments;

    protected SegmentSequencerContext m_SegmentSequencerContext;

    private int m_NbSegmentsPlaced;

    protected override void Awake()
    {
        base.Awake();

        // Set in Awake so the context can find this state by id before it starts.
        if (!string.IsNullOrEmpty(m_SequencerStateId))
        {
            StateId = m_SequencerStateId;
        }
    }

    public override void AssignContext(Context context)
    {
        base.AssignContext(context);

        m_SegmentSequencerContext = context as SegmentSequencerContext;
    }

    public override void OnBegin()
    {
        base.OnBegin();

        m_NbSegmentsPlaced = 0;
    }

    /// <summary>
    /// The state after this one in the sequencer's order.
    /// </summary>
    public override string GetNextStateId()
    {
        return string.IsNullOrEmpty(m_NextStateID) ? m_SegmentSequencerContext.GetNextStateId() : m_NextStateID;
    }

    /// <summary>
    /// The segment to lay next, or null when this state is done.
    /// </summary>
    public Segment NextSegment(Segment previousSegment)
    {
        if (IsStateDone())
        {
            return null;
        }

        Segment segment = GetNextSegment(previousSegment);

        if (segment != null)
        {
            m_NbSegmentsPlaced++;
        }

        return segment;
    }

    /// <summary>
    /// Called when a segment picked while this state is current starts being laid at a depth.
    /// </summary>
    public virtual void OnSegmentStarted(Segment segment, float startDepth)
    {
    }

    protected virtual bool IsStateDone()
    {
        if (m_NbSegments > 0 && m_NbSegmentsPlaced >= m_NbSegments)
        {
            ForceNextState();
        }

        return m_IsDone;
    }

    protected virtual Segment GetNextSegment(Segment previousSegment, string forcedTag = "")
    {
        return m_SegmentSequencerContext.SegmentManager.GetNextSegment(previousSegment, forcedTag);
    }

    /// <summary>
    /// Ends this state; the sequencer moves on to the next one.
    /// </summary>
    protected void ForceNextState()
    {
        m_IsDone = true;
    }
}
