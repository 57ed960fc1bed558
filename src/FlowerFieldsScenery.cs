/*
 * Fills the ground on both sides of the path with grass cover and scattered flower patches. As
 * CreateAdditionalProps walks each row's columns, a frequency calculator decides where a patch
 * starts. The chosen pattern's offsets are written into m_CurrentFlowerPatches as pending flower
 * keys, and each key is used up when a later column or row reaches its vertex. Columns far enough
 * from the path swap a flower key for a patch variant. Columns with no pending flower get grass
 * unless the low-end tier has turned grass off. ConsolidateScenery clears the pending flowers and
 * the patch origins.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlowerFieldsScenery : PropSceneryManager
{
    [System.Serializable]
    protected struct FlowerPattern
    {
        public List<Coord2> m_Pattern;
    }

    private const string GRASS_PROP_ID = "FF_Grass";

    /// <summary>
    /// One group is drawn per patch, so a patch only mixes flowers from that group.
    /// </summary>
    private static readonly List<List<string>> FLOWER_KEY_GROUPS = new List<List<string>>()
                                            {
                                                new List<string>()
                                                {
                                                    "FF_Flower01"
                                                },
                                                new List<string>()
                                                {
                                                    "FF_Flower02",
                                                    "FF_Flower03"
                                                },
                                                new List<string>()
                                                {
                                                    "FF_Flower04"
                                                }
                                            };

    private const int NB_PATCH_VARIATIONS = 3;
    private const string RED_PATCH_KEY_FORMAT = "FF_PatchRed0{0}";
    private const string YELLOW_PATCH_KEY_FORMAT = "FF_PatchYellow0{0}";
    /// <summary>
    /// Maps each flower key to a patch name format with one placeholder, which is filled with a
    /// variant from 1 to NB_PATCH_VARIATIONS; for example, FF_Flower02 with variant 2 becomes
    /// FF_PatchRed02.
    /// </summary>
    private static readonly Dictionary<string,string> FLOWER_TO_PATCH_KEY = new Dictionary<string, string>()
                                                            {
                                                                // Yellow Flowers
                                                                {FLOWER_KEY_GROUPS[0][0], YELLOW_PATCH_KEY_FORMAT},
                                                                {FLOWER_KEY_GROUPS[2][0], YELLOW_PATCH_KEY_FORMAT},

                                                                // Red Flowers
                                                                {FLOWER_KEY_GROUPS[1][0], RED_PATCH_KEY_FORMAT},
                                                                {FLOWER_KEY_GROUPS[1][1], RED_PATCH_KEY_FORMAT},
                                                            };

    [Header("Ground Cover")]
    [SerializeField]
    private ResourceAssetLoader.Loader m_GroundCoverLoader;
    [SerializeField]
    private BatchControllerDrawingLimit m_GroundCoverDrawingLimit;
    [SerializeField]
    private PropAssetParameters m_GroundCoverAssetParameters = new PropAssetParameters();

    [Header("Flowers")]
    [SerializeField]
    private float m_DistanceToStartAlternatePatch = 20f;
    [SerializeField]
    private List<FlowerPattern> m_Patterns = new List<FlowerPattern>();
    [SerializeField]
    private int m_MinUnitsBetweenPatches = 4;
    
    /// <summary>
    /// Holds the pending flower key for each vertex; AddPatternVertices fills it, and entries are
    /// removed as their vertices are placed.
    /// </summary>
    private Dictionary<Coord2, string> m_CurrentFlowerPatches = new Dictionary<Coord2, string>();
    /// <summary>
    /// Holds every patch origin since the last consolidation, used to keep each new patch more than
    /// m_MinUnitsBetweenPatches from all earlier ones.
    /// </summary>
    private List<Coord2> m_FlowerPatchOrigins = new List<Coord2>();
    private FrequencyCalculator m_FlowerPatchFrequency = new FrequencyCalculator(.01f,12);
    private bool m_SpawnGrass = true;

    protected MinMaxInt GroundCoverOffsetRange { get; set; }
    protected int DistanceToStartAlternatePatch { get; set; }

    public override void Initialize(TerrainGenerator terrain, TerrainSculptor sculptor)
    {
        base.Initialize(terrain, sculptor);
        m_GroundCoverAssetParameters.Initialize();

        GroundCoverOffsetRange = new MinMaxInt(Mathf.FloorToInt(m_GroundCoverAssetParameters.MinOffset.Distance / m_Terrain.MeshUnitLength),
                                                Mathf.FloorToInt(m_GroundCoverAssetParameters.MaxOffset.Distance / m_Terrain.MeshUnitLength));

        // Converted to whole columns by flooring; for example, 20 with a unit length of 3 gives 6.
        DistanceToStartAlternatePatch = Mathf.FloorToInt(m_DistanceToStartAlternatePatch / m_Terrain.MeshUnitLength);
    }

    public override void ConsolidateScenery()
    {
        base.ConsolidateScenery();

        m_FlowerPatchOrigins.Clear();
        m_CurrentFlowerPatches.Clear();
    }

    protected override void CreateAdditionalProps(Coord2 pathVertex, Coord2 nextPathVertex, ref Coord2 lastPropVertex)
    {
        base.CreateAdditionalProps(pathVertex, nextPathVertex, ref lastPropVertex);

        PropAssetParameters parameters = SetPropAssetParamsForRow(m_GroundCoverAssetParameters, pathVertex, nextPathVertex);
        // Columns run from pathVertex.x - Max up to, but not including, pathVertex.x + Max,
        // clamped to the mesh.
        int leftRange = Mathf.Max(0, pathVertex.x - GroundCoverOffsetRange.Max);
        int rightRange = Mathf.Min(m_Terrain.MeshWidth - 1, pathVertex.x + GroundCoverOffsetRange.Max);
        Coord2 currentVertex = new Coord2(0,pathVertex.y);

        for (; leftRange < rightRange; leftRange++)
        {
            currentVertex.x = leftRange;

            // A patch is tried when the calculator forces it or the random roll falls below the
            // current probability; any other roll advances the cycle.
            if (m_FlowerPatchFrequency.IsForced || Random.value < m_FlowerPatchFrequency.CurrentProbability)
            {
                // A vertex that is too close to any earlier origin starts no patch. In that case
                // the calculator is neither reset nor advanced, so the next column gets the same
                // chance.
                bool canSpawn = true;

                for (int index = 0; index < m_FlowerPatchOrigins.Count; index++)
                {
                    canSpawn &= Coord2.Distance(m_FlowerPatchOrigins[index], currentVertex) > m_MinUnitsBetweenPatches;
                }

                if (canSpawn)
                {
                    // If there are no patterns, Random.Range(0, 0) returns 0, which fails the
                    // guard in AddPatternVertices; the calculator is still reset.
                    AddPatternVertices(currentVertex, Random.Range(0, m_Patterns.Count));
                    m_FlowerPatchFrequency.Reset();
                }
            }
            else
            {
                m_FlowerPatchFrequency.IncrementCycle();
            }

            // The patch roll comes before this skip, so columns inside the inner band still
            // advance the calculator and can start patches whose vertices fall outside the band.
            if ((currentVertex.x >= pathVertex.x - GroundCoverOffsetRange.Min &&
                currentVertex.x < pathVertex.x + GroundCoverOffsetRange.Min))
            {
                continue;
            }

            // If flower prop is assigned to current vertex
            if (m_CurrentFlowerPatches.ContainsKey(currentVertex))
            {
                string propId = m_CurrentFlowerPatches[currentVertex];
                // Only columns at least DistanceToStartAlternatePatch from the path use patch
                // variants; for example, a path at x 30 with a distance of 10 gives x < 20 or x >=
                // 40.
                if (currentVertex.x < pathVertex.x - DistanceToStartAlternatePatch
                    || currentVertex.x >= pathVertex.x + DistanceToStartAlternatePatch)
                {
                    if (FLOWER_TO_PATCH_KEY.ContainsKey(propId))
                    {
                        propId = string.Format(FLOWER_TO_PATCH_KEY[propId], Random.Range(1, NB_PATCH_VARIATIONS + 1).ToString());
                    }
                }

                AssignPropToPosition(parameters, currentVertex, propId, false);
                // Removing the entry keeps the vertex from being placed twice.
                m_CurrentFlowerPatches.Remove(currentVertex);
            }
            else if(m_SpawnGrass)
            {
                AssignPropToPosition(parameters, currentVertex, GRASS_PROP_ID, false);
            }

            // Updated for every column outside the inner band, even when grass is off and no
            // flower is pending.
            lastPropVertex = currentVertex;
            m_HasSpawnedScenery = true;
        }
    }

    protected override PropAssetManager FetchProp(string propId, ref Coord2 offsetCoord)
    {
        // Flower patterns
        if (!string.IsNullOrEmpty(propId))
        {
            float chance = Random.value;
            // Every named prop, flowers and grass alike, has to pass a visibility roll; a roll of
            // exactly 0 is excluded, and a failed roll returns null. Only an empty id goes to the
            // base lookup.
            if (chance != 0 && chance <= VisibilityProbability)
            {
                return FetchProp(propId);
            }

            return null;
        }

        return base.FetchProp(propId, ref offsetCoord);
    }

    protected override void CreateBatchAnchors()
    {
        base.CreateBatchAnchors();
        CreateBatchAnchors(m_GroundCoverLoader, m_GroundCoverDrawingLimit);
    }

    private void AddPatternVertices(Coord2 origin, int patternNb)
    {
        // Pattern offsets are added to the origin. A vertex that is already pending keeps its
        // first flower, so overlapping patches do not overwrite each other.
        if (patternNb < m_Patterns.Count)
        {
            m_FlowerPatchOrigins.Add(origin);

            int propGroupIndex = Random.Range(0, FLOWER_KEY_GROUPS.Count);
            // Write the flower pattern to the place-holder dictionary
            for (int index = 0; index < m_Patterns[patternNb].m_Pattern.Count; index++)
            {
                if (!m_CurrentFlowerPatches.ContainsKey(origin + m_Patterns[patternNb].m_Pattern[index]))
                {
                    m_CurrentFlowerPatches.Add(origin + m_Patterns[patternNb].m_Pattern[index],
                                                FLOWER_KEY_GROUPS[propGroupIndex][Random.Range(0, FLOWER_KEY_GROUPS[propGroupIndex].Count)]);
                }
            }
        }
    }

    public override void LowEndOptimization()
    {
        base.LowEndOptimization();

        m_SpawnGrass = false;
        // A new calculator with different settings replaces the old one, discarding its current
        // cycle.
        m_FlowerPatchFrequency = new FrequencyCalculator(0.1f, 8);
    }
}
