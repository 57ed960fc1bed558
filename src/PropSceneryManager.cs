/*
 * Scatters props on terrain vertices on both sides of the path, one path segment at a time.
 * SpawnScenery turns the path vertex into a column window. SpawnSceneryLoop walks that window,
 * filtering by border margin, distance from the path, and row and column spacing.
 * AssignPropToPosition then rolls the frequency, jitters the vertex and batches the prop at each
 * spawn position. A tier method sets the calculator and prop distance, and Initialize converts
 * that distance to units, so the tier must run first for it to take effect.
 */
using UnityEngine;
using System;

public class PropSceneryManager : SceneryManager
{
	
	protected const float MAX_GENERATION_PT = -1f;
		
	#region Exposed Members
	
	[Header("Prop Management")]
	
	[SerializeField] protected TieredOptimizationDictionaries.OptimizedFrequencies m_PropFrequencies = new TieredOptimizationDictionaries.OptimizedFrequencies();
	[SerializeField] protected TieredOptimizationDictionaries.OptimizedFloatValues m_OptimizedPropDistances = new TieredOptimizationDictionaries.OptimizedFloatValues();
	/// <summary>
	/// Defaults to 1; tier methods replace it, and an empty distance dictionary also yields 1.
	/// </summary>
	protected float m_DistanceBetweenProps = 1f;
	
	[SerializeField] protected PropAssetParameters m_PropAssetParameters = new PropAssetParameters();
	
	protected int m_PropSpacingUnits = 2; // Math.Ceil(m_DistanceBetweenProps / terrain MeshUnitLength)
	
	protected int m_PropMarginUnits = 1; // Math.Floor(halfOfPropSpacing)
	
	protected FrequencyCalculator m_PropFrequency = null; // generates props based on probability/cycles
	protected int m_LastGeneratedRow = 0; // last path row that we added a prop to
	protected int m_LastGeneratedCol = 0; // last path column that we added a prop to
	
	#endregion
	
	#region Public Properties
	
	protected MinMaxInt OffsetRangeFromPathVertex { get; set; } // The offset from the path vertex (based from placement parameters)
	
	#endregion
	
	#region Properties
	
	#endregion
	
	#region Unity Methods
	
	#endregion
	
	#region Control Methods
	
	/// <summary>
	/// Spacing is ceil(distance / unit length), and the margin is half of it rounded down: a
	/// distance of 45 with unit length 30 gives spacing 2 and margin 1. The offset range converts
	/// MinOffset to whole units rounded down and MaxOffset rounded up, using the mesh width as Max
	/// when MaxOffset is off; with unit length 30, MinOffset 40 and MaxOffset 100 give 1 and 4.
	/// </summary>
	public override void Initialize(TerrainGenerator terrain, TerrainSculptor sculptor)
	{
		base.Initialize(terrain, sculptor);
		
		// prop spacing unit = 1 if (30 / 30 where unitlength is 30 then is 2 if (11 / 30 where unitlength is 30
		m_PropSpacingUnits = Mathf.CeilToInt(m_DistanceBetweenProps / terrain.MeshUnitLength);
		
		// margin = 0 if (1/2 where propSpacing is 1), = 0 if (2/2 where propSpacing is 2), = 1 is (3/2 where propSpacing is 3), 
		m_PropMarginUnits = Mathf.FloorToInt(m_PropSpacingUnits / 2f);
		
		m_SpawnArea.Initialize();
		m_PropAssetParameters.Initialize();
		
		OffsetRangeFromPathVertex = new MinMaxInt
		(
			Mathf.FloorToInt(m_PropAssetParameters.MinOffset.Distance / m_Terrain.MeshUnitLength),
			m_PropAssetParameters.MaxOffset.IsEnabled ? Mathf.CeilToInt(m_PropAssetParameters.MaxOffset.Distance / m_Terrain.MeshUnitLength) : m_Terrain.MeshWidth
		);
	}
	#endregion
	
	#region Implementation Methods
	
	private PropAssetParameters defaultAssetParameters;
	
	private ExtendedMeshGenerator.sSpawnArea m_SpawnArea = new ExtendedMeshGenerator.sSpawnArea();
	private PropAssetManager tempProp;
	
	private Coord2 tempCoord = Coord2.zero;

	protected override void SpawnScenery(Coord2 pathVertex, Coord2 nextPathVertex)
	{
		base.SpawnScenery(pathVertex, nextPathVertex);
		
		// The window spans Max units each side of the path column, one more on the low side,
		// clamped to the mesh; path column 10 with Max 4 gives columns 5 to 14. The required
		// offset with Min 1 and margin 1 is 2.
		int loopMinOffset = Mathf.Max(0, pathVertex.x - OffsetRangeFromPathVertex.Max - 1);
		int loopMaxOffset = Mathf.Min(m_Terrain.MeshWidth-1, pathVertex.x + OffsetRangeFromPathVertex.Max);
		int requiredOffset = OffsetRangeFromPathVertex.Min + m_PropMarginUnits;

		Coord2 lastPropVertex = SpawnSceneryLoop(pathVertex, nextPathVertex, loopMinOffset, loopMaxOffset, requiredOffset);
		CreateAdditionalProps(pathVertex, nextPathVertex, ref lastPropVertex);
	}
	
	/// <summary>
	/// Returns the last column that passed the margin and path-distance tests in this row, whether
	/// or not a prop was placed there, or zero if none did; both hooks receive it.
	/// </summary>
	protected virtual Coord2 SpawnSceneryLoop(Coord2 pathVertex, Coord2 nextPathVertex, int terrainVertex, int vertexLimit, int requiredUnitOffsetFromPath)
	{
		defaultAssetParameters = SetPropAssetParamsForRow(m_PropAssetParameters, pathVertex, nextPathVertex);

		Coord2 lastPropVertexCoord = Coord2.zero;

		// create props based on generation rules
		for( ; terrainVertex <= vertexLimit; terrainVertex++)
		{
			OnSpawnSceneryLoopStarted(terrainVertex, pathVertex);
			defaultAssetParameters = SetPropAssetParamsForVertex(defaultAssetParameters);

			// set visibility
			if( pathVertex.y >= m_PropMarginUnits &&
			    pathVertex.y < m_Terrain.MeshDepth - m_PropMarginUnits &&
			    terrainVertex >= m_PropMarginUnits &&
			    terrainVertex < m_Terrain.MeshWidth - m_PropMarginUnits)
			{
				// required distance between prop and path render
				if (terrainVertex < pathVertex.x - requiredUnitOffsetFromPath || terrainVertex >= pathVertex.x + requiredUnitOffsetFromPath)
				{
					// With path column 10 and a required offset of 2, columns 8 to 11 fail the
					// test above, while 7 and 12 pass.
					lastPropVertexCoord.x = terrainVertex;
					lastPropVertexCoord.y = pathVertex.y;

					// required spacing between props relative to path distance
					if (lastPropVertexCoord.y != m_LastGeneratedRow && lastPropVertexCoord.y % m_PropSpacingUnits == 0)
					{
						// A new row becomes the active one only when its index is a multiple of
						// the spacing, so rows in between get no props. Resetting the column to
						// minus spacing lets column 0 pass the gap test.
						m_LastGeneratedRow = lastPropVertexCoord.y;
						
						// go back min spacing required away from spawned intervals (in x)
						m_LastGeneratedCol = -m_PropSpacingUnits;
					}
					
					// check again for easier readability
					if (lastPropVertexCoord.y == m_LastGeneratedRow && lastPropVertexCoord.x - m_LastGeneratedCol >= m_PropSpacingUnits)
					{
						// The column advances after every attempt, even when the roll places
						// nothing; with spacing 2, the attempts in the example window fall on
						// columns 5, 7, 12 and 14.
						AssignPropToPosition(defaultAssetParameters, lastPropVertexCoord);
						
						m_LastGeneratedCol = lastPropVertexCoord.x;
						m_HasSpawnedScenery = true;
					}
				}
			}
			
			// Runs for every column in the window, including columns the tests above rejected.
			CreateAdditionalPropsAtVertex(terrainVertex, pathVertex, nextPathVertex, ref lastPropVertexCoord);
		}
		return lastPropVertexCoord;
	}
	
	protected virtual void OnSpawnSceneryLoopStarted(int colIndex, Coord2 pathVertex)
	{
	}
	
	protected virtual PropAssetParameters SetPropAssetParamsForVertex(PropAssetParameters defaultParams)
	{
		return defaultParams;
	}
	
	// derived classes have their own code to generate additional props to the set based on lastPropVertexCoord
	protected virtual void CreateAdditionalPropsAtVertex(int colIndex, Coord2 pathVertex, Coord2 nextPathVertex, ref Coord2 lastPropVertex)
	{
	}
	
	// to take terrain mesh params into account once we add all the other props
	protected virtual void CreateAdditionalProps(Coord2 pathVertex, Coord2 nextPathVertex, ref Coord2 lastPropVertex)
	{
	}
	
	// places a fetched prop at the spawn area around the given vertex
	protected void AssignPropToPosition(PropAssetParameters propAssetParams, Coord2 vertexCoord, string propId = "", bool force = false)
	{
		// Zeroing the offset first means a forced fetch, which skips the roll, places the prop on
		// the vertex itself.
		tempCoord.x = tempCoord.y = 0;
		tempProp = null;

		if (force)
		{
			tempProp = FetchProp(propId);
		}
		else
		{
			tempProp = FetchProp(propId, ref tempCoord);
		}
		
		if (tempProp != null)
		{
			// Jitter from the roll shifts the vertex before the spawn area is computed around it.
			vertexCoord += tempCoord;
			
			m_Terrain.SetSpawnArea(ref m_SpawnArea, vertexCoord);
			
			propAssetParams.m_LowerRightVertex = m_SpawnArea.m_LRVertexHeight;
			propAssetParams.m_UpperLeftVertex = m_SpawnArea.m_ULVertexHeight;
			propAssetParams.m_UpperRightVertex = m_SpawnArea.m_URVertexHeight;
			
			// The same prop and parameters are batched once per spawn position, with only the
			// position changing.
			for (int spawnIndex = 0; spawnIndex < m_SpawnArea.m_SpawnPositions.Count; ++spawnIndex)
			{
				propAssetParams.m_SpawnPosition = m_SpawnArea.m_SpawnPositions[spawnIndex];

				m_SortedBatchControllers[tempProp.name].AddToBatch
				(
					tempProp.Mesh,
					propAssetParams.m_SpawnPosition,
					tempProp.GetLocalTransforms(propAssetParams)
				);
			}
		}
	}
	
	/// <summary>
	/// The roll succeeds when it is above 0 and at most the smaller of scenery visibility and
	/// current probability, so visibility 0.5 with probability 0.8 caps the chance at 0.5. Success
	/// resets the calculator and jitters each axis within [-margin, margin], since the int Range
	/// excludes its upper bound; failure advances one cycle.
	/// </summary>
	protected virtual PropAssetManager FetchProp(string propId, ref Coord2 coordOffset)
	{
		float roll = UnityEngine.Random.value;
		if (roll > 0f && roll <= Mathf.Min(VisibilityProbability, m_PropFrequency.CurrentProbability) )
		{
			m_PropFrequency.Reset();

			coordOffset.x = UnityEngine.Random.Range(-m_PropMarginUnits, m_PropMarginUnits + 1);
			coordOffset.y = UnityEngine.Random.Range(-m_PropMarginUnits, m_PropMarginUnits + 1);

			return FetchProp(propId);
		}
		else
		{
			m_PropFrequency.IncrementCycle();
		}
		
		return null;
	}

	/// <summary>
	/// Each tier builds a fresh calculator, which drops any cycle progress, and picks the prop
	/// distance for its device class.
	/// </summary>
	public override void HighEndOptimization()
	{
		base.HighEndOptimization();

		m_PropFrequency = CreatePropFrequencyCalculator(m_PropFrequencies, TieredOptimizationHelper.eDeviceClass.HIGH_END);
		//optimized distances
		m_DistanceBetweenProps = GetOptimizedFloatValue(m_OptimizedPropDistances, TieredOptimizationHelper.eDeviceClass.HIGH_END);
	}
	
	public override void MidEndOptimization()
	{
		base.MidEndOptimization();
		m_PropFrequency = CreatePropFrequencyCalculator(m_PropFrequencies, TieredOptimizationHelper.eDeviceClass.MID_END);
		//optimized distances
		m_DistanceBetweenProps = GetOptimizedFloatValue(m_OptimizedPropDistances, TieredOptimizationHelper.eDeviceClass.MID_END);
	}
	
	public override void LowEndOptimization()
	{
		base.LowEndOptimization();
		m_PropFrequency = CreatePropFrequencyCalculator(m_PropFrequencies, TieredOptimizationHelper.eDeviceClass.LOW_END);
		//optimized distances
		m_DistanceBetweenProps = GetOptimizedFloatValue(m_OptimizedPropDistances, TieredOptimizationHelper.eDeviceClass.LOW_END);
	}

	public override void LowEndAndroidOptimization()
	{
		base.LowEndAndroidOptimization();
		m_PropFrequency = CreatePropFrequencyCalculator(m_PropFrequencies, TieredOptimizationHelper.eDeviceClass.LOW_END_ANDROID);
		//optimized distances
		m_DistanceBetweenProps = GetOptimizedFloatValue(m_OptimizedPropDistances, TieredOptimizationHelper.eDeviceClass.LOW_END_ANDROID);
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
	
	#region Classes
	
	#endregion
}
