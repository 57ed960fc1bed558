using System.Collections.Generic;
using UnityEngine;
using TelraTia.Math;

/// <summary>
/// Cubic Bezier spline relative to its transform: points 0-3 make the first curve, each further
/// three points one more.
/// </summary>
public class BezierPath : MonoBehaviour
{
    #region Serialized Variables
    [SerializeField]
    protected List<Vector3> m_Points = new List<Vector3>() { Vector3.zero, Vector3.forward, Vector3.forward * 2f, Vector3.forward * 3f };

    [SerializeField]
    protected int m_SegmentCount = 20;
    #endregion

    #region Private Variables
    protected List<Vector3> m_PathPoints = new List<Vector3>();

    private float m_Length;
    #endregion

    #region Properties
    public List<Vector3> Points
    {
        get { return m_Points; }
    }

    public float Length
    {
        get { return m_Length; }
    }

    /// <summary>
    /// The sampled points in world space, a new list on each read.
    /// </summary>
    public List<Vector3> PathWorldPoints
    {
        get
        {
            List<Vector3> worldPoints = new List<Vector3>(m_PathPoints.Count);

            for (int i = 0; i < m_PathPoints.Count; i++)
            {
                worldPoints.Add(transform.TransformPoint(m_PathPoints[i]));
            }

            return worldPoints;
        }
    }
    #endregion

    #region Unity Methods
    protected virtual void Awake()
    {
        UpdateLength();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Samples every curve m_SegmentCount times; call again after changing the points.
    /// </summary>
    public void PreCalculatePoints()
    {
        m_PathPoints.Clear();

        if (m_Points.Count == 0)
        {
            return;
        }

        int segmentCount = Mathf.Max(1, m_SegmentCount);

        for (int i = 0; i + 3 < m_Points.Count; i += 3)
        {
            for (int segmentIndex = 0; segmentIndex < segmentCount; segmentIndex++)
            {
                m_PathPoints.Add(Bezier.Cubic((float)segmentIndex / segmentCount, m_Points[i], m_Points[i + 1], m_Points[i + 2], m_Points[i + 3]));
            }
        }

        m_PathPoints.Add(m_Points[m_Points.Count - 1]);
    }

    /// <summary>
    /// The point at a share of the path length (0 start, 1 end), walking the sampled points.
    /// </summary>
    public Vector3 GetPointOnPath(float ratio, Space space = Space.World)
    {
        if (m_PathPoints.Count < 2)
        {
            PreCalculatePoints();
        }

        if (m_PathPoints.Count == 0)
        {
            return space == Space.World ? transform.position : Vector3.zero;
        }

        Vector3 point = m_PathPoints[m_PathPoints.Count - 1];
        float targetLength = m_Length * Mathf.Clamp01(ratio);
        float walkedLength = 0f;

        for (int i = 0; i < m_PathPoints.Count - 1; i++)
        {
            float sectionLength = Vector3.Distance(m_PathPoints[i], m_PathPoints[i + 1]);

            if (walkedLength + sectionLength >= targetLength)
            {
                point = sectionLength > 0f ? Vector3.Lerp(m_PathPoints[i], m_PathPoints[i + 1], (targetLength - walkedLength) / sectionLength) : m_PathPoints[i];
                break;
            }

            walkedLength += sectionLength;
        }

        return space == Space.World ? transform.TransformPoint(point) : point;
    }

    /// <summary>
    /// Measures the curves, each sampled m_SegmentCount times.
    /// </summary>
    public void UpdateLength()
    {
        m_Length = 0f;
        int segmentCount = Mathf.Max(1, m_SegmentCount);

        for (int i = 0; i + 3 < m_Points.Count; i += 3)
        {
            Vector3 previous = m_Points[i];

            for (int segmentIndex = 1; segmentIndex <= segmentCount; segmentIndex++)
            {
                Vector3 current = Bezier.Cubic((float)segmentIndex / segmentCount, m_Points[i], m_Points[i + 1], m_Points[i + 2], m_Points[i + 3]);
                m_Length += Vector3.Distance(previous, current);
                previous = current;
            }
        }
    }

    /// <summary>
    /// Drops the last curve (or the points past the first curve), never going under four points.
    /// </summary>
    public void Reduce()
    {
        int removeCount = Mathf.Min(3, m_Points.Count - 4);

        if (removeCount > 0)
        {
            m_Points.RemoveRange(m_Points.Count - removeCount, removeCount);
            OnPathUpdated();
        }
    }
    #endregion

    #region Protected Methods
    protected virtual void OnPathUpdated()
    {
        UpdateLength();
    }
    #endregion
}
