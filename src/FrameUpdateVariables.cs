/*
 * Holds shared static state for movement along a path of points, whose lookups assume z rises from
 * each point to the next. UpdatePathPoints installs the path and its length. AddPathModifiers
 * feeds height modifiers to a WorldModifiers, and ConsolidatePathModifiers turns them into
 * per-point elevations, lane heights and lane offsets. Each frame, SetFrameMovement advances the
 * centred position by speed times frame time along the path, and UpdateMovementListeners then
 * reports the horizontal part of that step. The remaining methods turn depths and distances from
 * the centre into fractional point indices, interpolated points and lane heights.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public static class FrameUpdateVariables {

    private static Vector3		m_CurrPoint;
    private static Vector3		m_NextPoint;

    /// <summary>
    /// Shared empty default, so the lane-height lists read as empty rather than null before
    /// ConsolidatePathModifiers runs.
    /// </summary>
    private static readonly IList<float[]>	EMPTY_READONLY_LIST	= new List<float[]>().AsReadOnly();
    private static IList<Vector3>	m_PathPoints		= new List<Vector3>().AsReadOnly();
    private static float			m_PathLength		= 0f;
    private static float			m_CurrentPathRatio	= 0f;

    private static WorldModifiers       m_WorldModifiers    = new WorldModifiers();
    private static IList<float>			m_WorldElevations	= new List<float>();
    /// <summary>
    /// One array per path point with one height per lane. PathLaneHeights holds path-only heights,
    /// and TotalLaneHeights holds those plus the additional heights.
    /// </summary>
    private static IList<float[]>		m_PathLaneHeights	= EMPTY_READONLY_LIST;
    private static IList<float[]>		m_TotalLaneHeights	= EMPTY_READONLY_LIST;
    private static IList<Vector3[]>		m_PathLaneOffsets	= new List<Vector3[]>();

    private static eBiomeId				m_CurrentBiomeId		= eBiomeId.DESERT;
    private static int					m_CurrentBiomeIndex     = 0;
	
	private static bool                 m_IsSideScrolling           = false;
	private static System.Action<bool>  m_OnSideScrollingChanged    = null;

	private static Vector3	m_CenteredPosition			= Vector3.zero;
	private static Vector3	m_DeltaMovement				= Vector3.zero;
	private static Vector3	m_TransversalMovement		= Vector3.zero;
	private static float	m_CenteredWorldElevation	= 0;
	private static float[]	m_CenteredPositionLaneHeights = WorldModifiers.DEFAULT_LANE_HEIGHTS;

    // Temporary Variables
    private static Vector3      m_CurrPointTemp         = Vector3.zero;
    /// <summary>
    /// Together with m_CurrPointTemp, copies of the current segment ends. When
    /// IgnoreHeightOnDisplacement is set their y is zeroed, so the frame step is measured in XZ
    /// only.
    /// </summary>
    private static Vector3      m_NextPointTemp         = Vector3.zero;
    private static Vector3      m_TempWorldCentre       = Vector3.zero;
    private static float[]      m_TempLaneHeights       = null;

    /// <summary>
    /// Sum of the lengths of every frame step, reset only by FirstTimeInitialize.
    /// </summary>
    private static float m_CurrentDistanceTraveled = 0f;
    public static float CurrentDistanceTraveled { get { return m_CurrentDistanceTraveled; } }
    
    public static int m_HorizontalUnitMovement = 0;
    public static int m_ForwardUnitMovement = 0;

	public static System.Action<Vector3>	m_OnMovementUpdated = null;

	// Distance between the centres of two lanes (the 2.6 of the projectiles and the camera).
	public const float LaneWidth = PathMeshGenerator.LANE_TO_LANE_DISTANCE;
	
	private static float		m_MaxSpeed					= 0f;
	private static float		m_StartSpeed				= 0f;
	private static float		m_CurrentSpeed				= 0f;
    private static bool         m_IgnoreHeightOnDisplacement= false;

	public static float CurrentPathRatio
	{
		get { return m_CurrentPathRatio; }
        set { m_CurrentPathRatio = value; }
	}

	/// <summary>
	/// False when speed is zero or no frame time has elapsed.
	/// </summary>
	public static bool IsDisplacing					{ get { return Displacement > 0f; } }
	public static Vector3 CenteredPosition			{ get { return m_CenteredPosition; } }
	public static float CenteredWorldElevation		{ get { return m_CenteredWorldElevation; } }
	public static float[] CenteredPositionLaneHeights{ get { return m_CenteredPositionLaneHeights; } }
    public static Vector3 DeltaMovement             { get { return m_DeltaMovement; } }
    public static Vector3 TransversalMovement       { get { return m_TransversalMovement; } }

	public static float Speed                       { get { return m_CurrentSpeed; } }
	public static float MaxSpeed                    { get { return m_MaxSpeed; } }
    public static bool IgnoreHeightOnDisplacement   { get { return m_IgnoreHeightOnDisplacement; } set { m_IgnoreHeightOnDisplacement = value; } }

	public static IList<Vector3> PathPoints			{ get { return m_PathPoints; } }
	public static IList<float> WorldElevations		{ get { return m_WorldElevations; } }
	public static IList<float[]> PathLaneHeights	{ get { return m_PathLaneHeights; } }
	public static IList<float[]> TotalLaneHeights	{ get { return m_TotalLaneHeights; } }
	public static IList<Vector3[]> PathLaneOffsets	{ get { return m_PathLaneOffsets; } }

	public static float AccumulatedWorldElevation
	{
		get { return m_WorldModifiers.AccumulatedWorldElevation; }
	}
	
	public static bool IsMaxSpeed
	{
		// Exact equality, which holds after SpeedUp clamps at the maximum or after SetSpeed(1).
		get { return m_MaxSpeed == m_CurrentSpeed; }
	}

	private static float Displacement
	{
		get { return m_CurrentSpeed * Time.deltaTime; }
	}

	public static eBiomeId CurrentBiomeId
	{
		get { return m_CurrentBiomeId; }
		set
		{
			m_CurrentBiomeId = value;
			// Counts every assignment, even of the same biome, since the last FirstTimeInitialize.
			m_CurrentBiomeIndex++;
		}
	}

	public static int CurrentBiomeIndex
	{
		get { return m_CurrentBiomeIndex; }
	}

	public static bool IsSideScrolling
	{
		get { return m_IsSideScrolling; }
		set
		{
			// Listeners hear only real changes; assigning the current value does nothing.
			if (m_IsSideScrolling != value)
			{
				m_IsSideScrolling = value;
				if (m_OnSideScrollingChanged != null)
				{
					m_OnSideScrollingChanged(m_IsSideScrolling);
				}
			}
		}
	}

	#region Invokable

	public static event System.Action<Vector3> OnMovementUpdated
	{
		add		{ m_OnMovementUpdated += value; }
		remove	{ m_OnMovementUpdated -= value; }
	}

    public static event System.Action<bool> OnSideScrollingChanged
    {
        add { m_OnSideScrollingChanged += value; }
        remove { m_OnSideScrollingChanged -= value; }
    }

	#endregion


    #region Public Methods

    /// <summary>
    /// Resets position, path ratio, frame movement and the modifier data. Speeds, distance
    /// travelled, biome index and subscribers are left as they are.
    /// </summary>
    public static void Initialize()
	{
		m_CenteredPosition = Vector3.zero;
		m_CenteredPositionLaneHeights = WorldModifiers.DEFAULT_LANE_HEIGHTS;
		m_CenteredWorldElevation = 0f;
		m_CurrentPathRatio = 0f;

		FrameClear();
		m_WorldModifiers.Reset();

		m_PathLaneHeights = EMPTY_READONLY_LIST;
		m_TotalLaneHeights = EMPTY_READONLY_LIST;
		m_PathLaneOffsets = new List<Vector3[]>();
	}

    public static void FirstTimeInitialize()
    {
        m_CurrentBiomeIndex = 0;
        m_CurrentDistanceTraveled = 0f;
    }

	/// <summary>
	/// Zeroes the per-frame results, so nothing from the previous frame is reported if no step is
	/// taken.
	/// </summary>
	public static void FrameClear()
	{
		m_TransversalMovement = Vector3.zero;
		m_DeltaMovement = Vector3.zero;
        m_HorizontalUnitMovement = 0;
        m_ForwardUnitMovement = 0;
	}

	/// <summary>
	/// Like FrameClear, but also drops every movement and side-scrolling subscriber.
	/// </summary>
	public static void Clear()
	{
		FrameClear();
		m_OnMovementUpdated = null;
        m_OnSideScrollingChanged = null;
	}

	/// <summary>
	/// SetFrameValues reads m_WorldElevations and m_TotalLaneHeights at each path point, so
	/// ConsolidatePathModifiers must have run for the current path. TransversalMovement is the step
	/// with its vertical part removed.
	/// </summary>
	public static void SetFrameMovement()
	{
		m_CurrentPathRatio = SetFrameValues(m_CurrentPathRatio);
		m_TransversalMovement = m_DeltaMovement;
		m_TransversalMovement.y = 0f;
	}

	/// <summary>
	/// The result is the arc length from the path start to the target's depth, divided by the path
	/// length.
	/// </summary>
	public static void SetCurrentPathRatioToDepth(Vector3 target)
	{
		// Set the starting path ratio to be the amount along the path to the targeted bottom left vertex
		m_CurrentPathRatio = FindDistanceToPoint(target) / m_PathLength;
	}

	/// <summary>
	/// Current speed starts at startSpeed, which is also the low end for SetSpeed.
	/// </summary>
	public static void InitializeSpeeds(float maxSpeed, float startSpeed)
	{
		m_MaxSpeed = maxSpeed;
		m_StartSpeed = startSpeed;
		m_CurrentSpeed = m_StartSpeed;
	}
	
	public static void UpdateMaxSpeed(float maxSpeed)
	{
		m_MaxSpeed = maxSpeed;
	}

    /// <summary>
    /// The result stays within 0 and the current maximum; SpeedDown clamps the same way.
    /// </summary>
    public static void SpeedUp(float increment = 1f)
	{
		m_CurrentSpeed = Mathf.Clamp(m_CurrentSpeed + increment, 0f, m_MaxSpeed);
	}

    public static void SpeedDown(float decrement = 1f)
	{
		m_CurrentSpeed = Mathf.Clamp(m_CurrentSpeed - decrement, 0f, m_MaxSpeed);
	}

	public static void SetSpeed(float ratio)
	{
		// Mathf.Lerp clamps ratio to 0..1. With a start speed of 10 and a maximum of 20, a ratio
		// of 0.5 gives 15.
		m_CurrentSpeed = Mathf.Lerp(m_StartSpeed, m_MaxSpeed, ratio);
	}

	public static void UpdatePathPoints(List<Vector3> pathPoints, float pathLength)
	{
		m_PathLength = pathLength;
		// AsReadOnly wraps the caller's list rather than copying it, so later edits to that list
		// show through PathPoints.
		m_PathPoints = pathPoints.AsReadOnly();
	}

	public static void AddPathModifiers(Vector3 worldPosition, float[] laneHeights, float[] additionalHeights, float elevationOffset)
	{
		m_WorldModifiers.AddModifiers(worldPosition, laneHeights, additionalHeights, elevationOffset);
	}

	/// <summary>
	/// WorldModifiers.Consolidate builds its data against the current path points, so
	/// UpdatePathPoints must come first.
	/// </summary>
	public static void ConsolidatePathModifiers()
	{
		m_WorldModifiers.Consolidate(m_PathPoints);
		m_WorldElevations = m_WorldModifiers.WorldPointElevations;
		m_PathLaneHeights = m_WorldModifiers.PathLaneHeights;

		for (int nCurrIdx = 0; nCurrIdx < m_PathLaneHeights.Count; ++nCurrIdx)
		{
			for (int nHeightIdx = 0; nHeightIdx < m_PathLaneHeights[nCurrIdx].Length; ++nHeightIdx)
			{
				// Adds in place into the modifier's own arrays, which then become
				// TotalLaneHeights. Every path-lane entry needs a matching additional-height slot.
				m_WorldModifiers.AdditionalHeights[nCurrIdx][nHeightIdx] += m_PathLaneHeights[nCurrIdx][nHeightIdx];
			}
		}

		m_TotalLaneHeights = m_WorldModifiers.AdditionalHeights.AsReadOnly();
		m_PathLaneOffsets = m_WorldModifiers.PathLaneOffsets;
	}

	/// <summary>
	/// Finds the fractional path index lookAhead units ahead of position, then interpolates the
	/// point. Heights are interpolated along the path by the index fraction and across lanes by the
	/// fraction of laneIndex.
	/// </summary>
	public static Vector3 GetPointOnLaneAheadOfPosition(Vector3 position, float lookAhead, float laneIndex, bool useTotal = true)
	{
		float fPathIndex = PathPointIndexAheadOf(position, ref lookAhead);
		int nStartIndex = Mathf.FloorToInt(fPathIndex);
		int nEndIndex = nStartIndex;

		float fLerp = fPathIndex - nStartIndex;
		// A fraction of zero keeps the end index on the start index, so landing exactly on the
		// last point reads no index past the end.
		if (fLerp > 0f)
		{
			nEndIndex++;
		}

		Vector3 point = Vector3.LerpUnclamped(m_PathPoints[nStartIndex], m_PathPoints[nEndIndex], fLerp);

		float[] startHeights = m_PathLaneHeights[nStartIndex];
		float[] endHeights = m_PathLaneHeights[nEndIndex];

		if (useTotal)
		{
			startHeights = m_TotalLaneHeights[nStartIndex];
			endHeights = m_TotalLaneHeights[nEndIndex];
		}

		float fHeight = 0f;

		// A lane index beyond either neighbour's lane count adds no height, leaving the path
		// point's own y.
		if (laneIndex < startHeights.Length && laneIndex < endHeights.Length)
		{
			int nStartHeightIndex = Mathf.FloorToInt(laneIndex);
			int nEndHeightIndex = nStartHeightIndex;
			if (nStartHeightIndex + 1 < startHeights.Length && nStartHeightIndex + 1 < endHeights.Length)
			{
				nEndHeightIndex++;
			}

			// On the last lane the end lane index stays equal to the start lane index, so the
			// cross-lane blend returns that lane's height.
			float fHeightLerp = laneIndex - nStartHeightIndex;
			float fStartHeight = Mathf.LerpUnclamped(startHeights[nStartHeightIndex], endHeights[nStartHeightIndex], fLerp);
			float fEndHeight = Mathf.LerpUnclamped(startHeights[nEndHeightIndex], endHeights[nEndHeightIndex], fLerp);

			// Example: for laneIndex 1.5, start heights [0,2,4], end heights [0,4,8] and fLerp
			// 0.5, lane 1 gives 3 and lane 2 gives 6. The blend is 4.5.
			fHeight = Mathf.LerpUnclamped(fStartHeight, fEndHeight, fHeightLerp);
		}

		point.y += fHeight;

		return point;
	}

	public static Vector3 GetPointOnLaneAheadOfCenter(float lookAhead, float laneIndex, bool useTotal = true)
	{
		return GetPointOnLaneAheadOfPosition(m_CenteredPosition, lookAhead, laneIndex, useTotal);
	}

	#endregion

	#region Utility

	public static int FindClosestPathPointIndex(Vector3 comparison)
	{
		return FindClosestPathPointIndex(comparison.z);
	}

	/// <summary>
	/// Returns -1 for an empty path and clamps to the first or last index outside the path.
	/// Otherwise it returns the segment start i with point i z &lt; zDepth &lt;= point i+1 z.
	/// </summary>
	public static int FindClosestPathPointIndex(float zDepth)
	{
		if (m_PathPoints.Count == 0)
		{
			return -1;
		}

		if (zDepth <= m_PathPoints[0].z)
		{
			return 0;
		}

		if (zDepth >= m_PathPoints[m_PathPoints.Count - 1].z)
		{
			return m_PathPoints.Count - 1;
		}


		return FindClosestPathPointIndex(zDepth, 0, m_PathPoints.Count - 1);
	}

	/// <summary>
	/// Sums path length from the centre's depth up to the point's depth, scaling partly covered
	/// segments by their z fraction. Example: a 12-long segment from z 0 to z 10 with the centre at
	/// z 4 adds 12 × 0.6 = 7.2.
	/// </summary>
	public static float FindDistanceFromCentre(Vector3 point)
	{

		float fDistance = 0f;

		for (int nPathCounter = 1; nPathCounter < m_PathPoints.Count; ++nPathCounter)
		{
			if (m_PathPoints[nPathCounter].z <= point.z)
			{
				if (m_PathPoints[nPathCounter].z >= m_CenteredPosition.z)
				{
					// Is start point is behind us but end point is ahead of us, then we only need the partial distance
					if (m_PathPoints[nPathCounter - 1].z < m_CenteredPosition.z)
					{
						float zDistance = m_PathPoints[nPathCounter].z - m_PathPoints[nPathCounter - 1].z;
						if (zDistance > 0f)
						{
							zDistance = (m_PathPoints[nPathCounter].z - m_CenteredPosition.z) / zDistance;
						}

						fDistance += Vector3.Distance(m_PathPoints[nPathCounter - 1], m_PathPoints[nPathCounter]) * zDistance;
					}
					else
					{
						// The entire distance needs to be added since this is far enough down the road.
						fDistance += Vector3.Distance(m_PathPoints[nPathCounter - 1], m_PathPoints[nPathCounter]);
					}
				}
				// else: Skip the ones purely behind us
			}
			else
			{
				if (m_PathPoints[nPathCounter - 1].z < point.z)
				{
					float zDistance = m_PathPoints[nPathCounter].z - m_PathPoints[nPathCounter - 1].z;
					if (zDistance > 0f)
					{
						zDistance = (point.z - m_PathPoints[nPathCounter - 1].z) / zDistance;
					}

					fDistance += Vector3.Distance(m_PathPoints[nPathCounter - 1], m_PathPoints[nPathCounter]) * zDistance;
				}
				break;
			}
		}

		return fDistance;
	}

	/// <summary>
	/// Interpolates linearly by z within the segment containing zDepth and returns an end point
	/// outside the path. Example: points at z 0, x 0 and z 10, x 5 give x 2 at depth 4.
	/// </summary>
	public static Vector3 FindPathPointAtDepth(float zDepth)
	{
		int nCurrentPathPoint = FindClosestPathPointIndex(zDepth);
		if (nCurrentPathPoint >= 0)
		{
			if (nCurrentPathPoint + 1 >= m_PathPoints.Count)
			{
				return m_PathPoints[nCurrentPathPoint];
			}

			Vector3 currPathPoint = m_PathPoints[nCurrentPathPoint];
			Vector3 nextPathPoint = m_PathPoints[nCurrentPathPoint + 1];

			while (nextPathPoint.z < zDepth)
			{
				currPathPoint = nextPathPoint;
				++nCurrentPathPoint;

				if (nCurrentPathPoint + 1 >= m_PathPoints.Count)
				{
					return m_PathPoints[m_PathPoints.Count - 1];
				}

				nextPathPoint = m_PathPoints[nCurrentPathPoint + 1];
			}

			return Vector3.Lerp(currPathPoint, nextPathPoint, (zDepth - currPathPoint.z) / (nextPathPoint.z - currPathPoint.z));
		}

		return m_PathPoints[0];
	}

	/// <summary>
	/// Walks forward from startPoint's segment, subtracting each segment's length from lookAhead.
	/// On success it returns the fractional index and sets lookAhead to 0. If the path ends first,
	/// it returns the last index with the unconsumed remainder left in lookAhead.
	/// </summary>
	public static float PathPointIndexAheadOf(Vector3 startPoint, ref float lookAhead, float minDepth = 0f)
	{
		int nCurrentPointIndex = FindClosestPathPointIndex(startPoint);
		float fPreviousDistance = 0f;
		float fDifference = 0f;
		float fRatio = 0f;
        Vector3 vDelta = Vector3.zero;

		while (nCurrentPointIndex < m_PathPoints.Count - 1)
		{
			if (m_PathPoints[nCurrentPointIndex + 1].z > startPoint.z)
			{
				fDifference = 0f;
				fRatio = 0f;

				var startDist = m_PathPoints[nCurrentPointIndex];
				startDist.y = 0;
				var endDist = m_PathPoints[nCurrentPointIndex + 1];
				endDist.y = 0;

				fPreviousDistance = Vector3.Distance(startDist, endDist);
				// A segment shorter than minDepth in XZ counts as zero length, so it consumes none
				// of lookAhead.
				if (fPreviousDistance < minDepth)
				{
					fPreviousDistance = 0;
				}
				else
				{
					fPreviousDistance = Vector3.Distance(m_PathPoints[nCurrentPointIndex], m_PathPoints[nCurrentPointIndex + 1]);
				}

				// If this is the first one based on the lookahead, calculate the ratio and remove part of the previous distance.
				if (m_PathPoints[nCurrentPointIndex].z < startPoint.z)
				{
					// Projects along the segment to startPoint's depth. fDifference becomes the
					// part of the segment behind startPoint, which is excluded from the distance
					// still available.
					vDelta = (m_PathPoints[nCurrentPointIndex + 1] - m_PathPoints[nCurrentPointIndex]).normalized;
					if (vDelta.z > 0f)
					{
						vDelta *= (startPoint.z - m_PathPoints[nCurrentPointIndex].z) / vDelta.z;
					}

					fDifference = vDelta.magnitude;
					fPreviousDistance -= fDifference;
				}

				if (lookAhead - fPreviousDistance <= 0f)
				{
					if (fPreviousDistance > 0f)
					{
						// Example: on a 10-long segment with startPoint 3 units in,
						// fPreviousDistance is 7. A lookAhead of 4 gives (4 + 3) / 10, which is
						// index i + 0.7.
						fRatio = (lookAhead + fDifference) / (fPreviousDistance + fDifference);
					}

					lookAhead = 0f;
					return nCurrentPointIndex + fRatio;
				}
				else
				{
					// Carries what is left of the lookahead into the next segment.
					lookAhead = lookAhead - fPreviousDistance;
				}
			}
			++nCurrentPointIndex;
		}

		return (float)nCurrentPointIndex;
	}

	/// <summary>
	/// Mirrors PathPointIndexAheadOf going backwards, with lookBehind negative. It starts from the
	/// end index of startPoint's segment.
	/// </summary>
	public static float PathPointIndexBehind(Vector3 startPoint, ref float lookBehind, float minDepth = 0f)
	{
		int nCurrentPointIndex = FindClosestPathPointIndex(startPoint) + 1;
		float fPreviousDistance = 0f;
		float fDifference = 0f;
		float fRatio = 0f;
        Vector3 vDelta = Vector3.zero;

		while (nCurrentPointIndex > 0)
		{
			if (m_PathPoints[nCurrentPointIndex - 1].z < startPoint.z)
			{
				fDifference = 0f;
				fRatio = 0f;

				fPreviousDistance = Vector3.Distance(m_PathPoints[nCurrentPointIndex], m_PathPoints[nCurrentPointIndex - 1]);

				// If this is the first one based on the lookahead, calculate the ratio and remove part of the previous distance.
				if (startPoint.z < m_PathPoints[nCurrentPointIndex].z)
				{
					vDelta = (m_PathPoints[nCurrentPointIndex] - m_PathPoints[nCurrentPointIndex - 1]).normalized;
					if (vDelta.z > 0f)
					{
						vDelta *= (startPoint.z - m_PathPoints[nCurrentPointIndex].z) / vDelta.z;
					}

					fDifference = vDelta.magnitude;
					fPreviousDistance -= fDifference;
				}

				if (lookBehind + fPreviousDistance >= 0f)
				{
					if (fPreviousDistance > 0)
					{
						// Example: on a 10-long segment with startPoint 7 units in, lookBehind -4
						// gives (-4 - 3) / 10 = -0.7. Measured from the end index, that is i +
						// 0.3, three units into the segment.
						fRatio = (lookBehind - fDifference) / (fPreviousDistance + fDifference);
					}

					lookBehind = 0f;
					return nCurrentPointIndex + fRatio;
				}
				else
				{
					lookBehind = lookBehind + fPreviousDistance;
				}
			}
			--nCurrentPointIndex;
		}

		return (float)nCurrentPointIndex;
	}

	public static Vector3 GetPointOnPath(float distance, float minDepth = 0f)
	{
		int nStartIndex = 0, nEndIndex = 0;
		float fRatio = 0f;
		return GetPointOnPath(distance, ref nStartIndex, ref nEndIndex, ref fRatio, minDepth);
	}

	/// <summary>
	/// Measures from the centred position: a negative distance searches backwards. The fractional
	/// index is split into the currentPoint and nextPoint indices and the ratio between them. Any
	/// remaining distance is discarded because distance is a local copy.
	/// </summary>
	public static Vector3 GetPointOnPath(float distance, ref int currentPoint, ref int nextPoint, ref float ratio, float minDepth = 0f)
	{
		float fIndexLookAhead = 0f;

		if (distance < 0f)
		{
			fIndexLookAhead = PathPointIndexBehind(m_CenteredPosition, ref distance, minDepth);
		}
		else
		{
			fIndexLookAhead = PathPointIndexAheadOf(m_CenteredPosition, ref distance, minDepth);
		}

		currentPoint = Mathf.FloorToInt(fIndexLookAhead);
		nextPoint = currentPoint;
		ratio = fIndexLookAhead - currentPoint;
		if (ratio > 0f)
		{
			nextPoint++; 
		}

		return Vector3.LerpUnclamped(m_PathPoints[currentPoint], m_PathPoints[nextPoint], ratio);
	}

	public static void UpdateMovementListeners()
	{
		// Fires only when there is horizontal movement, so purely vertical or zero steps are not
		// reported.
		if (m_OnMovementUpdated != null && m_TransversalMovement != Vector3.zero)
		{
			m_OnMovementUpdated(m_TransversalMovement);
		}
	}

	#endregion



	#region Private Methods

	/// <summary>
	/// Finds the segment holding the centre, then moves the centre Displacement further along the
	/// path. It updates the centre, delta, distance, elevation and lane heights, and returns the
	/// new path ratio. If no segment fits, the centre and delta are left untouched.
	/// </summary>
	private static float SetFrameValues(float startRatio)
	{
		bool bCentreProcessed = false;
		float previousDistance = 0;
		float length = 0;

		// A start ratio outside 0..1 skips the walk and returns 0.
		if (startRatio >= 0f && startRatio <= 1f)
		{
			float fNewDistance = m_PathLength * Mathf.Clamp01(startRatio);
			for (int nPathCounter = 0; nPathCounter < m_PathPoints.Count - 1; ++nPathCounter)
			{
				m_CurrPoint = m_CurrPointTemp = m_PathPoints[nPathCounter];
				m_NextPoint = m_NextPointTemp = m_PathPoints[nPathCounter + 1];

                if(m_IgnoreHeightOnDisplacement)
                {
                    m_CurrPointTemp.y = m_NextPointTemp.y = 0f;
                }

				float totalDistance = Vector3.Distance(m_CurrPoint, m_NextPoint);
				float totalDistanceXZ = Vector3.Distance(m_CurrPointTemp, m_NextPointTemp);
				float distance2d = totalDistanceXZ;

				float lerp = 0;

				// If we haven't set the centre of the terrain yet and we're ahead of it, calculate how much time to remove from the distance
				if (!bCentreProcessed && (totalDistance + length) >= fNewDistance && m_NextPoint.z >= m_CenteredPosition.z) 
				{
					// The centre's fraction along this segment, taken as its straight-line
					// distance from the segment start over the segment length, clamped to 0..1.
					lerp = (m_NextPoint - m_CurrPoint).magnitude;
					if (lerp > 0)
					{
						lerp = Mathf.Clamp01((m_CenteredPosition - m_CurrPoint).magnitude / lerp);
					}

					length += totalDistance * lerp;
					previousDistance = length;

					totalDistance *= (1f - lerp);
					totalDistanceXZ *= (1f - lerp);

					// The target is the distance up to the centre plus this frame's step.
					fNewDistance = length + Displacement;
					bCentreProcessed = true;
				}

                if (bCentreProcessed && totalDistanceXZ + previousDistance >= fNewDistance)
                {
                    if (totalDistanceXZ != 0)
                    {
                        // Example: on a segment from z 0 to z 10 with the centre at z 2 and a step
                        // of 3, lerp is 0.2. Adding (5 - 2) / 10 gives 0.5, so the centre moves to
                        // z 5.
                        lerp = Mathf.Clamp01(lerp + (fNewDistance - previousDistance) / distance2d);
                    }

                    m_TempWorldCentre = Vector3.LerpUnclamped(m_CurrPoint, m_NextPoint, lerp);
                    m_DeltaMovement = m_TempWorldCentre - m_CenteredPosition;

                    m_CenteredPosition = m_TempWorldCentre;

                    m_CurrentDistanceTraveled += m_DeltaMovement.magnitude;

                    m_CenteredWorldElevation = Mathf.LerpUnclamped(m_WorldElevations[nPathCounter], m_WorldElevations[nPathCounter + 1], lerp);

                    // Sized to the smaller lane count of the two neighbouring points, so lanes
                    // missing on either side are dropped.
                    m_TempLaneHeights = new float[Mathf.Min(m_TotalLaneHeights[nPathCounter].Length, m_TotalLaneHeights[nPathCounter + 1].Length)];
                    for (int nIdx = 0; nIdx < m_TempLaneHeights.Length; ++nIdx)
                    {
                        m_TempLaneHeights[nIdx] = Mathf.LerpUnclamped(m_TotalLaneHeights[nPathCounter][nIdx], m_TotalLaneHeights[nPathCounter + 1][nIdx], lerp);
                    }
                    m_CenteredPositionLaneHeights = m_TempLaneHeights;

                    return (length + totalDistance * lerp) / m_PathLength;
                }
                else
                {
                    // The target lies beyond this segment, so its full length is added and the
                    // walk continues.
                    length += totalDistance;
                    previousDistance += totalDistanceXZ;
                }
			}
		}

		// Reached only when the target lies beyond the last segment, or when the start ratio was
		// out of range.
		return length / m_PathLength;
	}

	/// <summary>
	/// Arc length from the first path point to the point's depth, with the last segment cut by its
	/// z fraction. Example: points at z 0, 10 and 20, each segment 10 long, give 15 for depth 15.
	/// </summary>
	private static float FindDistanceToPoint(Vector3 point)
	{
		float dist = 0;
		if (m_PathPoints.Count > 0)
		{
			Vector3 current = m_PathPoints[0];
			Vector3 next = Vector3.zero;

			for (int nPathCounter = 1; nPathCounter < m_PathPoints.Count; ++nPathCounter)
			{
				next = m_PathPoints[nPathCounter];

				if (next.z < point.z)
				{
					dist += Vector3.Distance(current, next);
				}
				else
				{
					float zDistance = (point.z - current.z) / (next.z - current.z);
					dist += Vector3.Distance(current, next) * zDistance;
					break; // Break cause this the last one before the position is ahead of us
				}

				current = next;
			}
		}

		return dist;
	}

	/// <summary>
	/// Binary search keeping point start z &lt; zDepth &lt;= point end z. Example: for z values 0,
	/// 10, 20, 30 and depth 15, it narrows (0,3) to (1,3) to (1,2) and returns 1.
	/// </summary>
	private static int FindClosestPathPointIndex(float zDepth, int startIndex, int endIndex)
	{
		int testIndex = Mathf.FloorToInt((startIndex + endIndex) / 2f);

		if (zDepth <= m_PathPoints[testIndex].z)
		{
			if (testIndex == startIndex)
			{
				return testIndex;
			}

			return FindClosestPathPointIndex(zDepth, startIndex, testIndex);
		}
		else
		{
			// Test index + 1 is either the last element, or the one after the current one
			if (testIndex == endIndex - 1)
			{
				return testIndex;
			}

			return FindClosestPathPointIndex(zDepth, testIndex, endIndex);
		}
	}

	#endregion
}
