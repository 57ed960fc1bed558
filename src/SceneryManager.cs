using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Common base that gates spawning by a fading visibility ratio and feeds path rows from sculpting
/// into SpawnScenery.
/// </summary>
public class SceneryManager : BaseSceneryManager<BatchingAnchor, PropBatchController>
{
	protected const float DEFAULT_PROP_STARTING_PROBABILITY = 0.3f;
	protected const int DEFAULT_PROP_NB_CYCLES_UNTIL_FORCED = 5;

	#region Exposed Members
	
	[Header("Materials Manager")]
	[SerializeField] protected SceneryMaterialsManager m_MaterialsManager = null;
	#endregion
	
	#region Public Properties
	
	public bool IsAppearing
	{
		get { return m_FadeSpeed > 0f; }
		// Fade out always uses a negative speed, whatever the sign of m_FadeOutSpeed, so
		// IsAppearing becomes false.
		set { m_FadeSpeed = value ? m_FadeInSpeed : -Mathf.Abs(m_FadeOutSpeed); }
	}
	#endregion
	
	#region Properties
	protected float m_FadeSpeed = 0f;
	
	protected Dictionary<Coord2, sPathPointInfo> m_PathPositionCoordinates = null;
	
	protected bool m_HasSpawnedScenery = false;
	/// <summary>
	/// Below the clamp minimum the range minimum is returned, and above the clamp maximum the range
	/// maximum; otherwise the ratio is interpolated across the range.
	/// </summary>
	protected float VisibilityProbability
	{
		get
		{
			if (m_VisibilityRatio < m_VisibilityClamp.Min)
			{
				return m_VisibilityRange.Min;
			}
			else if (m_VisibilityRatio > m_VisibilityClamp.Max)
			{
				return m_VisibilityRange.Max;
			}
			return m_VisibilityRange.Lerp(m_VisibilityRatio);
		}
	}
	#endregion

	#region Exposed Members
	[Header("Prop Visibility Control")]
	[SerializeField] protected float m_VisibilityRatio = 1f;
	[SerializeField] protected float m_FadeInSpeed = 1f;
	[SerializeField] protected float m_FadeOutSpeed = -1f;
	[SerializeField] protected MinMaxFloat m_VisibilityRange = new MinMaxFloat(0, 1);
	[SerializeField] protected MinMaxFloat m_VisibilityClamp = new MinMaxFloat(0, 1);
	#endregion
	public SceneryMaterialsManager MaterialsManager { get { return m_MaterialsManager; } }

	#region Unity Methods
	#endregion
	
	#region Control Methods
	
	public override void Initialize(TerrainGenerator terrain, TerrainSculptor sculptor)
	{
		// set base materials manager to have initalize also do it over there
		m_BaseMaterialsManager = m_MaterialsManager;

		base.Initialize(terrain, sculptor);
		
		// listen to when terrain tracing is done so we can build the path overlay structure
		m_Sculptor.OnTerrainSculptingComplete += SpawnScenery;
	}
	
	/// <summary>
	/// Clears the cached path lookup; batches are finished only if something was spawned since the
	/// last call.
	/// </summary>
	public virtual void ConsolidateScenery()
	{
		m_PathPositionCoordinates = null;
		
		if (m_HasSpawnedScenery)
		{
			m_HasSpawnedScenery = false;
			for (int i = 0; i < m_BatchControllers.Count; ++i)
			{
				m_BatchControllers[i].OnAddComplete();
			}
		}
	}


	// used when replaying level
	public override void DestroyScenery()
	{
		base.DestroyScenery();

		m_Sculptor.OnTerrainSculptingComplete -= SpawnScenery;
	}
	#endregion

	#region Implementation Methods
	/// <summary>
	/// Handles one sculpted chunk: skips rows already covered, spawns segments up to the generation
	/// limit, and records where it stopped.
	/// </summary>
	protected void SpawnScenery(List<Coord2> pathVertices, Dictionary<Coord2, sPathPointInfo> pathPositionCoordinates)
	{
		// When fully invisible with no floor, it only advances the last position. An empty vertex
		// list would throw here before the count check.
		if((m_VisibilityRange.Min <= 0 && (m_VisibilityRatio + m_FadeSpeed * Time.deltaTime) <= 0 ))
		{
			m_LastGeneratedPosition = m_Terrain.transform.position;
			m_LastGeneratedPosition.z += GetTerrainCoordDepth(pathVertices[pathVertices.Count-1]);
			return;
			
		}
		if(pathVertices.Count > 0)
		{
			// cache for path overlay snapping
			m_PathPositionCoordinates = pathPositionCoordinates;
			//keep going till you get a good starting position
			float targetPosition= m_LastGeneratedPosition.z - m_Terrain.transform.position.z;

			// Starts at index 1 at least, moving past rows within half a unit of the last
			// generated depth.
			int scanIndex = 0;
			do
			{
				++scanIndex;
			}
			while(scanIndex < pathVertices.Count && (GetTerrainCoordDepth(pathVertices[scanIndex]) - targetPosition) < m_Terrain.MeshUnitLength *0.5f );
			// make sure we found a starting place
			if(scanIndex < pathVertices.Count)
			{
				// if keeping a threshold away, we need to stop when we travel past the alloted threshold by walking backwards
				if (m_FurthestGenerationPoint > 0f)
				{
					targetPosition = FrameUpdateVariables.CenteredPosition.z + m_FurthestGenerationPoint;
					
					for (; 
						scanIndex < pathVertices.Count - 1 &&
						targetPosition >= GetTerrainCoordDepth(pathVertices[scanIndex]);
					     ++scanIndex)
					{
						SpawnScenery(pathVertices[scanIndex], pathVertices[scanIndex + 1]);
					}
				}
				else // otherwise, just run until end length
				{
					// Generate Scenery
					for (; scanIndex < pathVertices.Count - 1; ++scanIndex)
					{
						SpawnScenery(pathVertices[scanIndex], pathVertices[scanIndex + 1]);
					}
				}
				
				// cache off last position we created scenery for
				m_LastGeneratedPosition = m_Terrain.transform.position;
				// scanIndex is at least 1 here, so scanIndex-1 is valid.
				m_LastGeneratedPosition.z += GetTerrainCoordDepth(pathVertices[scanIndex-1]);
			}
		}

	}
	
	protected virtual void SpawnScenery(Coord2 pathVertex, Coord2 nextPathVertex)
	{
		// The ratio fades once per segment by deltaTime, so the fade follows the segment count
		// rather than real time.
		bool hadVisibility = VisibilityProbability > 0;
		m_VisibilityRatio = Mathf.Clamp01(m_VisibilityRatio + m_FadeSpeed * Time.deltaTime);

		// Fires once on each rise from zero visibility and once on each drop back to zero.
		if (!hadVisibility && VisibilityProbability > 0)
		{
			OnFirstVisibleRow(pathVertex, nextPathVertex);
		}
		else if (hadVisibility && VisibilityProbability <= 0)
		{
			AfterLastVisibleRow(pathVertex, nextPathVertex);
		}
	}

	// called after before call spawnscenery for the first useable pair or path vertices (when visibility passes gate from 0 to above 0)
	protected virtual void OnFirstVisibleRow(Coord2 pathVertex, Coord2 nextPathVertex)
	{
	}

	// called after last call spawnscenery (when visibility passes gate from above 0 to 0)
	protected virtual void AfterLastVisibleRow(Coord2 pathVertex, Coord2 nextPathVertex)
	{
	}

	/// <summary>
	/// Sets the row reference points only when both vertices are cached; otherwise the parameters
	/// come back unchanged.
	/// </summary>
	protected virtual PropAssetParameters SetPropAssetParamsForRow(PropAssetParameters defaultParams, Coord2 pathVertex, Coord2 nextPathVertex)
	{
		if (m_PathPositionCoordinates != null && m_PathPositionCoordinates.ContainsKey(pathVertex) && m_PathPositionCoordinates.ContainsKey(nextPathVertex))
		{
			defaultParams.SetReferencePoints(m_PathPositionCoordinates[pathVertex], m_PathPositionCoordinates[nextPathVertex]);
		}
		
		return defaultParams;
	}

	#endregion
	
	#region Debug Methods
	
	#endregion
	
	#region Protected Methods

	private float GetTerrainCoordDepth(Coord2 coord)
	{
		// Depth relative to the mesh centre row, e.g. row 12, centre 10, unit 30 gives 60.
		return (coord.y - m_Terrain.MeshCenter.y) * m_Terrain.MeshUnitLength;
	}

	/// <summary>
	/// An empty tier dictionary falls back to probability 0.3 with a forced spawn after 5 cycles.
	/// </summary>
	protected FrequencyCalculator CreatePropFrequencyCalculator(TieredOptimizationDictionaries.OptimizedFrequencies dictionary, TieredOptimizationHelper.eDeviceClass deviceClass)
	{
		if(dictionary.Count > 0)
		{
			TieredOptimizationDictionaries.sFrequencyValues frequencyValues = dictionary.GetFrequencyValues(deviceClass);
			return new FrequencyCalculator(frequencyValues.StartingProbability, frequencyValues.NbCyclesUntilForced);
		}
		
		return new FrequencyCalculator(DEFAULT_PROP_STARTING_PROBABILITY, 
									   DEFAULT_PROP_NB_CYCLES_UNTIL_FORCED);
	}

	protected float GetOptimizedFloatValue(TieredOptimizationDictionaries.OptimizedFloatValues dictionary, TieredOptimizationHelper.eDeviceClass deviceClass)
	{
		if(dictionary.Count > 0)
		{
			return dictionary.GetFloatValue(deviceClass);
		}

		// The fallback distance of 1 gives spacing 1 when the unit length is at least 1.
		return 1f;
	}
	
	#endregion
	
	#region Private Methods
	
	#endregion
	
	#region Event Handlers
	
	#endregion
	
	#region Classes
	
	#endregion
}
