using UnityEngine;
using System;
using TelraTia.Math;

/// <summary>
/// Extended bezier path, which can be generated from three points and extended with new control points.
/// </summary>
public class ExtendedBezierPath : BezierPath {
    [SerializeField]
    private float m_TangentLengthFactor = 0.2f;

    public ExtendedBezierPath () {
    }

    /// <summary>
    /// Generates an initial path from three given points.
    /// </summary>
    /// <param name="point1"> The beginning of the path. </param>
    /// <param name="point2"> The middle of the path. </param>
    /// <param name="point3"> The end of the path. </param>
    /// <param name="space"> The space in which the points are defined. </param>
    public void GenerateInitialPath (Vector3 point1, Vector3 point2, Vector3 point3, Space space = Space.World) {
        // The list is cleared first, so any earlier extensions are dropped and the path holds
        // exactly one cubic curve.
        m_Points.Clear ();
        // Points are stored relative to this transform; world input is shifted here and shifted
        // back by TransformPoint when read.
        if (space == Space.World) {
            point1 -= transform.position;
            point2 -= transform.position;
            point3 -= transform.position;
        }
        controlPoint0 = point1;
        controlPoint1 = Vector3.zero;
        controlPoint2 = Vector3.zero;
        controlPoint3 = point3;
        arcApex = point2;
        // Extend path
        controlPoint1 = controlPoint0 + 2.0f / 3.0f * (arcApex - controlPoint0);
        controlPoint2 = controlPoint3 + 2.0f / 3.0f * (arcApex - controlPoint3);
        // Add points to clean bezier path
        m_Points.Add (controlPoint0);
        m_Points.Add (controlPoint1);
        m_Points.Add (controlPoint2);
        m_Points.Add (controlPoint3);

        OnPathUpdated ();
    }

    /// <summary>
    /// Pre-computes the points of the full path. Only call when added new points!
    /// </summary>
    public void PreCalculatePoints () {
        m_PathPoints.Clear ();
        m_PathPoints.Add (m_Points[0]);
        int segmentCount;
        float t;

        // Compute points based on length and number of segments
        for (int i = 0; i + 3 < m_Points.Count; i += 3) {
            // Sample count scales with forward (z) span, 1.5 per unit: a span of 4 gives 6
            // samples, and a span of 0.5 or a backwards span gives 0, so it is raised to 1.
            segmentCount = Mathf.FloorToInt((m_Points[i+3].z - m_Points[i].z) * SEGMENT_COUNT_PER_UNIT);
            segmentCount = Mathf.Max (1, segmentCount);
            for (int segmentIndex = 0; segmentIndex < segmentCount; segmentIndex++) {
                // t runs over [0, 1) so each curve's end is not added twice; it is the next
                // curve's first sample, and the final end is added after the loop.
                t = (float)segmentIndex / (float)segmentCount;
                m_PathPoints.Add (Bezier.Cubic (t, m_Points[i], m_Points[i+1], m_Points[i+2], m_Points[i+3]));
            }
        }
        m_PathPoints.Add (m_Points[m_Points.Count - 1]);
    }

    /// <summary>
    /// Extends the path by adding a new control point.
    /// </summary>
    /// <param name="point">The point at which the path should end.</param>
    public void Extend (Vector3 point, bool forceTangentsToZero = false) {
        // Extension needs a full first curve; with fewer than four points the call does nothing.
        if (m_Points.Count >= 4) {
            // We do a simple check here, because it can be called many times (by random chance)
            point -= transform.position;
            if ((point - m_Points[m_Points.Count - 1]).sqrMagnitude < EPSILON) {
                return;
            }

            // Extend path
            //          1                                                    3
            // Current -> Control1 ------------------------------------- Control2 -> Control3

            // Just to store precedent control point
            controlPoint1 = m_Points[m_Points.Count - 1];

            if (!forceTangentsToZero) {
                // The incoming handle points back from the end; moving the new first handle the
                // other way keeps the tangent continuous across the joint.
                Vector3 tan1 = m_Points[m_Points.Count - 2] - m_Points[m_Points.Count - 1];
                if (tan1 == Vector3.zero) { //In the case where tangents are zero
                    Vector3 center = (m_Points[m_Points.Count - 1] + m_Points[m_Points.Count - 4]) / 2f;
                    tan1 = 2.0f / 3.0f * (center - m_Points[m_Points.Count - 1]);
                    // Vertical tangent is limited to the forward size, a slope of at most 45
                    // degrees.
                    tan1.y = Mathf.Clamp (tan1.y, -Mathf.Abs (tan1.z), Mathf.Abs (tan1.z));
                }
                // The handle length is 0.2 times the gap to the new end, so a gap of 10 gives a
                // handle of 2.
                float distance = Vector3.Distance (m_Points[m_Points.Count - 1], point) * m_TangentLengthFactor;
                controlPoint1 -= tan1.normalized * distance;
            }

            // With forced-zero tangents both handles stay on their curve ends and the new curve
            // has no bend at its joints.
            controlPoint2 = point;
            controlPoint3 = point;

            if (!forceTangentsToZero) {
                arcApex = (m_Points[m_Points.Count - 1] + controlPoint3) / 2;
                controlPoint2 += 2.0f / 3.0f * (arcApex - controlPoint3);
                // The end handle's height is kept within its z in the same way, so the curve does
                // not rise or fall too steeply.
                controlPoint2.y = Mathf.Clamp (controlPoint2.y, -Mathf.Abs (controlPoint2.z), Mathf.Abs (controlPoint2.z));
            }

            m_Points.Add (controlPoint1);
            m_Points.Add (controlPoint2);
            m_Points.Add (controlPoint3);

            OnPathUpdated ();
        }
    }

    /// <summary>
    /// Removes the oldest, furthest away point on the path (back of the list).
    /// </summary>
    public void RemoveOldestPoint () {
        // Three points are removed only while at least four remain, so the path always keeps one
        // whole curve.
        if (m_Points.Count - 3 >= 4) {
            m_Points.RemoveRange (0, 3);
            OnPathUpdated ();
        }
    }

    /// <summary>
    /// Computes the path length up to a given point.
    /// </summary>
    /// <returns>The path length up to a given point.</returns>
    /// <param name="index">The point index in the m_Points list to compute up to.</param>
    public float GetPathLengthToPoint (int index) {
        float totalLength = 0;
        int segmentCount;
        // Only curves whose four points all lie below index count toward the length.
        for (int i = 0, max = Mathf.Min (index, m_Points.Count); i + 3 < max; i += 3) {
            prevPoint = m_Points[i];
            segmentCount = Mathf.FloorToInt((m_Points[i+3].z - m_Points[i].z) * SEGMENT_COUNT_PER_UNIT);
            segmentCount = Mathf.Max (1, segmentCount);
            float t;
            // The inner loop uses m_SegmentCount and not the segmentCount computed above, so curve
            // length is sampled at a fixed count.
            for (int segmentIndex = 1; segmentIndex <= m_SegmentCount; segmentIndex++) {
                t = (float)segmentIndex / (float)m_SegmentCount;
                currPoint = Bezier.Cubic (t, m_Points[i], m_Points[i + 1], m_Points[i + 2], m_Points[i + 3]);
                totalLength += Vector3.Distance (prevPoint, currPoint);
                prevPoint = currPoint;
            }
        }
        return totalLength;
    }

    /// <summary>
    /// Increments from the current path generation ratio to the current path ratio, calling a function called onNextRatioReached every ratioIncrement.
    /// </summary>
    /// <returns>The last point on path reached (before reaching the target ratio).</returns>
    /// <param name="ratioIncrement">The increment used to call onNextRatioReached</param>
    /// <param name="expectedNbGenerations">The expected number of generations done</param>
    /// <param name="onNextRatioReached">The function to call at every ratioIncrement towards the current ratio.</param>
    /// <param name="startRatio">The ratio at which to start calling onNextRatioReached.</param>
    /// <param name="targetRatio">The ratio at which to stop calling onNextRatioReached.</param>
    public float IncrementToPathRatio (float ratioIncrement, int expectedNbGenerations, System.Action<Vector3> onNextRatioReached, float startRatio = 0f, float targetRatio = 1f) {
        //We need a function to generate on, to avoid the while loop spinning until forever
        if (onNextRatioReached == null || ratioIncrement <= 0) {
            return targetRatio;
        }

        //The ratios are always on [0;1]
        startRatio = Mathf.Clamp01 (startRatio);
        targetRatio = Mathf.Clamp01 (targetRatio);
        int generationCount = 0;
        float ratioReached = startRatio;
        // If a single step would pass the target, no items are made and startRatio is returned.
        if (ratioReached + ratioIncrement <= targetRatio && targetRatio > 0) {
            ratioReached += ratioIncrement;
            float pathLengthTarget = Length * ratioReached;
            float pathLengthReached = 0;
            float currentSegmentLength = 0f;
            //Using path points to be able to generate without any Bezier calculations (and smaller space between generations)
            for (int pathPoint = 0; pathPoint < m_PathPoints.Count - 1; pathPoint++) {
                prevPoint = m_PathPoints[pathPoint];
                nextPoint = m_PathPoints[pathPoint + 1];
                currentSegmentLength = Vector3.Distance (prevPoint, nextPoint);
                // A long segment may hold several item positions, so this loops inside one segment
                // before moving to the next.
                while (currentSegmentLength + pathLengthReached >= pathLengthTarget) {
                    generationCount++;
                    currPoint = Vector3.Lerp (prevPoint, nextPoint, Mathf.Clamp01 ((pathLengthTarget - pathLengthReached) / currentSegmentLength));
                    //Generate item
                    onNextRatioReached (transform.TransformPoint (currPoint));

                    //Check for the last generation
                    if (ratioReached + ratioIncrement >= targetRatio) {
                        if (expectedNbGenerations > generationCount) {
                            generationCount++;
                            onNextRatioReached (GetPointOnPath (targetRatio, Space.World));
                            if (generationCount != expectedNbGenerations) {
                                Debug.LogWarning ("Generation count is off\n" + generationCount + " vs " + expectedNbGenerations);
                            }
                            return targetRatio;
                        } else {
                            if (generationCount != expectedNbGenerations) {
                                Debug.LogWarning ("Generation count is off\n" + generationCount + " vs " + expectedNbGenerations);
                            }
                            return ratioReached;
                        }
                    }

                    //Increment ratio
                    ratioReached += ratioIncrement;
                    pathLengthTarget = Length * Mathf.Clamp01 (ratioReached);
                }
                //Increment distance travelled on the path
                pathLengthReached += currentSegmentLength;
            }
        }
        return ratioReached;
    }

    /// <summary>
    /// Gets the approximate ratio along the path, at a given depth, using the pre-calculated path points.
    /// </summary>
    /// <returns>The ratio at depth.</returns>
    /// <param name="targetZDepth">The target z depth, in world points.</param>
    public float GetRatioAtDepth (float targetZDepth) {
        //The path has no points, return 1 as the path is done
        if (m_PathPoints.Count == 0) {
            return 1;
        }
            
        //If the depth is before the path, return 0, or slightly below 0 using the path length and path depth
        if (m_PathPoints [0].z >= targetZDepth) {
            // Before the path start the result is negative, measured from the path's first point.
            return (targetZDepth - m_PathPoints [0].z) / (Length);
        }

        //If the depth is beyong the path, return 1, or slightly above 1
        if (m_PathPoints [m_PathPoints.Count - 1].z <= targetZDepth) {
            // Past the end the ratio goes above 1 by the extra depth over the length: 5 units
            // beyond a path 50 long gives 1.1.
            return 1 + (targetZDepth - m_PathPoints [m_PathPoints.Count - 1].z) / (Length);
        }
            
        float ratioReached = 0;
        float currentSegmentLength = 0f;
        float segmentZLength = 0f;
        //Find in which segment the point is on
        for (int i = 1; i < m_PathPoints.Count; i++) {
            prevPoint = m_PathPoints [i - 1];
            currPoint = m_PathPoints [i];
                
            //We need to break here
            if (currPoint.z >= targetZDepth) {
                segmentZLength = currPoint.z - prevPoint.z;
                // A flat z step would divide by zero; in that case the lerp factor stays 0 and
                // this segment adds no length.
                if (segmentZLength > 0) {
                    segmentZLength = (targetZDepth - prevPoint.z) / segmentZLength;
                }
                currentSegmentLength = Vector3.Distance (prevPoint, Vector3.Lerp (prevPoint, currPoint, segmentZLength));
                ratioReached += currentSegmentLength / Length;
                return ratioReached;
            }
                
            currentSegmentLength = Vector3.Distance (prevPoint, currPoint);
            ratioReached += currentSegmentLength / Length;
        }
        return Mathf.Clamp01 (ratioReached);
    }

    /// <summary>
    /// Gets a point along the path at a given ratio, optimizing for large ratio values (above 0.5).
    /// </summary>
    /// <returns>A point on the path from the bezier path and a [0.1] ratio, optimized for large ratios (above 0.5).</returns>
    /// <param name="ratio">A [0.1] float value representing approximately the position on the path to return.</param>
    /// <param name="space">The Space in which to apply the path calculations.</param>
    public Vector3 OptimizedGetPointOnPath (float ratio, Space space = Space.World) {
        if (ratio >= 1) {
            currPoint = m_PathPoints[m_PathPoints.Count - 1];
            if (space == Space.World) {
                currPoint = transform.TransformPoint (currPoint);
            }
            return currPoint;
        }
        if (ratio <= 0.5f) {
            return GetPointOnPath (ratio, space);
        }
        // Large ratios are walked backwards from the end, which takes fewer steps than walking
        // forward from the start.
        ratio = 1f - ratio;
        float finalLength = Length * Mathf.Clamp01 (ratio);
        float totalLength = 0f;
        for (int i = m_PathPoints.Count - 2; i >= 0; i--) {
            prevPoint = m_PathPoints[i];
            nextPoint = m_PathPoints[i + 1];
            float sectionLength = Vector3.Distance (prevPoint, nextPoint);
            if (sectionLength + totalLength >= finalLength) {
                currPoint = Vector3.Lerp (nextPoint, prevPoint, Mathf.Clamp01 ((finalLength - totalLength) / sectionLength));
                if (space == Space.World) {
                    currPoint = transform.TransformPoint (currPoint);
                }
                return currPoint;
            }
            totalLength += sectionLength;
        }
        Vector3 lastPoint = m_PathPoints[m_PathPoints.Count - 1];
        if (space == Space.World) {
            lastPoint = transform.TransformPoint (lastPoint);
        }
        return lastPoint;
    }

#region Private Variables
    /// <summary>
    /// Squared distance, so new end points closer than about 0.32 units count as duplicates.
    /// </summary>
    private const float EPSILON = 0.1f;
    private const float SEGMENT_COUNT_PER_UNIT = 1.5f;

    //Temporary path computation variables
    private Vector3 currPoint;
    private Vector3 prevPoint;
    private Vector3 nextPoint;
    private Vector3 controlPoint0;
    private Vector3 controlPoint1;
    private Vector3 controlPoint2;
    private Vector3 controlPoint3;
    private Vector3 arcApex;
#endregion
}
