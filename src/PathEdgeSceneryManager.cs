/*
 * Lines both edges of the path mesh with props, one path segment at a time. For each pair of
 * consecutive path vertices, SpawnScenery maps both vertices to path mesh rows and samples the
 * edge vertices at column 0 and MeshWidth. From those points it fills left and right parameters
 * with heights, a stretch scale and a rotation, then each PropLayer rolls separately for each side
 * and batches the fetched mesh. OnFirstVisibleRow adds single end props when visibility turns on.
 * A tier method must run before spawning, because it gives each layer the frequency calculator
 * that ShouldSpawn reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PathEdgeSceneryManager : PathSceneryManager
{
	private const float EDGE_SPACING_PADDING = 0.1f; // extra padding between edge bounders and prop

	/// <summary>
	/// Scale multiplier that negates x, mirroring right-side props across their local x axis.
	/// </summary>
	private static readonly Vector3 FLIPPED_VECTOR = new Vector3(-1, 1, 1);
	/// <summary>
	/// World up axis; every rotation built in this class is a yaw about it.
	/// </summary>
	private static readonly Vector3 ROTATION_AXIS = new Vector3(0, 1, 0);
	
	#region Public Properties
	
	#endregion
	
	#region Exposed Members
	
	/// <summary>
	/// Prop ids for the single end pieces added at the first visible row; AddEndProp skips a side
	/// whose id is empty.
	/// </summary>
	[Header("Scenery Ends")]
	[SerializeField] private string m_FirstPropLeft = string.Empty;
	[SerializeField] private string m_FirstPropRight = string.Empty;
	
	[Header("Asset Parameters")]

	[SerializeField] private PropAssetParameters m_DefaultParameters = new PropAssetParameters();

	/// <summary>
	/// Layers are processed in list order for every segment, and each spawns at most one prop per
	/// side.
	/// </summary>
	[Header("Layers")]

	[SerializeField] private List<PropLayer> m_PropLayers = new List<PropLayer>();
	
	#endregion
	
	#region Properties
	
	#endregion
	
	#region Unity Methods
	
	#endregion
	
	#region Control Methods
	
	/// <summary>
	/// Turns on rotation and scaling in the shared default parameters, which every segment's left
	/// and right parameters start from.
	/// </summary>
	public override void Initialize(TerrainGenerator terrain, TerrainSculptor sculptor)
	{
		base.Initialize(terrain, sculptor);

		m_DefaultParameters.m_ApplyRotation = true;
		m_DefaultParameters.m_ApplyScaling = true;
	}
	
	#endregion
	
	#region Implementation Methods
	
	/// <summary>
	/// Scratch state reused across segments and by AddEndProp, which overwrites the left fields;
	/// SpawnScenery recomputes them after its base call, so that overwrite does not carry into the
	/// segment.
	/// </summary>
	private PropAssetParameters leftPropAssetParameters;
	private PropAssetParameters rightPropAssetParameters;

	private PropAssetManager tempProp;

	private Vector3 currLeftPathPt = Vector3.zero;
	private Vector3 nextLeftPathPt = Vector3.zero;
	private Vector3 leftVect = Vector3.zero;

	private Vector3 currRightPathPt = Vector3.zero;
	private Vector3 nextRightPathPt = Vector3.zero;
	private Vector3 rightVect = Vector3.zero;

	private Coord2 tempCoord = Coord2.zero;

	private Vector3 tempVect = Vector3.zero;

	/// <summary>
	/// The base call runs first because it updates the visibility ratio and may fire
	/// OnFirstVisibleRow, so the visibility test below sees the updated value.
	/// </summary>
	protected override void SpawnScenery(Coord2 pathVertex, Coord2 nextPathVertex)
	{
		base.SpawnScenery(pathVertex, nextPathVertex);

		// Skips the segment when visibility is zero or either vertex has no path mesh row in the
		// cached map, since the dictionary lookups below would throw.
		if (VisibilityProbability > 0f && m_PathPositionCoordinates != null && m_PathPositionCoordinates.ContainsKey(pathVertex) && m_PathPositionCoordinates.ContainsKey(nextPathVertex))
		{
			// create prop params for this given path segment
			leftPropAssetParameters = SetPropAssetParamsForRow(m_DefaultParameters, pathVertex, nextPathVertex);
			// Both sides start from the same row parameters and then get their own heights, scale
			// and rotation.
			rightPropAssetParameters = SetPropAssetParamsForRow(m_DefaultParameters, pathVertex, nextPathVertex);
			
			// current and next left path points
			tempCoord.x = 0;
			
			// The row comes from each vertex's path point info; column 0 is the left edge.
			tempCoord.y = m_PathPositionCoordinates[pathVertex].PathMeshRow;
			currLeftPathPt = m_PathMesh.GetMeshVertexPosition(tempCoord);
			
			tempCoord.y = m_PathPositionCoordinates[nextPathVertex].PathMeshRow;
			nextLeftPathPt = m_PathMesh.GetMeshVertexPosition(tempCoord);
			
			// set left vertices to path coordinates
			leftPropAssetParameters.m_LowerRightVertex = currLeftPathPt.y;
			// The lower edge takes the current point's height and both upper corners take the next
			// point's height.
			leftPropAssetParameters.m_UpperLeftVertex = nextLeftPathPt.y;
			leftPropAssetParameters.m_UpperRightVertex = nextLeftPathPt.y;
			
			// calculate scale fit to next vertex
			leftVect = nextLeftPathPt - currLeftPathPt;
			// Flattening before normalizing keeps height change out of both the stretch and the
			// Atan2 angle used later.
			leftVect.y = 0;
			tempVect = leftVect.normalized;

			tempVect *= m_Terrain.MeshUnitLength + EDGE_SPACING_PADDING;

			// For a segment with horizontal length, the magnitude is MeshUnitLength plus padding,
			// so x scale is (L + 0.1) / L; with a unit length of 30 that is 30.1 / 30, about
			// 1.003. y and z stay at 1.
			tempVect.x = tempVect.magnitude / m_Terrain.MeshUnitLength;
			tempVect.y = tempVect.z = 1;
			
			leftPropAssetParameters.SetScaling(false, tempVect);

			// current and next right path points
			tempCoord.x = m_PathMesh.MeshWidth;
			
			// Same sampling on the right edge, at column MeshWidth.
			tempCoord.y = m_PathPositionCoordinates[pathVertex].PathMeshRow;
			currRightPathPt = m_PathMesh.GetMeshVertexPosition(tempCoord);
			
			tempCoord.y = m_PathPositionCoordinates[nextPathVertex].PathMeshRow;
			nextRightPathPt = m_PathMesh.GetMeshVertexPosition(tempCoord);
			
			// set right vertices to path coordinates
			rightPropAssetParameters.m_LowerRightVertex = currRightPathPt.y;
			rightPropAssetParameters.m_UpperLeftVertex = nextRightPathPt.y;
			rightPropAssetParameters.m_UpperRightVertex = nextRightPathPt.y;
			
			// calculate scale fit to next vertex
			rightVect = nextRightPathPt - currRightPathPt;
			rightVect.y = 0;
			tempVect = rightVect.normalized;

			tempVect *= m_Terrain.MeshUnitLength + EDGE_SPACING_PADDING;

			tempVect.x = tempVect.magnitude / m_Terrain.MeshUnitLength;
			tempVect.y = tempVect.z = 1;
			
			// Negating x makes a right prop the mirror of a left one with the same stretch.
			rightPropAssetParameters.SetScaling(false, Vector3.Scale(FLIPPED_VECTOR, tempVect) );

			tempProp = null;

			// for all layers
			for (int propIndex = 0; propIndex < m_PropLayers.Count; propIndex++)
			{
				#region Left Side Props
				
				// ShouldSpawn is rolled separately for each side, so one layer resets or advances
				// its calculator twice per segment, and the right roll sees the state the left
				// roll left behind.
				if (m_PropLayers[propIndex].ShouldSpawn() )
				{
					// PropId picks a random id from the layer's list on every read, so the two
					// sides may draw different props; a null fetch skips that side.
					tempProp = FetchProp(m_PropLayers[propIndex].PropId);
					
					// Spawn x moves by 6.5 - MaxOffset.Distance + LayerOffset, added on the left
					// and subtracted on the right; with MaxOffset 2 and LayerOffset 1, the left
					// prop shifts +5.5 in x and the right one -5.5.
					if (tempProp != null)
					{
						// adjust spawn position by number of vertices that were taken up plus layer offset
						leftPropAssetParameters.m_SpawnPosition = currLeftPathPt;
						
						// offsetting the path width since that doesn't necessarily guarantee that we are going to be at the right location
						leftPropAssetParameters.m_SpawnPosition.x += 6.5f - leftPropAssetParameters.MaxOffset.Distance + m_PropLayers[propIndex].LayerOffset;
						
						// checking rotation
						if (m_PropLayers[propIndex].FollowPathAngle)
						{
							// adjust rotation to follow local path rotation
							leftPropAssetParameters.SetRotation(false, Quaternion.AngleAxis(-Mathf.Atan2(leftVect.z, leftVect.x) * Mathf.Rad2Deg, ROTATION_AXIS) );
						}
						else
						{
							// adjust to rotation angle parameter
							leftPropAssetParameters.SetRotation(false, m_PropLayers[propIndex].LeftSideRotation);
						}
						
						// add to batch
						m_SortedBatchControllers[tempProp.name].AddToBatch
						(
							tempProp.Mesh,
							leftPropAssetParameters.m_SpawnPosition,
							tempProp.GetLocalTransforms(leftPropAssetParameters)
						);
					}
				}
				
				#endregion
				
				#region Right Side Props
				
				if (m_PropLayers[propIndex].ShouldSpawn() )
				{
					tempProp = FetchProp(m_PropLayers[propIndex].PropId);
					
					// With FollowPathAngle, the left yaw is minus the atan2(z, x) angle of the
					// flattened segment in degrees, and the right yaw is 180 minus that angle. A
					// segment heading straight along +z gives 90, so left is -90 and right is +90.
					// Otherwise the layer's fixed rotations are used, and right props also shift
					// an extra 2.6 in x.
					if (tempProp != null)
					{
						// adjust spawn position by number of vertices that were taken up plus layer offset
						rightPropAssetParameters.m_SpawnPosition = currRightPathPt;
						
						// offsetting the path width since that doesn't necessarily guarantee that we are going to be at the right location
						rightPropAssetParameters.m_SpawnPosition.x -= 6.5f - rightPropAssetParameters.MaxOffset.Distance + m_PropLayers[propIndex].LayerOffset;
						
						// checking rotation
						if (m_PropLayers[propIndex].FollowPathAngle)
						{
							// adjust rotation to follow local path rotation
							rightPropAssetParameters.SetRotation(false, Quaternion.AngleAxis(180-Mathf.Atan2(rightVect.z, rightVect.x) * Mathf.Rad2Deg, ROTATION_AXIS) );
						}
						else
						{
							// adjust to rotation angle parameter
							rightPropAssetParameters.SetRotation(false, m_PropLayers[propIndex].RightSideRotation);
							rightPropAssetParameters.m_SpawnPosition.x -= 2.6f;
						}
						
						// add to batch
						m_SortedBatchControllers[tempProp.name].AddToBatch
						(
							tempProp.Mesh,
							rightPropAssetParameters.m_SpawnPosition,
							tempProp.GetLocalTransforms(rightPropAssetParameters)
						);
					}
				}
				
				#endregion
			}
		}
	}
	
	/// <summary>
	/// Fires once when visibility rises from zero and adds one end prop per edge, using the same
	/// row lookup guard as SpawnScenery.
	/// </summary>
	protected override void OnFirstVisibleRow(Coord2 pathVertex, Coord2 nextPathVertex)
	{
		base.OnFirstVisibleRow(pathVertex, nextPathVertex);

		// spawn edge pieces 
		if (m_PathPositionCoordinates != null && m_PathPositionCoordinates.ContainsKey(pathVertex) && m_PathPositionCoordinates.ContainsKey(nextPathVertex) )
		{
			// left wall
			AddEndProp(m_FirstPropLeft, 0, pathVertex, nextPathVertex);
			
			// right wall
			AddEndProp(m_FirstPropRight, m_PathMesh.MeshWidth, pathVertex, nextPathVertex);
		}
	}

	/// <summary>
	/// Places one unscaled, unrotated prop at edge column xVertex of the current row, with corner
	/// heights taken from the current and next rows; it reuses the left scratch fields for both
	/// edges.
	/// </summary>
	private void AddEndProp(string propId, int xVertex, Coord2 pathVertex, Coord2 nextPathVertex)
	{
		if (!string.IsNullOrEmpty(propId))
		{
			// current and next left path points
			tempCoord.x = xVertex;
			
			tempCoord.y = m_PathPositionCoordinates[pathVertex].PathMeshRow;
			currLeftPathPt = m_PathMesh.GetMeshVertexPosition(tempCoord);
			
			tempCoord.y = m_PathPositionCoordinates[nextPathVertex].PathMeshRow;
			nextLeftPathPt = m_PathMesh.GetMeshVertexPosition(tempCoord);

			leftPropAssetParameters = SetPropAssetParamsForRow(m_DefaultParameters, pathVertex, nextPathVertex);

			tempProp = FetchProp(propId);
			
			if (tempProp != null)
			{
				leftPropAssetParameters.SetScaling(false, Vector3.one);
				leftPropAssetParameters.SetRotation(false, Quaternion.identity);

				leftPropAssetParameters.m_SpawnPosition = currLeftPathPt;
				leftPropAssetParameters.m_LowerRightVertex = currLeftPathPt.y;
				leftPropAssetParameters.m_UpperLeftVertex = nextLeftPathPt.y;
				leftPropAssetParameters.m_UpperRightVertex = nextLeftPathPt.y;
				
				// add to batch
				m_SortedBatchControllers[tempProp.name].AddToBatch
				(
					tempProp.Mesh,
					leftPropAssetParameters.m_SpawnPosition,
					tempProp.GetLocalTransforms(leftPropAssetParameters)
				);
			}
		}
	}
	
	/// <summary>
	/// Gives every layer a calculator for the tier from its own frequency dictionary, falling back
	/// to starting probability 0.3 and 5 cycles when that dictionary is empty; Initialize also
	/// rebuilds the fixed side rotations.
	/// </summary>
	private void SetLayerFrequencies(TieredOptimizationHelper.eDeviceClass deviceClass)
	{
		for (int i = 0; i < m_PropLayers.Count; ++i)
		{
			m_PropLayers[i].Initialize(CreatePropFrequencyCalculator(m_PropLayers[i].FrequencyDictionary, deviceClass) );
		}
	}

	/// <summary>
	/// In this class, layer calculators are created by these tier overrides, and ShouldSpawn reads
	/// the calculator, so one of them has to run before spawning.
	/// </summary>
	public override void HighEndOptimization()
	{
		base.HighEndOptimization();

		// layers on both sides
		SetLayerFrequencies(TieredOptimizationHelper.eDeviceClass.HIGH_END);
	}
	
	public override void MidEndOptimization()
	{
		base.MidEndOptimization();

		// layers on both sides
		SetLayerFrequencies(TieredOptimizationHelper.eDeviceClass.MID_END);
	}
	
	public override void LowEndOptimization()
	{
		base.LowEndOptimization();

		// layers on both sides
		SetLayerFrequencies(TieredOptimizationHelper.eDeviceClass.LOW_END);
	}
	
	#endregion
	
	#region Debug Methods
	
	#endregion
	
	#region Protected Methods
	
	#endregion
	
	#region Private Methods
	
	#endregion
	
	#region Event Handlers
	
	#endregion
	
	#region Private Classes
	#endregion

	// Defines a single layer of props
	[Serializable]
	public class PropLayer
	{
		#region Constructors
		
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// The int Random.Range excludes its upper bound, so each id in the list is equally likely.
		/// </summary>
		public string PropId { get { return m_PropIds[UnityEngine.Random.Range(0, m_PropIds.Count)]; } }
		public float LayerOffset { get { return m_LayerOffset; } }
		public bool FollowPathAngle { get { return m_FollowPathAngle; } }
		public Quaternion LeftSideRotation { get { return m_LeftSideRotation; } }
		public Quaternion RightSideRotation { get { return m_RightSideRotation; } }
		public TieredOptimizationDictionaries.OptimizedFrequencies FrequencyDictionary { get { return m_Frequency; } }
		#endregion
		
		#region Exposed Members
		
		[Header("Offset")]
		
		[SerializeField] private float m_LayerOffset = 0f;
		
		[Header("Rotation")]
		
		[SerializeField] private bool m_FollowPathAngle = false;
		
		[SerializeField] private List<string> m_PropIds = new List<string>();
		/// <summary>
		/// Degrees for the fixed side rotations built in Initialize: left yaws by minus this angle
		/// and right by plus it, so the default 90 gives -90 and +90.
		/// </summary>
		[SerializeField] private float m_RotationAngle = 90f;
		
		[Header("Frequency")]
		
		[SerializeField] private TieredOptimizationDictionaries.OptimizedFrequencies m_Frequency = new TieredOptimizationDictionaries.OptimizedFrequencies();
		
		/// <summary>
		/// Set only by Initialize; ShouldSpawn reads it.
		/// </summary>
		private FrequencyCalculator m_Calculator = null;

		private Quaternion m_LeftSideRotation = Quaternion.identity;
		private Quaternion m_RightSideRotation = Quaternion.identity;

		#endregion
		
		#region Control Methods
		
		public void Initialize(FrequencyCalculator frequencyCalculator)
		{
			m_Calculator = frequencyCalculator;
			m_LeftSideRotation = Quaternion.AngleAxis(-m_RotationAngle, ROTATION_AXIS);
			m_RightSideRotation = Quaternion.AngleAxis(m_RotationAngle, ROTATION_AXIS);
		}
		
		/// <summary>
		/// Random.value lies in [0,1], and a roll of exactly 0 never counts. The roll succeeds when
		/// it is at most the current probability, or when the calculator is forced. Success resets
		/// the calculator and failure advances it one cycle; with probability 0.3, a roll of 0.25
		/// spawns, while 0.5 does not unless forced.
		/// </summary>
		public bool ShouldSpawn()
		{
			float roll = UnityEngine.Random.value;

			if ((roll != 0f && roll <= m_Calculator.CurrentProbability) || m_Calculator.IsForced)
			{
				m_Calculator.Reset();
				return true;
			}
			else
			{
				m_Calculator.IncrementCycle();
				return false;
			}
		}
		
		#endregion
	}
}
