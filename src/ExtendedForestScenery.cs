/*
 * Adds a second band of small props beside each eligible path row, on top of what the forest base
 * class places. CreateAdditionalProps raises m_IsSmallProp for the length of its column loop, and
 * both FetchProp overrides read that flag to pick from the small-prop keys and to gate each spawn
 * with the small-prop frequency calculator. CreateBatchAnchors has to run before any fetch because
 * it fills m_SmallPropKeys. One of the four tier methods has to run first as well, since they are
 * the only place m_SmallPropFrequency is assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtendedForestScenery : ForestScenery
{
    [Header("Small Props")]
    [SerializeField]
    private ResourceAssetLoader.Loader m_SmallPropLoader;
    [SerializeField]
    protected TieredOptimizationDictionaries.OptimizedFrequencies m_SmallPropFrequencies = new TieredOptimizationDictionaries.OptimizedFrequencies();

    protected FrequencyCalculator m_SmallPropFrequency;
    
    private IList<string> m_SmallPropKeys;

    [SerializeField]
    private PropAssetParameters m_SmallPropParameters = new PropAssetParameters();

    protected MinMaxInt SmallPropOffsetRange { get; set; }

    private Coord2 currentCoord = Coord2.zero;
    
    /// <summary>
    /// True only while CreateAdditionalProps is placing small props; it switches both FetchProp
    /// overrides to their small-prop branch.
    /// </summary>
    private bool m_IsSmallProp;

    public override void Initialize(TerrainGenerator terrain, TerrainSculptor sculptor)
    {
        base.Initialize(terrain, sculptor);
        m_SmallPropParameters.Initialize();

        // Offsets are converted from distances to whole mesh columns by flooring; for example, 2.5
        // with a unit length of 1 gives 2.
        SmallPropOffsetRange = new MinMaxInt(Mathf.FloorToInt(m_SmallPropParameters.MinOffset.Distance / m_Terrain.MeshUnitLength),
                                             Mathf.FloorToInt(m_SmallPropParameters.MaxOffset.Distance / m_Terrain.MeshUnitLength));
    }

    protected override void CreateAdditionalProps(Coord2 pathVertex, Coord2 nextPathVertex, ref Coord2 lastPropVertex)
    {
        base.CreateAdditionalProps(pathVertex, nextPathVertex, ref lastPropVertex);

        // Check to prevent row indexes assigned outside of path
        if (pathVertex.y >= m_PropMarginUnits && pathVertex.y < m_Terrain.MeshDepth - m_PropMarginUnits)
        {
            m_IsSmallProp = true;
            PropAssetParameters smallPropAssetParams = SetPropAssetParamsForRow(m_SmallPropParameters, pathVertex, nextPathVertex);
            // Columns are scanned from pathVertex.x - Max up to, but not including, pathVertex.x +
            // Max, clamped to stay m_PropMarginUnits inside the mesh. For example, x = 20, Min =
            // 2, Max = 6, margin 1 and width 40 scan columns 14 to 25; the skip below drops 18 to
            // 21, leaving 14 to 17 and 22 to 25.
            int startLeftCoord = Mathf.Max(m_PropMarginUnits, pathVertex.x - SmallPropOffsetRange.Max);
            int endRightCoord = Mathf.Min(m_Terrain.MeshWidth - m_PropMarginUnits, pathVertex.x + SmallPropOffsetRange.Max);
            currentCoord.x = 0;
            currentCoord.y = pathVertex.y;

            for (; startLeftCoord < endRightCoord; startLeftCoord++)
            {
                currentCoord.x = startLeftCoord;
                // Parameters are refreshed for each column, so every vertex gets the per-vertex
                // adjustments on top of the row values.
                smallPropAssetParams = SetPropAssetParamsForVertex(smallPropAssetParams);

                //  Prevent assignment if within path
                if ((currentCoord.x >= pathVertex.x - SmallPropOffsetRange.Min &&
                    currentCoord.x < pathVertex.x + SmallPropOffsetRange.Min))
                {
                    continue;
                }

                // Set for every column that reaches assignment, whether or not a prop ends up
                // being produced.
                lastPropVertex = currentCoord;
                AssignPropToPosition(smallPropAssetParams, lastPropVertex, string.Empty, false);
                m_HasSpawnedScenery = true;
            }
        }
        // Cleared outside the row check so the flag never stays set for later fetches by the base
        // class.
        m_IsSmallProp = false;
    }

    protected override PropAssetManager FetchProp()
    {
        if (m_IsSmallProp
            && m_SmallPropKeys.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so every small-prop key
            // can be drawn. With no keys, the call falls back to the base pool.
            return m_OriginalProps[m_SmallPropKeys[Random.Range(0, m_SmallPropKeys.Count)]];
        }

        return base.FetchProp();
    }

	protected override PropAssetManager FetchProp(string propId, ref Coord2 coordOffset)
	{
        // Small Trees
        if (m_IsSmallProp)
        {
            float chance = Random.value;
            float probabilityThreshold = Mathf.Min(VisibilityProbability, m_SmallPropFrequency.CurrentProbability);
            // The roll has to fall at or below the lower of the visibility probability and the
            // calculator's current probability, and a roll of exactly 0 is excluded. A failed roll
            // advances the calculator's cycle and returns null. A successful roll resets the
            // calculator.
            if (chance > 0 && chance <= probabilityThreshold)
            {
                m_SmallPropFrequency.Reset();
                // Each axis gets an offset from -m_PropMarginUnits to +m_PropMarginUnits
                // inclusive; the + 1 makes up for the exclusive upper bound. With a margin of 1,
                // each axis gets -1, 0 or 1.
                coordOffset.x = Random.Range(-m_PropMarginUnits, m_PropMarginUnits + 1);
                coordOffset.y = Random.Range(-m_PropMarginUnits, m_PropMarginUnits + 1);


                return FetchProp(propId);
            }

            m_SmallPropFrequency.IncrementCycle();

            return null;
        }

		return base.FetchProp(propId, ref coordOffset);
	}

    protected override void CreateBatchAnchors()
    {
        base.CreateBatchAnchors();

        // Small props use the default drawing limit rather than a limit of their own.
        CreateBatchAnchors(m_SmallPropLoader, m_DefaultDrawingLimit);
        // Keys are copied in order from the loader's asset path list and kept read-only for the
        // random pick in FetchProp.
        List<string> smallPropKeys = new List<string>();
        m_SmallPropLoader.m_AssetPathList.ForEach(x=>
        {
            smallPropKeys.Add(x.key);
        });

        m_SmallPropKeys = smallPropKeys.AsReadOnly();
    }

	public override void HighEndOptimization()
	{
		base.HighEndOptimization();

        // Each tier method runs the base tuning first, then builds a fresh small-prop calculator
        // for its device class, which drops any earlier cycle state.
        m_SmallPropFrequency = CreatePropFrequencyCalculator(m_SmallPropFrequencies, TieredOptimizationHelper.eDeviceClass.HIGH_END);
	}

	public override void MidEndOptimization()
	{
		base.MidEndOptimization();

        m_SmallPropFrequency = CreatePropFrequencyCalculator(m_SmallPropFrequencies, TieredOptimizationHelper.eDeviceClass.MID_END);
	}

	public override void LowEndOptimization()
	{
		base.LowEndOptimization();

        m_SmallPropFrequency = CreatePropFrequencyCalculator(m_SmallPropFrequencies, TieredOptimizationHelper.eDeviceClass.LOW_END);
	}

	public override void LowEndAndroidOptimization()
	{
		base.LowEndAndroidOptimization();
		
        m_SmallPropFrequency = CreatePropFrequencyCalculator(m_SmallPropFrequencies, TieredOptimizationHelper.eDeviceClass.LOW_END_ANDROID);
	}
}
