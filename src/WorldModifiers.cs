/*
 * Turns a sparse series of modifier points into one elevation, lane-height, additional-height and
 * lane-offset entry per path point. Each point carries an elevation step and per-lane heights.
 * AddModifiers appends points with a running elevation total to a list shared by every instance.
 * Consolidate trims leading points behind the path start, snaps steep changes into zero-length
 * steps, then interpolates along z for each path point. Points the path has passed are marked
 * considered, so later calls no longer move them and their ElevationOffset reads zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldModifiers
{
	/// <summary>
	/// Its length, three, sets the lane count of every height array built here. Output entries that
	/// fall back to it share this one array, so writing into it changes all of them.
	/// </summary>
	public static readonly float[] DEFAULT_LANE_HEIGHTS = new float[] {0, 0, 0};
	
	/// <summary>
	/// Static, so every WorldModifiers instance appends to, trims and resets the same ordered point
	/// list, while the output lists below belong to each instance.
	/// </summary>
	private static List<WorldPointModifiers> m_Modifiers = new List<WorldPointModifiers>();
	
	protected class WorldPointModifiers
	{
		private Vector3 m_WorldPosition = Vector3.zero;
		
		private float[] m_LaneHeights = DEFAULT_LANE_HEIGHTS;

		private float[] m_AdditionalHeights = DEFAULT_LANE_HEIGHTS;

		private float m_Elevation;

		private float m_ElevationOffset;
		
		private Vector3[] m_PathLaneOffsets;

		private bool m_HasBeenConsidered;
		
		public WorldPointModifiers(Vector3 worldPosition, float[] laneHeights, float[] additionalHeights, float elevation, float elevationOffset)
		{
		    m_WorldPosition = worldPosition;
			// Heights are padded with zeros or truncated to three lanes: {1, 2} becomes {1, 2, 0},
			// and null becomes {0, 0, 0}.
			SetHeightValues(ref m_LaneHeights, laneHeights);
			SetHeightValues(ref m_AdditionalHeights, additionalHeights);
			m_Elevation = elevation;
			m_ElevationOffset = elevationOffset;
			m_PathLaneOffsets = PathMeshGenerator.SetPathLaneOffsets(m_LaneHeights);
		}

		public Vector3 WorldPosition
		{
			get { return m_WorldPosition; }
		}

		public float[] LaneHeights
		{
			get { return m_LaneHeights; }
		}

		public float[] AdditionalHeights
		{
			get { return m_AdditionalHeights; }
		}

		public Vector3[] PathLaneOffsets
		{
			get { return m_PathLaneOffsets; }
		}

		public float Elevation
		{
			get { return m_Elevation; }
		}

		public float ElevationOffset
		{
			get { return m_HasBeenConsidered ? 0.0f : m_ElevationOffset; }
		}

		public bool HasBeenConsidered
		{
			get { return m_HasBeenConsidered; }
			set { m_HasBeenConsidered = value; }
		}

		/// <summary>
		/// Only x and z change; y keeps its value, and Consolidate compares z alone.
		/// </summary>
		public void UpdateWorldPosition(Vector3 worldPosition)
		{
			m_WorldPosition.x = worldPosition.x;
			m_WorldPosition.z = worldPosition.z;
		}
		
		private void SetHeightValues(ref float[] heights, float[] values)
		{
			heights = new float[DEFAULT_LANE_HEIGHTS.Length];
			if(values != null)
			{
				for(var i = 0; i < heights.Length; i++)
				{
					if(i < values.Length)
					{
						heights[i] = values[i];
					}
					else
					{
						heights[i] = 0.0f;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Running sum of every elevationOffset since the last Reset; offsets 0, 2 and 5 store
	/// elevations 0, 2 and 7.
	/// </summary>
	private float m_AccumulatedWorldElevation = 0.0f;
	
	private List<float> m_WorldPointElevations = new List<float>();
	private List<float[]> m_PathLaneHeights = new List<float[]>();
	private List<float[]> m_AdditionalHeights = new List<float[]>();
	private List<Vector3[]> m_PathLaneOffsets = new List<Vector3[]>();
	
    public float AccumulatedWorldElevation
	{
	    get { return m_AccumulatedWorldElevation; }
	}
	
	public IList<float> WorldPointElevations
	{
		get { return m_WorldPointElevations.AsReadOnly(); }
	}
	
	public IList<float[]> PathLaneHeights
	{
		get { return m_PathLaneHeights.AsReadOnly(); }
	}
	
	public List<float[]> AdditionalHeights
	{
		get { return m_AdditionalHeights; }
	}
	
	public IList<Vector3[]> PathLaneOffsets
	{
		get { return m_PathLaneOffsets.AsReadOnly(); }
	}

	public void AddModifiers(Vector3 worldPosition, float[] laneHeights, float[] additionalHeights, float elevationOffset)
	{
	    m_AccumulatedWorldElevation += elevationOffset;
		m_Modifiers.Add(new WorldPointModifiers(worldPosition, laneHeights, additionalHeights, m_AccumulatedWorldElevation, elevationOffset));
	}

	int range;
	int i;
	int j;
	float lastAccumulatedElevation = 0.0f;
	private int pointIndex = 1;
	WorldPointModifiers previous;
	WorldPointModifiers current;
	float t;

	public void Consolidate(IList<Vector3> pathPoints)
	{
		// Drops leading points while the second one is at or behind the first path point's z,
		// keeping one point at or before the path start to interpolate from. With points at z 0,
		// 10 and 20 and a path starting at 12, the points at 10 and 20 remain.
		if(pathPoints.Count > 0)
		{
			while(m_Modifiers.Count > 1)
			{
				if(m_Modifiers[1].WorldPosition.z > pathPoints[0].z)
				{
					break;
				}
				
				m_Modifiers.RemoveAt(0);
			}
		}
		
		// Forward pass over unconsidered points. If any lane falls by 3 or more from the previous
		// point, this point takes the previous point's x and z, so the slope becomes a step at the
		// earlier position.
		for(i = 1; i < m_Modifiers.Count; i++)
		{
			if(m_Modifiers[i].HasBeenConsidered)
			{
				continue;
			}
			
			range = Mathf.Min(m_Modifiers[i - 1].LaneHeights.Length, m_Modifiers[i].LaneHeights.Length);
			for(j = 0; j < range; j++)
			{
				if(m_Modifiers[i - 1].LaneHeights[j] - m_Modifiers[i].LaneHeights[j] >= 3.0f)
				{
					m_Modifiers[i].UpdateWorldPosition(m_Modifiers[i - 1].WorldPosition);
					break;
				}
			}
		}
		
		// Backward pass. Considered points are marked in list order from the front, so the first
		// one met here ends the unconsidered tail. A point moves onto the next point's x and z
		// when elevation falls by 3 or more towards it, or when any lane rises by 3 or more.
		for(i = m_Modifiers.Count - 2; i >= 0; i--)
		{
			if(m_Modifiers[i].HasBeenConsidered)
			{
				break;
			}
			
			if(m_Modifiers[i].Elevation - m_Modifiers[i + 1].Elevation >= 3.0f)
			{
				m_Modifiers[i].UpdateWorldPosition(m_Modifiers[i + 1].WorldPosition);
			}
			else
			{
				range = Mathf.Min(m_Modifiers[i + 1].LaneHeights.Length, m_Modifiers[i].LaneHeights.Length);
				for(j = 0; j < range; j++)
				{
					if(m_Modifiers[i + 1].LaneHeights[j] - m_Modifiers[i].LaneHeights[j] >= 3.0f)
					{
						m_Modifiers[i].UpdateWorldPosition(m_Modifiers[i + 1].WorldPosition);
						break;
					}
				}
			}
		}
		
		// Each branch below adds exactly one entry to all four lists per path point, so index i
		// always matches path point i.
		m_WorldPointElevations.Clear();
		m_PathLaneHeights.Clear();
		m_AdditionalHeights.Clear();
		m_PathLaneOffsets.Clear();
		
		pointIndex = 1;
		lastAccumulatedElevation = 0.0f;
		
		if(m_Modifiers.Count > 0)
		{
			m_Modifiers[0].HasBeenConsidered = true;
			lastAccumulatedElevation = m_Modifiers[0].Elevation;
		}
		
		for(i = 0; i < pathPoints.Count; i++)
		{
			while(pointIndex < m_Modifiers.Count && ((m_Modifiers[pointIndex].WorldPosition.z - pathPoints[i].z) < 0.0f))
			{
				m_Modifiers[pointIndex].HasBeenConsidered = true;
				lastAccumulatedElevation = m_Modifiers[pointIndex].Elevation;
				pointIndex++;
			}
			
			// The previous point is strictly behind the path point and the current one is not, so
			// the z span is positive and t never divides by zero. Zero-length snapped spans were
			// skipped by the loop above.
			if((pointIndex < m_Modifiers.Count) && ((m_Modifiers[pointIndex - 1].WorldPosition.z - pathPoints[i].z) < 0.0f))
			{
				previous = m_Modifiers[pointIndex - 1];
				current = m_Modifiers[pointIndex];
				t = Mathf.Clamp01((pathPoints[i].z - previous.WorldPosition.z) / (current.WorldPosition.z - previous.WorldPosition.z));
				
				// Equal elevations, or a rise of 3 or more, take the current elevation across the
				// whole span. Otherwise the elevation is interpolated: 2 to 4 between z 10 and 20
				// gives 3 at z 15.
				if((current.Elevation == previous.Elevation) || ((current.Elevation - previous.Elevation) >= 3.0f))
				{
					lastAccumulatedElevation = current.Elevation;
				}
				else
				{
					lastAccumulatedElevation = Mathf.LerpUnclamped(previous.Elevation, current.Elevation, t);
				}
				
				m_WorldPointElevations.Add(lastAccumulatedElevation);
				m_PathLaneHeights.Add(new float[DEFAULT_LANE_HEIGHTS.Length]);
				m_AdditionalHeights.Add(new float[DEFAULT_LANE_HEIGHTS.Length]);
				for(j = 0; j < m_PathLaneHeights[i].Length; j++)
				{
					m_PathLaneHeights[i][j] = Mathf.LerpUnclamped(previous.LaneHeights[j], current.LaneHeights[j], t);
					m_AdditionalHeights[i][j] = Mathf.LerpUnclamped(previous.AdditionalHeights[j], current.AdditionalHeights[j], t);
				}
				
				m_PathLaneOffsets.Add(new Vector3[Mathf.Min(previous.PathLaneOffsets.Length, current.PathLaneOffsets.Length)]);
				for (j = 0; j < m_PathLaneOffsets[i].Length; j++)
				{
					m_PathLaneOffsets[i][j] = Vector3.LerpUnclamped(previous.PathLaneOffsets[j], current.PathLaneOffsets[j], t);
				}
			}
			else
			{
				// This covers path points at or before the first point, past the last one, or with
				// no points at all. They hold the last carried elevation, which is zero with no
				// points, and default lanes.
				m_WorldPointElevations.Add(lastAccumulatedElevation);
				m_PathLaneHeights.Add(DEFAULT_LANE_HEIGHTS);
				m_AdditionalHeights.Add(DEFAULT_LANE_HEIGHTS);
				m_PathLaneOffsets.Add(PathMeshGenerator.SetPathLaneOffsets(DEFAULT_LANE_HEIGHTS));
			}
		}
	}
	
	public void Reset()
	{
		m_AccumulatedWorldElevation = 0.0f;
		// Clears the shared point list, so every instance loses its points, not only this one.
		m_Modifiers.Clear();
		m_PathLaneHeights.Clear();
		m_AdditionalHeights.Clear();
		m_PathLaneOffsets.Clear();
		m_WorldPointElevations.Clear();
	}
}
