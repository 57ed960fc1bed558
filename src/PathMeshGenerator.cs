/*
 * Builds a strip mesh that follows the path points held in FrameUpdateVariables, using NB_COLS
 * vertex columns per row. Each frame, callers mark rows through SetRowPosition, which writes
 * vertex positions and colours via UpdateMeshRow. UpdatePathMesh then walks the rows from last to
 * first. It fixes cliff UVs and alpha on marked rows and collapses the trailing unmarked rows onto
 * the final path point. It then uploads the mesh, scrolls the texture and resets the first-point
 * flag. SetPathLaneOffsets turns up to three lane heights into per-column offsets. Ranges
 * registered by OnSegmentGenerationStarted tag rows with an alternate alpha, which later decides
 * the chasm alpha.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathMeshGenerator : ExtendedMeshGenerator {

	// Constants.
	public const float LANE_TO_LANE_DISTANCE = 2.6f;
    /// <summary>
    /// Half-width of the strip; the outer columns sit at x = ±6.5.
    /// </summary>
    public const float MESH_EXTENTS = 6.5f;
    /// <summary>
    /// Equals 1.3, so columns 2–4 and 5–7 straddle the lane boundaries at x = ±1.3.
    /// </summary>
    protected const float LANE_EXTENT = LANE_TO_LANE_DISTANCE * 0.5f;
    // To avoid floating point error on very small height differences.
	public static readonly Vector3 DEFAULT_POSITION_OFFSET = new Vector3(0, 0.08f, 0);
	// Allows the possibility to have multiple rows of vertex per segment.
	// Lower quality but better performance.
	public static readonly int ROW_MULTIPLIER = 1;
	//Insert what column to check for spawnability.
	public static readonly List<int> COLS_FOR_SPAWN = new List<int>{0,1,4,7,8};
    /// <summary>
    /// Column layout: 0 at -6.5, 1 at -3.9, 2–4 at -1.3, 5–7 at 1.3, 8 at 3.9 and 9 at 6.5 (before
    /// random jitter).
    /// </summary>
    public const int NB_COLS = 10;
    private const float MAX_HORIZONTAL_RANDOMNESS = 0.7f;
	private const float MAX_VERTICAL_MULTIPLIER = 0.25f;
	// In degrees
	private const float ANGLE_LIMIT = 75f;
	/// <summary>
	/// World length of cliff that advances UV2.y by 1.
	/// </summary>
	private const float CLIFF_TEXTURE_HEIGHT = 6;
	private static readonly List<int> COLS_TO_IGNORE_FOR_DROPOFF_COLOUR = new List<int> { 0, 1, 8,9};

	/// <summary>
	/// Alpha tags for a row. GetChasmAlpha maps NORMAL_PATH to 0 and any other alpha to 255.
	/// </summary>
	private const byte NORMAL_PATH = 96;
	private const byte ALTERNATE_PATH = 160;

	/// <summary>
	/// Blend weights toward the drop-off colour for the rows one, two and three steps before a
	/// drop.
	/// </summary>
	private static readonly List<float> DROP_OFF_GRADIENT = new List<float> {	1f,	0.66f, 0.33f};

	// Fields.
	private bool[] m_VertexRowOnPath = null;
	/// <summary>
	/// While true, SetRowPosition(int, float) only records the ratio. UpdatePathMesh sets it back
	/// to true.
	/// </summary>
	private bool m_IsFirstPoint = true;
	/// <summary>
	/// Fractional index into PathPoints from the previous SetRowPosition call.
	/// </summary>
	private float m_LastPointRatio;
	/// <summary>
	/// Path z ranges whose rows get ALTERNATE_PATH alpha. Only Initialize clears this list.
	/// </summary>
	private List<MinMaxFloat> m_UseAlternatePathValues = new List<MinMaxFloat>();
	private byte m_AlphaValue = 127;

	// Parameters.
	[Header("Chasm Adjustments")]
	[Range(0, 1)]
	[SerializeField] private float m_VertexRepositioningRatio = 0.75f;
	[Header("Centered Vertex Color Modifiers")]
	[SerializeField] protected Vector3 m_MaxExtrusionPerChannel = Vector3.zero;
	[SerializeField] protected Vector3 m_MaxIntrusionPerChannel = Vector3.zero;
	[Header("Drop off Prediction")]
	[SerializeField] private Color32 m_DropOffColor = Color.white;

	// Allocations.
	// Pass by ref -> allocated during initialize.
	private Vector3[] m_LerpedLaneOffsetAlloc = null;
	/// <summary>
	/// Static scratch vectors, shared by every instance.
	/// </summary>
	private static Vector3 m_StaticOffsetPosAlloc = Vector3.zero;
	private static Vector3 m_RndVectorAlloc = Vector3.zero;
	private Vector3 m_VectorAlloc = Vector3.zero;
	private Color32 m_ColourAlloc = Color.white;


    public bool IsSimplePath { get { return ROW_MULTIPLIER == 1; } }

	protected IList<Vector3> PathPoints { get { return FrameUpdateVariables.PathPoints; } }
	protected IList<Vector3[]> PathLaneOffsets { get { return FrameUpdateVariables.PathLaneOffsets; } }
	protected IList<float> WorldElevations { get { return FrameUpdateVariables.WorldElevations; } }
	private float MeshUnitLength { get { return transform.localScale.z; } }

	//---------------------------------------------------------------------//
	// General Methods
	//---------------------------------------------------------------------//
	public void Initialize(int terrainUnits, Vector3 terrainScale, Coord2 centeredMeshCoordinates) {
		
		m_MeshCenter.y = centeredMeshCoordinates.y;
        // For example, 20 terrain units give 21 rows of 10 vertices, which is 210 vertices.
        CreateMesh(NB_COLS, terrainUnits * ROW_MULTIPLIER + 1, true);
		AssignMaterial();
		
		// One flag per path row; a flag means the row was written this frame.
		m_VertexRowOnPath = new bool[terrainUnits + 1];
		for (int i = 0; i < m_VertexRowOnPath.Length; i++) {
			m_VertexRowOnPath[i] = false;
		}

		float unitLength = terrainScale.z;
		transform.localScale = new Vector3(terrainScale.x, terrainScale.y, unitLength);
		RefreshScaleFactor();

		UpdateMeshFilter();
        m_UseAlternatePathValues.Clear();
    }

	public void SetRowPosition(int rowIndex, Vector3 pathPosition, Vector3[] laneOffsets) {
		m_VertexRowOnPath[rowIndex] = true;

		// Index of the row's first vertex.
		int c = rowIndex * NB_COLS;
		UpdateMeshRow(c, pathPosition, laneOffsets);
	}

	public void SetRowPosition(int rowIndex, float pathPointRatio) {
		m_VertexRowOnPath[rowIndex] = true;

		// This is used to exit early from the function for the first row, as no lerping is required.
		if (m_IsFirstPoint == false) {

			// Modifying index and ratio values for higher vertex count mesh.
			rowIndex = (rowIndex - 1) * ROW_MULTIPLIER;
			// Ratio advance per sub-row; with ROW_MULTIPLIER 1 this is the whole gap since the
			// previous call.
			float detailledRatio = (pathPointRatio - m_LastPointRatio) / ROW_MULTIPLIER;
			
			// Updating the row(s) and its lane positions.
			for (int i = 0; i < ROW_MULTIPLIER; i++) {

				// Each call writes the row before rowIndex at the ratio remembered from the
				// previous call. Calls (1, 2.0) then (2, 2.5) write row 1 from PathPoints[2] with
				// t = 0.
				int vertexOffset = (rowIndex + i) * NB_COLS;
				int baseIndex = (int)m_LastPointRatio;
				// Clamping keeps a ratio on the final point from reading past the end of the list.
				int nextIndex = Mathf.Min(baseIndex + 1, PathPoints.Count - 1);
				// The fractional part of the ratio: a ratio of 2.5 gives baseIndex 2 and t 0.5.
				float lerpT = m_LastPointRatio - (int)m_LastPointRatio; 
				
				// Buffer recreation.
				m_LerpedLaneOffsetAlloc = new Vector3[Mathf.Min(PathLaneOffsets[baseIndex].Length, PathLaneOffsets[nextIndex].Length)];
				
				for (int j = 0; j < m_LerpedLaneOffsetAlloc.Length; j++) {
					m_LerpedLaneOffsetAlloc[j] = Vector3.LerpUnclamped(PathLaneOffsets[baseIndex][j], PathLaneOffsets[nextIndex][j], lerpT);
				}
				
				UpdateMeshRow(vertexOffset, Vector3.Lerp(PathPoints[baseIndex], PathPoints[nextIndex], lerpT), m_LerpedLaneOffsetAlloc);

				// Adding intermediate ratio for vertex count adjustment.
				m_LastPointRatio += detailledRatio;
			}
		}
		// Updating last added value.
		m_LastPointRatio = pathPointRatio;
		
		// Setting to false, signifiyng that if the function is called again, it is not for the first point of a path.	
		m_IsFirstPoint = false;
	}

	public void UpdatePathMesh() {
		// Stays true while the scan is still in the unwritten rows at the end of the mesh.
		bool reachedUpdatedRows = true;

		// Motion has been applied to the local path children.
		// The start is offset to compensate.
		m_VectorAlloc = VertexMeshPosition(PathPoints[PathPoints.Count - 1]);
		// Scans backward so that each row's following row already has its cliff alpha and UVs when
		// AdjustUvsForLaneCliff reads them.
		for (int i = m_VertexRowOnPath.Length - 1; i >= 0; i--) {
			int rowStartIndex = i * ROW_MULTIPLIER * NB_COLS;

			if (m_VertexRowOnPath[i]) {

				// Cleared so the flag reflects only the next frame's writes.
				m_VertexRowOnPath[i] = false;
				reachedUpdatedRows = false;

				// Column 1 drives columns 0 and 2, 4 drives 5, and 8 drives 7 and 9, while 3 and 6
				// stand alone.
				AdjustUvsForLaneCliff(rowStartIndex, 1, 0, 2);
				AdjustUvsForLaneCliff(rowStartIndex, 3);
				AdjustUvsForLaneCliff(rowStartIndex, 4, 5);
				AdjustUvsForLaneCliff(rowStartIndex, 6);
				AdjustUvsForLaneCliff(rowStartIndex, 8, 7, 9);

			} else if (reachedUpdatedRows) {

				// The last row holds only NB_COLS vertices, because the vertex row count is units
				// × ROW_MULTIPLIER + 1.
				if (i == m_VertexRowOnPath.Length - 1) {
					rowStartIndex = i * ROW_MULTIPLIER * NB_COLS;
					for (int k = 0; k < NB_COLS; k++) {
						// Collapsing unused rows onto the final path point leaves them as
						// zero-area triangles.
						m_Vertices[rowStartIndex + k] = m_VectorAlloc;
					}
				}
				else {
					for (int k = 0; k < ROW_MULTIPLIER; k++) {
						rowStartIndex = (i * ROW_MULTIPLIER + k) * NB_COLS;

						for (int j = 0; j < NB_COLS; j++) {
							m_Vertices[rowStartIndex + j] = m_VectorAlloc;
						}
					}
				}
			} else {
				// Rows before the written block are left untouched.
				break;
			}
		}

		UpdateMeshFilter();

		// Uv offset animation.
		m_TextureOffset.x = 0f;
		// Scrolls the texture backward by the forward movement for the frame.
		m_TextureOffset.y -= FrameUpdateVariables.m_ForwardUnitMovement * ROW_MULTIPLIER * m_TextureScale.y / MeshDepth;
		UpdateTextureOffset();
		// Must follow the row updates so that the next frame's first SetRowPosition call only
		// records its ratio.
		m_IsFirstPoint = true;
	}

	public static Vector3[] SetPathLaneOffsets(float[] laneHeights) {
		// Example: heights {2, 2, 5} give columns 0–4 at y 2; column 5 at 2, column 6 at 3.5 and
		// column 7 at 5, each jittered; columns 8–9 at 5.
		Vector3[] validatedLaneOffsets = new Vector3[NB_COLS];
		
        m_StaticOffsetPosAlloc = Vector3.zero;
		m_StaticOffsetPosAlloc.x = -MESH_EXTENTS;
		// An empty array puts every column at y 0.
		m_StaticOffsetPosAlloc.y = laneHeights.Length > 0 ? laneHeights[0] : 0;

		validatedLaneOffsets[0] = m_StaticOffsetPosAlloc;
		m_StaticOffsetPosAlloc.x += LANE_TO_LANE_DISTANCE;
		validatedLaneOffsets[1] = m_StaticOffsetPosAlloc;

		m_StaticOffsetPosAlloc.x = -LANE_EXTENT;
		// Equal or missing heights leave columns 2–4 on one point with no jitter.
		if (laneHeights.Length > 1 && laneHeights[0] != laneHeights[1]) {
			validatedLaneOffsets[2] = m_StaticOffsetPosAlloc + AddPositionRandomness();

			m_StaticOffsetPosAlloc.y = laneHeights.Length > 1 ? (laneHeights[0] + laneHeights[1]) * 0.5f : 0;
			// A height gap of 4 gives vertical jitter up to 1 and horizontal jitter up to min(0.7,
			// 1) = 0.7.
			float maxHeightDiff = laneHeights.Length > 1 ? Mathf.Abs(laneHeights[0] - laneHeights[1]) * MAX_VERTICAL_MULTIPLIER : 0;
			validatedLaneOffsets[3] = m_StaticOffsetPosAlloc + AddPositionRandomness(maxHeightDiff);

			m_StaticOffsetPosAlloc.y = laneHeights.Length > 1 ? (laneHeights[1]) : 0;
			validatedLaneOffsets[4] = m_StaticOffsetPosAlloc + AddPositionRandomness();
		} else {
			validatedLaneOffsets[2] = m_StaticOffsetPosAlloc;
			validatedLaneOffsets[3] = m_StaticOffsetPosAlloc;
			validatedLaneOffsets[4] = m_StaticOffsetPosAlloc;
		}

		m_StaticOffsetPosAlloc.x = LANE_EXTENT;
		if (laneHeights.Length > 2 && laneHeights[1] != laneHeights[2]) {
			validatedLaneOffsets[5] = m_StaticOffsetPosAlloc + AddPositionRandomness();

			m_StaticOffsetPosAlloc.y = laneHeights.Length > 2 ? (laneHeights[1] + laneHeights[2]) * 0.5f : 0;
			float maxHeightDiff = laneHeights.Length > 2 ? Mathf.Abs(laneHeights[1] - laneHeights[2]) * MAX_VERTICAL_MULTIPLIER : 0;
			validatedLaneOffsets[6] = m_StaticOffsetPosAlloc + AddPositionRandomness(maxHeightDiff);

			m_StaticOffsetPosAlloc.y = laneHeights.Length > 2 ? laneHeights[2] : 0;
			validatedLaneOffsets[7] = m_StaticOffsetPosAlloc + AddPositionRandomness();
		} else {
			validatedLaneOffsets[5] = m_StaticOffsetPosAlloc;
			validatedLaneOffsets[6] = m_StaticOffsetPosAlloc;
			validatedLaneOffsets[7] = m_StaticOffsetPosAlloc;
		}

		// Columns 8 and 9 inherit whatever y was set last.
		m_StaticOffsetPosAlloc.x += LANE_TO_LANE_DISTANCE;
		validatedLaneOffsets[8] = m_StaticOffsetPosAlloc;
		m_StaticOffsetPosAlloc.x = MESH_EXTENTS;
		validatedLaneOffsets[9] = m_StaticOffsetPosAlloc;
		return validatedLaneOffsets;
	}

	public void OnSegmentGenerationStarted(Segment segment, float startPos, float endPos) {
        // Registers the segment's z range if it contains a side-scrolling obstacle.
        if (segment.ContainsAtLeastOneObstacle(Segment.SIDE_SCROLLING_OBSTACLE)) {
            MinMaxFloat value = new MinMaxFloat(startPos, endPos);
            m_UseAlternatePathValues.Add(value);
        }
    }

	//---------------------------------------------------------------------//
	// Private Methods
	//---------------------------------------------------------------------//
	private void UpdateMeshRow(int meshVertex, Vector3 pathPosition, Vector3[] laneOffsets) {

        bool useAlternateVertexColors = false;
        for (int i = 0; i < m_UseAlternatePathValues.Count; i++) {
            // The range is half-open: Min is inside it and Max is not.
            if ((pathPosition.z >= m_UseAlternatePathValues[i].Min) && (pathPosition.z < m_UseAlternatePathValues[i].Max)) {
				useAlternateVertexColors = true;
                break;
            }
        }

		if(useAlternateVertexColors) {
            m_AlphaValue = ALTERNATE_PATH;
        } else {
            m_AlphaValue = NORMAL_PATH;
        }

		m_ColourAlloc = MeshGenerator.DEFAULT_VERTEX_COLOR;
		// A small lift that keeps very small height differences from causing floating-point error.
		pathPosition += DEFAULT_POSITION_OFFSET;

		for (int i = 0; i < NB_COLS; i++) {
			m_Vertices[meshVertex + i] = VertexMeshPosition(pathPosition + laneOffsets[i]);
			if (i == 3) {
				// Cliff texture.
				if (laneOffsets[i].y >= laneOffsets[i - 1].y) {
					m_ColourAlloc = GetExtrudedVertexColor(-LANE_EXTENT + -laneOffsets[i].x);
				} else {
					m_ColourAlloc = GetExtrudedVertexColor(LANE_EXTENT + laneOffsets[i].x);
				}
			} else if (i == 6) {
				// Column 6 is compared with column 7, mirroring column 3.
				if (laneOffsets[i].y >= laneOffsets[i + 1].y) {
					m_ColourAlloc = GetExtrudedVertexColor(laneOffsets[i].x - LANE_EXTENT);
				} else {
					m_ColourAlloc = GetExtrudedVertexColor((LANE_EXTENT - laneOffsets[i].x));
				}
			} else {
				m_ColourAlloc = GetVertexColor(laneOffsets[i].y);
			}
            // The alpha tag overrides whatever alpha the colour helper returned.
            m_ColourAlloc.a = m_AlphaValue;
			m_Colours[meshVertex + i] = m_ColourAlloc;
		}
		
		
	}

	private Color32 GetVertexColor(float laneHeightOffset) {
		// The sign chooses the height or depth channel maxima; the second overload below picks
		// extrusion or intrusion the same way.
		return GetVertexColor(laneHeightOffset >= 0 ? m_MaxHeightPerChannel : m_MaxDepthPerChannel, laneHeightOffset);
	}

	private Color32 GetExtrudedVertexColor(float extrusionOffset) {
		return GetVertexColor(extrusionOffset >= 0 ? m_MaxExtrusionPerChannel : m_MaxIntrusionPerChannel, extrusionOffset);
	}

	private void AdjustUvsForLaneCliff(int rowIndex, int indexOffset, params int[] otherAffectedOffsets) {

		int affectedVertex = rowIndex + indexOffset;
		m_VectorAlloc = Vector3.zero;
		float angleA = 0;
		float angleB = 0;

		// angleA is the slope from the previous row to this vertex; the first row has no previous
		// row and keeps 0.
		if (affectedVertex - NB_COLS >= 0) {
			m_VectorAlloc = m_Vertices[affectedVertex] - m_Vertices[affectedVertex - NB_COLS];
			// The angle is measured above the forward axis: a rise of 4 over 1 gives about 76°,
			// which is past the limit.
			angleA = Mathf.Atan2(m_VectorAlloc.y, m_VectorAlloc.z) * Mathf.Rad2Deg;
		}

		bool previousLaneOnCliff = false;
		if (angleA > ANGLE_LIMIT) {
			m_Colours[affectedVertex].a = GetChasmAlpha(m_Colours[affectedVertex].a);

			/*	Problem: creating cliff condenses vertice on top of each others.
				Dropping offs upon creation causes some spikes, which could be pleasant and allow us to create new part of the terrain over current spikes,
				but it creates some weirdness with trees spawned on floating corners and obviously more jagged.
				Idea: lowest vertex friend, position of highest friend * multiplier, to emulate falldown. */
			if (affectedVertex + NB_COLS < m_Vertices.Length) {
				previousLaneOnCliff = true;
				// Pulls the next row's vertex toward the cliff top, which softens the spike the
				// cliff leaves behind.
				m_Vertices[affectedVertex + NB_COLS] = Vector3.LerpUnclamped(m_Vertices[affectedVertex], m_Vertices[affectedVertex + NB_COLS], m_VertexRepositioningRatio);
			}

			// Avoiding uv adjusments for chasm path.
			if (affectedVertex + NB_COLS < m_Vertices.Length) {
				// Acts only when the next row already carries a chasm alpha. UV2.y then
				// accumulates down the cliff: a next row at 0.2 plus a length of 3 gives 0.7.
				if(m_Colours[affectedVertex + NB_COLS].a == 0 || m_Colours[affectedVertex + NB_COLS].a == 255) {
					m_UVs2[affectedVertex].y = Mathf.Clamp01(m_UVs2[affectedVertex + NB_COLS].y + m_VectorAlloc.magnitude / CLIFF_TEXTURE_HEIGHT);
				}
			}
		} else {
			if (affectedVertex + NB_COLS < m_Vertices.Length) {
				m_VectorAlloc = m_Vertices[affectedVertex + NB_COLS] - m_Vertices[affectedVertex];
				// angleB is the slope from this vertex to the next row.
				angleB = Mathf.Atan2(m_VectorAlloc.y, m_VectorAlloc.z) * Mathf.Rad2Deg;
			}

			if (angleB > ANGLE_LIMIT) {
				m_Colours[affectedVertex].a = GetChasmAlpha(m_Colours[affectedVertex].a);

				if (affectedVertex + NB_COLS < m_Vertices.Length) {
					// Avoiding uv adjusments for chasm path.
					if (m_Colours[affectedVertex + NB_COLS].a == 0 || m_Colours[affectedVertex + NB_COLS].a == 255) {
						m_UVs2[affectedVertex].y = Mathf.Clamp01(m_UVs2[affectedVertex + NB_COLS].y + m_VectorAlloc.magnitude / CLIFF_TEXTURE_HEIGHT);
					}
				}
			} else {
				// Non-cliff vertices reset to the bottom of the cliff texture.
				m_UVs2[affectedVertex].y = 0;
			}
		}

		int convergingIndex = 0;
		for (int j = 0; j < otherAffectedOffsets.Length; j++) {
			convergingIndex = rowIndex + otherAffectedOffsets[j];
			// The companion columns copy the driver's UV and alpha, and they get the same pull
			// when the cliff pull ran.
			m_UVs2[convergingIndex].y = m_UVs2[affectedVertex].y;
			m_Colours[convergingIndex].a = m_Colours[affectedVertex].a;
			if (previousLaneOnCliff && convergingIndex + NB_COLS < m_Vertices.Length) {
				m_Vertices[convergingIndex + NB_COLS] = Vector3.LerpUnclamped(m_Vertices[convergingIndex], m_Vertices[convergingIndex + NB_COLS], m_VertexRepositioningRatio);
			}
		}

		// A drop-off is a vertex that is not on a steep descent from the previous row but falls
		// more steeply than -75° to the next row.
		if (angleA > -ANGLE_LIMIT && angleB < -ANGLE_LIMIT) {
			if (!COLS_TO_IGNORE_FOR_DROPOFF_COLOUR.Contains(indexOffset)) {
				SetVertexToDropOffColour(affectedVertex);
			}

			for (int i = 0; i < otherAffectedOffsets.Length; i++) {
				if (!COLS_TO_IGNORE_FOR_DROPOFF_COLOUR.Contains(otherAffectedOffsets[i])) {
					SetVertexToDropOffColour(rowIndex + otherAffectedOffsets[i]);
				}
			}
		} 
	}

	private byte GetChasmAlpha(byte vertexAlpha) {
		return (byte)((vertexAlpha == NORMAL_PATH) ? 0 : 255);
	}

	private void SetVertexToDropOffColour(int index) {
		// Only RGB changes, so the alpha tag stays intact.
		m_Colours[index].r = m_DropOffColor.r;
		m_Colours[index].g = m_DropOffColor.g;
		m_Colours[index].b = m_DropOffColor.b;

		int affectedIndex = 0;
		m_ColourAlloc = Color.white;
		for (int i = 0; i < DROP_OFF_GRADIENT.Count; i++) {
			// Rows 1, 2 and 3 before the drop blend toward the drop-off colour with weights 1,
			// 0.66 and 0.33; rows before the mesh start are skipped.
			affectedIndex = NbCols * (i + 1);
			if (index - affectedIndex >= 0) {
				m_ColourAlloc = Color32.LerpUnclamped(m_Colours[index - affectedIndex], m_DropOffColor, DROP_OFF_GRADIENT[i]);
				m_Colours[index - affectedIndex].r = m_ColourAlloc.r;
				m_Colours[index - affectedIndex].g = m_ColourAlloc.g;
				m_Colours[index - affectedIndex].b = m_ColourAlloc.b;
			}
		}
	}

	private static Vector3 AddPositionRandomness() {
		// Jitter of up to 0.35 on x only.
		return AddPositionRandomness(0.35f, 0, 0);
	}

	private static Vector3 AddPositionRandomness(float maxVertical) {
		// Horizontal and depth jitter are capped both by 0.7 and by the vertical amount.
		float maxHorizontal = Mathf.Min(MAX_HORIZONTAL_RANDOMNESS, maxVertical);
		return AddPositionRandomness(maxHorizontal, maxVertical, maxHorizontal);	
	}

	private static Vector3 AddPositionRandomness(float maxHorizontal, float maxVertical, float maxDepth) {
		// Scaling a point inside the unit sphere per axis keeps the jitter within an ellipsoid.
		m_RndVectorAlloc = Random.insideUnitSphere;
		m_RndVectorAlloc.x *= maxHorizontal;
		m_RndVectorAlloc.y *= maxVertical;
		m_RndVectorAlloc.z *= maxDepth;
		return m_RndVectorAlloc;
	}
	

}
