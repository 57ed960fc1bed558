using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Prop Pattern Scenery handles spawning prop patterns.
/// </summary>
public class PropPatternScenery : PropSceneryManager
{
	public override void ConsolidateScenery()
	{
		base.ConsolidateScenery();

		// Pending prop cells and placed pattern origins are dropped along with the base scenery.
		m_PatternCoords.Clear();
		m_PropDictionary.Clear();
	}
	
	/// <summary>
	/// Initializes pattern and distance between patterns.
	/// </summary>
	public override void Initialize(TerrainGenerator terrain, TerrainSculptor sculptor)
	{
		// Patterns must be collected before base.Initialize, because it calls CreateBatchAnchors,
		// which uses them.
		m_PropPatterns = new List<PropPattern>(GetComponentsInChildren<PropPattern>());
		base.Initialize(terrain, sculptor);

		foreach(PropPattern pp in m_PropPatterns)
		{
			// Each pattern may raise the shared minimum so that it is at least that pattern's
			// largest dimension.
			pp.Initialize(terrain, ref m_DistanceBetweenPatches);
		}

		//PropPatternDistance shouldn't use a MinMaxInt.  Sync the values.
		if (m_DistanceBetweenPatches.Max < m_DistanceBetweenPatches.Min)
		{
			m_DistanceBetweenPatches.Max = m_DistanceBetweenPatches.Min;
		}

		// Both bounds are squared because CanPlacePropPattern compares them with sqrMagnitude.
		// Example: 5 becomes 25.
		m_DistanceBetweenPatches.Min *= m_DistanceBetweenPatches.Min;
		m_DistanceBetweenPatches.Max *= m_DistanceBetweenPatches.Max;
	}

	protected override void CreateAdditionalProps(Coord2 pathVertex, Coord2 nextPathVertex, ref Coord2 lastPropVertex)
	{
		base.CreateAdditionalProps(pathVertex, nextPathVertex, ref lastPropVertex);

		int rowIdx = 0;

		//Assign additional props for PropPatterns.
		for(int j = 0; j < m_PropPatterns.Count; j++)
		{
			m_PropPatterns[j].TempParameters = SetPropAssetParamsForRow(m_PropPatterns[j].DefaultParameters, pathVertex, nextPathVertex);
		}

		Coord2 currVertex = new Coord2(0, pathVertex.y);
		for(; rowIdx < m_Terrain.MeshWidth; rowIdx++)
		{
			currVertex.x = rowIdx;

			if(CanPlacePropPattern(currVertex))
			{
				//Pick a random pattern
				int firstIdx = UnityEngine.Random.Range(0, m_PropPatterns.Count);
				int numPatternLoops = 0;

				//If the first random pattern doesn't pass, then pick another pattern until one is found to pass or the desired number of patterns has been checked.
				for(int i = 0; i < m_PropPatterns.Count; i++)
				{
					//Test a bunch of patterns starting with firstIdx.
					numPatternLoops = (i + firstIdx) % m_PropPatterns.Count;

					//Check to see if the current pattern passes the requirements based on the pathvertex and currvertex.
					if(m_PropPatterns[numPatternLoops].CreatePattern(pathVertex, currVertex))
					{
						m_PatternCoords.Add(currVertex);
						AddPropCoords(currVertex, m_PropPatterns[numPatternLoops]);
						break;
					}
				}
			}

			// Cells stored by earlier patterns are spawned once their row is reached, then removed
			// so they spawn only once.
			if(m_PropDictionary.ContainsKey(currVertex))
			{
				lastPropVertex = currVertex;

				//Ensure last vertex is on the current row.  Reset spacing if new row.
				if(lastPropVertex.y != m_LastGeneratedRow && lastPropVertex.y % m_PropSpacingUnits == 0)
				{
					//Reset the spacing if the grid positions are on an inverval spacing of PropSpacingUnits.
					//This ensures that the first prop of every interval won't spawn at half the distance unless specified.
					m_LastGeneratedRow = lastPropVertex.y;
					m_LastGeneratedCol = -m_PropSpacingUnits;
				}

				//Track the last coord of the last generated prop.  This is used to determine spacing.
				m_LastGeneratedCol = lastPropVertex.x;
				AssignPropToPosition(SetPropAssetParamsForRow(m_PropDictionary[currVertex].Value.TempParameters, pathVertex, nextPathVertex), lastPropVertex , m_PropDictionary[currVertex].Key, true);
				m_PropDictionary.Remove(currVertex);
				m_HasSpawnedScenery = true;
			}
		}
	}

	/// <summary>
	/// Creates the batch anchors from the prop pattern assets.
	/// </summary>
	protected override void CreateBatchAnchors()
	{
		base.CreateBatchAnchors ();

		foreach(PropPattern pp in m_PropPatterns)
		{
			CreateBatchAnchors(pp.Loader, m_PropPatternDrawingLimit);
		}
	}

	/// <summary>
	/// Gets a random separation limit for the next prop pattern.  Returns true if the vertex is far enough from every placed pattern, false otherwise.
	/// </summary>
	private bool CanPlacePropPattern(Coord2 vertex)
	{
		// A new limit is rolled for each call, so the spacing varies even for the same placed
		// patterns.
		float separationLimit = m_DistanceBetweenPatches.GetRandomValue();

		for(int i = 0; i < m_PatternCoords.Count; i++)
		{
			// Both values are squared distances, which avoids a square root.
			if((vertex - m_PatternCoords[i]).sqrMagnitude < separationLimit)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Adds a given pattern to the PropDictionary for spawning later.
	/// </summary>
	private void AddPropCoords(Coord2 origin, PropPattern pp)
	{
		string key = string.Empty;

		for(int row = 0; row < pp.Pattern.GetLength(1); row++)
		{
			for(int col = 0; col < pp.Pattern.GetLength(0); col++)
			{
				key = pp.Pattern[col, row];

				if(!string.IsNullOrEmpty(key))
				{
					// Dictionary.Add throws if two patterns claim the same cell; patch spacing is
					// meant to prevent such overlap.
					m_PropDictionary.Add(new Coord2(origin.x + col, origin.y + row), new KeyValuePair<string, PropPattern>(key, pp));
				}
			}
		}
	}

	[Header("Patterns")]
	[SerializeField] 
	private BatchControllerDrawingLimit m_PropPatternDrawingLimit;

	[SerializeField]
	private MinMaxInt m_DistanceBetweenPatches;

	//Must handle multiple types of patterns.
	private List<PropPattern> m_PropPatterns;

	private Dictionary<Coord2, KeyValuePair<string, PropPattern>> m_PropDictionary = new Dictionary<Coord2, KeyValuePair<string, PropPattern>>();

	private List<Coord2> m_PatternCoords = new List<Coord2>();
}
