/*
 * Looks up a fixed list of starting segments by id when the state begins and serves them in order
 * before falling back to the base generator. The state ends, forcing the next state, once it has
 * served as many segments as the fewer of equipped armours and found segments.
 */
using System.Collections.Generic;
using UnityEngine;


public class StartingSegementSequencerState : PathItemGeneratorSequencerState
{
    [Header("Start")]
    [SerializeField] List<string> m_StartSegmentIds;

    private List<Segment> m_StartingSegments = new List<Segment>();
    private int m_SegmentIndex = 0;

    public override void OnBegin()
    {
        base.OnBegin();
        m_StartingSegments.Clear();
        m_SegmentIndex = 0;
        Segment segment = null;
        for (int i = 0; i < m_StartSegmentIds.Count; i++)
        {
            // Ids that resolve to null are skipped, so the index counts only found segments.
            segment = SegmentManager.Instance.GetSegment(m_StartSegmentIds[i]);
            if (segment != null)
            {
                m_StartingSegments.Add(segment);
            }
        }
    }

    public override string GetNextStateId()
    {
        return m_SegmentSequencerContext.GetNextStateId();
    }

    protected override bool IsStateDone()
    {
        // Example: two equipped armours and three found segments end the state after two segments.
        if (m_SegmentIndex >= m_SegmentSequencerContext.CharacterData.EquippedArmours.Count || m_SegmentIndex >= m_StartingSegments.Count) 
        {
            ForceNextState();
            return true;
        }

        return base.IsStateDone();
    }

    protected override Segment GetNextSegment(Segment previousSegment, string forcedTag = "")
    {
        if (m_StartingSegments.Count == 0 || m_SegmentIndex >= m_StartingSegments.Count) 
        {
            return base.GetNextSegment(previousSegment, forcedTag);
        }

        Segment segment = m_StartingSegments[m_SegmentIndex];
        m_SegmentIndex++;

        return segment;
    }
}
