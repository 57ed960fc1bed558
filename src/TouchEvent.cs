using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One finger's touch as TouchManager hands it to the touch handlers: where it is on the screen,
/// how far it moved since the last event, and the colliders under it, front first.
/// </summary>
public class TouchEvent
{
    private List<Component> m_Hits = new List<Component>();

    public TouchEvent(Touch touch, List<Component> hits)
    {
        fingerId = touch.fingerId;
        Set(touch, hits);
    }

    public int fingerId { get; private set; }

    public Vector2 position { get; private set; }

    public Vector2 deltaPosition { get; private set; }

    public TouchPhase phase { get; private set; }

    /// <summary>
    /// The colliders (3D and 2D) under the touch, front first.
    /// </summary>
    public IList<Component> Hits
    {
        get { return m_Hits.AsReadOnly(); }
    }

    /// <summary>
    /// Whether the touch is on a collider of the target or of one of its children.
    /// </summary>
    public bool IsOver(GameObject target)
    {
        return HitIndex(target) >= 0;
    }

    /// <summary>
    /// Place of the target's first collider among the hits (0 is the front), or -1.
    /// </summary>
    public int HitIndex(GameObject target)
    {
        if (target == null)
        {
            return -1;
        }

        for (int i = 0; i < m_Hits.Count; i++)
        {
            if (m_Hits[i] != null && m_Hits[i].transform.IsChildOf(target.transform))
            {
                return i;
            }
        }

        return -1;
    }

    internal void Set(Touch touch, List<Component> hits)
    {
        position = touch.position;
        deltaPosition = touch.deltaPosition;
        phase = touch.phase;
        m_Hits = hits ?? new List<Component>();
    }
}
