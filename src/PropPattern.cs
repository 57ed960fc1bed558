using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// PropPatterns can contain a pre-defined 2D matrix of props.
/// When the TerrainGenerator finds an opening in a PathGroup,
/// PropPatterns may choose a random shape within their assets limitations
/// to spawn at the discovered enlargened location.
/// </summary>
[RequireComponent(typeof(ResourceAssetLoader.Loader))]
public class PropPattern : MonoBehaviour, ITieredOptimization
{
	public ResourceAssetLoader.Loader Loader
	{
		get
		{
			if(m_Loader == null)
			{
				m_Loader = GetComponent<ResourceAssetLoader.Loader>();	
			}

			return m_Loader;
		}
	}

	public PropAssetParameters TempParameters { get; set; }

	public string[,] Pattern
	{
		get{ return m_Pattern; }
	}

	public PropAssetParameters DefaultParameters
	{
		get { return m_AssetParameters; }
	}

	[Header("Prop Rules")]

	[SerializeField]
	private CustomSerializableDictionary.StringIntDictionary m_PropSpawnLimits = new CustomSerializableDictionary.StringIntDictionary();

	#region private vars

	protected MinMaxInt OffsetRangeFromPathVertex { get; set; }

	protected int MaxWidth
	{
		get { return m_Width.Max; }
	}

	protected int MaxDepth
	{
		get { return m_Depth.Max; }
	}

	[Header("Dimensions")]

	[SerializeField]
	private MinMaxInt m_Width;

	[SerializeField]
	private MinMaxInt m_Depth; 

	[SerializeField]
	private MinMaxInt m_AveragePropCount;

	protected FrequencyCalculator m_PropFrequency;

	[Header("Prop Management")]

	[SerializeField]
	protected TieredOptimizationDictionaries.OptimizedFrequencies m_PropFrequencies = new TieredOptimizationDictionaries.OptimizedFrequencies();

	[SerializeField]
	private PropAssetParameters m_AssetParameters;

	private Dictionary<string, int> m_PropSpawnCounter = new Dictionary<string, int>();

	private List<string> m_LoaderKeys = new List<string>();

	private ResourceAssetLoader.Loader m_Loader;

	private string[,] m_Pattern = new string[0,0];
	#endregion


	/// <summary>
	/// Prepares the Prop Pattern for spawning by checking its dimensions, validating any set MinMaxInts, and setting any necessary parameters.
	/// </summary>
	public void Initialize(TerrainGenerator terrain, ref MinMaxInt distanceBtwPatches)
	{
		TieredOptimizationHelper.Optimize(this);

		//Max assignments will only be used if enabled because it incorporates a check.
		OffsetRangeFromPathVertex = new MinMaxInt(Mathf.FloorToInt(m_AssetParameters.MinOffset.Distance / terrain.MeshUnitLength), m_AssetParameters.MaxOffset.IsEnabled ? Mathf.CeilToInt(m_AssetParameters.MaxOffset.Distance / terrain.MeshUnitLength) : terrain.MeshWidth);

		//If the distance between patches is smaller than the dimensions of the pattern, increase the distance.
		if(distanceBtwPatches.Min < MaxDepth)
		{
			distanceBtwPatches.Min = MaxDepth;
		}

		if(distanceBtwPatches.Min < MaxWidth)
		{
			distanceBtwPatches.Min = MaxWidth;
		}
	}

	/// <summary>
	/// Determines if the Pattern should be placed in the space between path vertices, and then determines how many props it can contain.
	/// </summary>
	public bool CreatePattern(Coord2 pathVertex, Coord2 currVertex)
	{
		// Random.value can return exactly 0, and that case always passes, even when the
		// probability is 0.
		float freq = UnityEngine.Random.value;
		if(freq > 0f && freq >= m_PropFrequency.CurrentProbability)
		{
			//Skip placing props if the random value is greater than the probability of prop placement.
			m_PropFrequency.IncrementCycle();
			return false;
		}

		//Grab a random width and depth within the MinMaxInts.
		int width = m_Width.GetRandomValue();
		int depth = m_Depth.GetRandomValue();

		//Check to see if the pattern can be placed within an arbitrary boundary. 
		if((currVertex.x >= (pathVertex.x - OffsetRangeFromPathVertex.Max) && (currVertex.x + width) <= (pathVertex.x - OffsetRangeFromPathVertex.Min))
		||(currVertex.x >= (pathVertex.x + OffsetRangeFromPathVertex.Min) && (currVertex.x + width) <= (pathVertex.x + OffsetRangeFromPathVertex.Max)))
		{
			// The frequency resets only when a pattern is really placed; a failed fit neither
			// counts as a miss nor resets it.
			m_PropFrequency.Reset();
			PopulatePattern(width, depth);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Fills a 2D matrix with a random number of props within the MinMaxInt of AveragePropCount.
	/// Continually checks to make sure each Prop does not exceed the MaxSpawnCount.
	/// </summary>
	private void PopulatePattern(int nbCols, int nbRows)
	{
		// Counters are rebuilt for every pattern, so spawn limits apply per pattern and not across
		// the whole run.
		m_PropSpawnCounter.Clear();

		// Only keys listed in the spawn limits are capped; other loader keys can be picked without
		// limit.
		foreach(string key in m_PropSpawnLimits.Keys)
		{
			m_PropSpawnCounter.Add(key, 0);
		}

		m_LoaderKeys.Clear();

		//Collect the loader keys.
		for(int i = 0; i < m_Loader.m_AssetPathList.Count; i++)
		{
			m_LoaderKeys.Add(m_Loader.m_AssetPathList[i].key);
		}

		m_Pattern = new string[nbCols, nbRows];
		m_PropFrequency.Reset();

		// A float here keeps the later divisions from truncating.
		float nbSlots = nbCols * nbRows;

		//Determine probability (r = m / n) of when to populate a slot. 
		float amt = m_AveragePropCount.GetRandomValue() / nbSlots;						//Specific value to ensure that props are populated with certain max number in mind.
		// Example: for a 3x4 grid with a 6x4 max, 0.5 * 12/24 = 0.25, so smaller grids fill more
		// sparsely.
		amt *= nbSlots / (m_Width.Max * m_Depth.Max); 					//Larger grid patterns will use up the props faster.

		for(int row = 0; row < nbRows; row++)
		{
			for(int col = 0; col < nbCols; col++)
			{
				//Loop through each prop loader and pick one at random. 
				if(UnityEngine.Random.value <= amt)
				{
					m_Pattern[col, row] = GetRandomKey();
				}
			}
		}
	}

	/// <summary>
	/// Gets a random key from the prop loader, removes it from the list if it exceeds its MaxSpawnCount.
	/// </summary>
	private string GetRandomKey()
	{
		// Once every key is used up, an empty string comes back and that slot is left without a
		// prop.
		string key = string.Empty;
		if(m_LoaderKeys.Count > 0)
		{
			key = m_LoaderKeys[UnityEngine.Random.Range(0, m_LoaderKeys.Count)];
			if(m_PropSpawnCounter.ContainsKey(key))
			{
				m_PropSpawnCounter[key]++;
				// At the limit the key is removed, so it cannot be picked again in this pattern.
				if(m_PropSpawnCounter[key] >= m_PropSpawnLimits[key])
				{
					m_LoaderKeys.Remove(key);
				}
			}
		}

		return key;
	}

	public void HighEndOptimization ()
	{
		m_PropFrequency = CreatePropFrequencyCalculator(m_PropFrequencies, TieredOptimizationHelper.eDeviceClass.HIGH_END);
	}

	public void MidEndOptimization ()
	{
		m_PropFrequency = CreatePropFrequencyCalculator(m_PropFrequencies, TieredOptimizationHelper.eDeviceClass.MID_END);
	}

	public void LowEndOptimization ()
	{
		m_PropFrequency = CreatePropFrequencyCalculator(m_PropFrequencies, TieredOptimizationHelper.eDeviceClass.LOW_END);
	}

	public virtual void LowEndAndroidOptimization ()
	{
		LowEndOptimization();
	}

	/// <summary>
	/// Chooses the frequency values for the device tier set by TieredOptimizationHelper.
	/// </summary>
	protected FrequencyCalculator CreatePropFrequencyCalculator(TieredOptimizationDictionaries.OptimizedFrequencies dictionary, TieredOptimizationHelper.eDeviceClass deviceClass)
	{
		if(dictionary.Count > 0)
		{
			TieredOptimizationDictionaries.sFrequencyValues values = dictionary.GetFrequencyValues(deviceClass);

			return new FrequencyCalculator(values.StartingProbability, values.NbCyclesUntilForced);
		}
		// With no tier data, the fallback is a 10% chance that is forced every 10 cycles.
		return new FrequencyCalculator(0.1f, 10);
	}
}
