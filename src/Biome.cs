/*
 * Runs one biome's scenery: it rolls whether the horizon monument appears, loads the biome's
 * configuration, and schedules two timed events, a tunnel monument that swaps regular scenery for
 * special scenery and side monuments that grow in beside the path. Initialize comes first, then
 * InitializeComponents, which uses the sculptor, data and encounter count Initialize stored;
 * UpdateComponents advances timers, scenery and monuments, and DestroyComponents tears them down.
 * The two events exclude each other: each timer's callback keeps its event off while the other is
 * active. Segment generation can also force a side-scrolling monument at a chosen distance, and
 * the nested controller spawns monuments while avoiding recent repeats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Biome : MonoBehaviour
{
    private const string CONFIG_SIDE_SCROLLING_MONUMENT_CHANCE = "SideScrollingMonumentChance";
    private const string ON = "ON";
    private const string OFF = "OFF";
    private const float SIDE_SPAWN_PATH_RATIO = 0.9f;
    /// <summary>
    /// Range of terrain columns that a non-buffered side monument is pushed away from the path.
    /// </summary>
    private static readonly MinMaxInt PATH_SPAWN_OFFSET_RANGE = new MinMaxInt(3, 5);

    #region Serialized Data
    [TypeSafeEnum(typeof(eBiomeId))]
    [SerializeField] private string m_BiomeId = null;
	[Header("Terrain Material")]
	[SerializeField] private Material m_TerrainMat = null;

	[Header("Path Dust Particle")]
    [SerializeField] private Gradient m_PathDustColorMin = null;
    [SerializeField] private Gradient m_PathDustColorMax = null;
    [SerializeField] private Material m_PathDebrisMaterial = null;

    [Header("Special Scenery Exclusions")]
    [SerializeField] private bool m_ExcludeChasms = false;
    [SerializeField] private bool m_ExcludeDropoffs = false;
    [SerializeField] private bool m_ExcludeHillslides = false;

    [Header("Scenery")]
    [SerializeField] private List<SceneryManager> m_Scenery = new List<SceneryManager>();
    [SerializeField] private List<SceneryManager> m_Special = new List<SceneryManager>();

    [Header("Horizon Monument")]
    [SerializeField] private Transform m_MonumentAnchor = null;

    [Header("Side Monuments")]
    [SerializeField] private SideMonumentController m_LeftMonuments = new SideMonumentController();
    [SerializeField] private SideMonumentController m_RightMonuments = new SideMonumentController();
	[SerializeField] private bool m_SpawnOnBuffer = true;
	[SerializeField] private Vector3 m_InitialScale = Vector3.one;
	#endregion

	private BiomeData m_Data;
    private Timer m_TunnelSceneryTimer = new Timer(0.0f);
    private List<string> m_SegmentExlusions = new List<string>();
    private Timer m_SideMonumentTimer = new Timer(0.0f);

    private float m_SideScrollingChance;
	private bool m_ForceSideScrollingMonument;
	private float m_ForceMonumentDistance;

    private int m_TunnelMonumentCounter;
    private bool m_IsTunnelMonumentActive;
    private int m_SideMonumentCounter;
    private bool m_IsSideMonumentActive;
    private int m_EncounterCount;

    /// <summary>
    /// Static, so a biome's horizon monument probability carries over to later instances of the
    /// same biome.
    /// </summary>
    private static Dictionary<eBiomeId, float> m_HorizonMonumentProbabilities = new Dictionary<eBiomeId, float>();
    private ParticleSystem.MinMaxGradient m_DustColorGradient = new ParticleSystem.MinMaxGradient();

    private TerrainGenerator m_Terrain = null;
    private TerrainSculptor m_Sculptor = null;

	public eBiomeId Id
	{
		get
		{
			return (eBiomeId)m_BiomeId;
		}
	}

	public Material TerrainMaterial
    {
        get { return m_TerrainMat; }
    }

    #region Path
    public Vector3 MaxHeightPerChannel
    {
        get { return PathMesh == null ? Vector3.zero : PathMesh.MaxHeightPerChannel; }
    }

    public Vector3 MaxDepthPerChannel
    {
        get { return PathMesh == null ? Vector3.zero : PathMesh.MaxDepthPerChannel; }
    }

    /// <summary>
    /// Reuses one gradient field, resetting its mode and both gradients on each read.
    /// </summary>
    public ParticleSystem.MinMaxGradient PathDustColor
    {
        get
        {
            m_DustColorGradient.mode = ParticleSystemGradientMode.TwoGradients;
            m_DustColorGradient.gradientMin = m_PathDustColorMin;
            m_DustColorGradient.gradientMax = m_PathDustColorMax;
            return m_DustColorGradient;
        }
    }

    public Material PathDebrisMaterial
    {
		get
		{
		    return m_PathDebrisMaterial;
		}
	}    
#endregion Path Getter _Setter_


    public Topography Topography
    {
        get { return m_Data.TopographyValues; }
    }

    public PathDeviation DeviationValues
    {
        get { return m_Data.DeviationValues; }
    }

    public Dictionary<string, WeatherFrequency> WeatherValues
    {
        get { return m_Data.WeatherValues; }
    }

    public PathMeshGenerator PathMesh
    {
        get
        {
            if (m_Sculptor != null)
                return m_Sculptor.PathMesh;
            return null;
        }
    }

    public bool IsTunnelMonumentActive
    {
        get { return m_IsTunnelMonumentActive; }
    }

    #region Biome Functions
    public void Initialize (int encounterCount)
    {
        m_Data = BiomeManager.Instance.GetBiomeData(Id);

        // The first instance of a biome seeds the stored probability from its data; later
        // instances copy the stored value back into the data before rolling.
        if (!m_HorizonMonumentProbabilities.ContainsKey(m_Data.Id))
            m_HorizonMonumentProbabilities.Add(m_Data.Id, m_Data.HorizonMonument.CurrentProbability);

        m_Data.HorizonMonument.CurrentProbability = m_HorizonMonumentProbabilities[m_Data.Id];

        float prob = UnityEngine.Random.value;
        // Random.value lies in 0 to 1, so a probability of 0.3 hides the monument about 70% of the
        // time; a miss advances the cycle and a hit resets it, and the result is stored for the
        // next instance.
        if (prob > m_Data.HorizonMonument.CurrentProbability)
        {
            if (m_MonumentAnchor != null)
                m_MonumentAnchor.gameObject.SetActive(false);
            m_Data.HorizonMonument.IncrementCycle();
    }
    else
    {
            m_Data.HorizonMonument.Reset();
        }
        m_HorizonMonumentProbabilities[m_Data.Id] = m_Data.HorizonMonument.CurrentProbability;

        if (m_Special.Count > 0)
        {
            // Only some encounters get the event: with FirstEncounter 2 and EncounterFreq 3 it
            // runs on encounters 2, 5, 8 and so on. The timer starts in the off phase, so the
            // tunnel never shows at once.
            if (encounterCount >= m_Data.TunnelMonument.FirstEncounter && ((encounterCount - m_Data.TunnelMonument.FirstEncounter) % m_Data.TunnelMonument.EncounterFreq) == 0)
            {
                m_TunnelSceneryTimer.m_OnDone = OnTunnelMonumentDone;
                StartEventTimer(m_TunnelSceneryTimer, m_Data.TunnelMonument.Frequency_Off);
            }
        }
        else
        {
            m_IsTunnelMonumentActive = false;
        }

        // The side-monument timer is set up in InitializeComponents, once the monument counts and
        // spawn anchors are known.
        m_EncounterCount = encounterCount;

        m_Sculptor = GetComponentInChildren<TerrainSculptor>();

        m_SideScrollingChance = ConfigurationManager.Instance.GetFloatValue(CONFIG_SIDE_SCROLLING_MONUMENT_CHANCE);

        // Collects ids of segments whose chasms, drop-offs or hill slides this biome excludes;
        // IsExcludedBiomeSegment looks them up.
        m_SegmentExlusions.Clear();
        IList<Segment> segments = SegmentManager.Instance.Segments;
		for(int i = 0; i < segments.Count; i++)
		{
			if ((m_ExcludeChasms && segments[i].HasChasms) ||
			    (m_ExcludeDropoffs && segments[i].HasDropoffs) ||
			    (m_ExcludeHillslides && segments[i].HasHillslides))
			{
				m_SegmentExlusions.Add(segments[i].SegmentId);
			}
		}
	}

	public void InitializeComponents(TerrainGenerator terrain)
	{
		m_Terrain = terrain;

		// The sculptor was found in Initialize, so that call must come first.
		if (m_Sculptor != null)
			m_Sculptor.Initialize(terrain);

        for (int i = 0; i < m_Scenery.Count; i++)
        {
            m_Scenery[i].Initialize(terrain, m_Sculptor);
            // Regular and special scenery are shown in opposition: special only while the tunnel
            // monument is active, regular only while it isn't.
            m_Scenery[i].IsAppearing = !m_IsTunnelMonumentActive;
		}

        for(int i = 0; i < m_Special.Count; i++)
        {
            m_Special[i].Initialize(terrain, m_Sculptor);
            m_Special[i].IsAppearing = m_IsTunnelMonumentActive;
		}

        m_LeftMonuments.Initialize(terrain.LeftSpawnPoint);
        m_RightMonuments.Initialize(terrain.RightSpawnPoint);

        // Uses the same encounter rule as the tunnel, but calling OnSideMonumentDone directly
        // makes the first roll right away, so a side monument can spawn at once.
        if (m_LeftMonuments.MonumentCount > 0 || m_RightMonuments.MonumentCount > 0)
        { 
            if (m_EncounterCount >= m_Data.SideMonument.FirstEncounter && ((m_EncounterCount - m_Data.SideMonument.FirstEncounter) % m_Data.SideMonument.EncounterFreq) == 0)
            {
                m_SideMonumentTimer.m_OnDone = OnSideMonumentDone;
                OnSideMonumentDone();
            }
        }
        else
        {
            m_IsSideMonumentActive = false;
        }
    }
    
    public void UpdateComponents ()
    {
        m_TunnelSceneryTimer.Update();
        m_SideMonumentTimer.Update();

        for (int i = 0; i < m_Scenery.Count; i++)
        {
            m_Scenery[i].UpdateBatches();
            m_Scenery[i].IsAppearing = !m_IsTunnelMonumentActive;
        }

        for (int i = 0; i < m_Special.Count; i++)
        {
            m_Special[i].UpdateBatches();
            m_Special[i].IsAppearing = m_IsTunnelMonumentActive;
        }
            

        if (m_MonumentAnchor != null)
        {
            // Moves the horizon monument with the world each frame while pinning its height to the
            // centred world elevation.
            Vector3 nextPosition = m_MonumentAnchor.position + FrameUpdateVariables.TransversalMovement;
            nextPosition.y = FrameUpdateVariables.CenteredWorldElevation;
            m_MonumentAnchor.position = nextPosition;
        }

        m_LeftMonuments.Update();
        m_RightMonuments.Update();

		if (m_ForceSideScrollingMonument)
		{
			// Counts down by the forward distance travelled this frame and spawns on the left side
			// once it reaches zero.
			m_ForceMonumentDistance -= FrameUpdateVariables.DeltaMovement.z;

			if (m_ForceMonumentDistance <= 0)
			{
				m_ForceSideScrollingMonument = false;
				m_LeftMonuments.SpawnMonument();
			}
		}
    }
    
    public void DestroyComponents ()
    {
        for (int i = 0; i < m_Scenery.Count; i++)
            m_Scenery[i].DestroyScenery();

        for (int i = 0; i < m_Special.Count; i++)
            m_Special[i].DestroyScenery();

        if (m_Sculptor != null)
            m_Sculptor.Kill();

        // Unloads the biome's materials once its scenery is gone.
        if (m_TerrainMat != null)
            Resources.UnloadAsset(m_TerrainMat);

        if (m_PathDebrisMaterial != null)
            Resources.UnloadAsset(m_PathDebrisMaterial);
    }

    public void ConsolidateScenery()
    {
        for (int i = 0; i < m_Scenery.Count; i++)
        {
            m_Scenery[i].ConsolidateScenery();
        }

        for (int i = 0; i < m_Special.Count; i++)
        {
            m_Special[i].ConsolidateScenery();
        }
    }

	public void ForceTunnelMonument()
	{
		// Only flips the flag; the tunnel timer keeps running and its next callback may set the
		// flag again.
		m_IsTunnelMonumentActive = !m_IsTunnelMonumentActive;
	}

	public void ForceSideMonument()
	{
		// Picks a side at random when both have monuments, else whichever has any; left monuments
		// are offset toward negative x, right ones toward positive x.
		if (m_LeftMonuments.MonumentCount > 0 && m_RightMonuments.MonumentCount > 0)
		{
            if (UnityEngine.Random.value > 0.5f)
			{
				SpawnSideMonument(m_LeftMonuments, offsetDirection: -1);
			}
			else
			{
				SpawnSideMonument(m_RightMonuments, offsetDirection: 1);
			}
		}
		else if (m_LeftMonuments.MonumentCount > 0)
		{
			SpawnSideMonument(m_LeftMonuments, offsetDirection: -1);
		}
		else if (m_RightMonuments.MonumentCount > 0)
		{
			SpawnSideMonument(m_RightMonuments, offsetDirection: 1);
		}
	}

    public bool IsExcludedBiomeSegment(string segmentId)
    {
        return m_SegmentExlusions.Contains(segmentId);
    }
	#endregion

	#region Generation Events

	public void OnSegmentGenerationStarted(bool willHaveExtraGuardians, Segment segment,
		float startPos, float endPos)
	{
		if (segment.ContainsAtLeastOneObstacle(Segment.SIDE_SCROLLING_OBSTACLE))
		{
			PathMesh.OnSegmentGenerationStarted(segment, startPos, endPos);
			// With no extra guardians the monument is always forced; otherwise only with the
			// configured chance.
			if (!willHaveExtraGuardians ||
			    UnityEngine.Random.value < m_SideScrollingChance)
			{
				int index =
					segment.GetFirstRowIndexOfObstacle("SIDE_START");
				if (index >= 0)
				{
					m_ForceSideScrollingMonument = true;
					// Converts the obstacle row to a distance at 3 units per row: row 4 gives 12,
					// and in a 40-long segment the countdown is drawn between 12 and 40.
					float spawnPosition = index * 3f;
					float maxLength = endPos - startPos;
					m_ForceMonumentDistance =
						UnityEngine.Random.Range(spawnPosition, maxLength);
				}
			}
		}
	}

	#endregion Generation Events

    #region Helper Functions
    private void SpawnSideMonument (SideMonumentController controller, int offsetDirection = 1)
    {
        // Buffered spawns use the terrain's side spawn point at zero scale; otherwise the monument
        // is placed beside the path ahead at m_InitialScale.
        if (m_SpawnOnBuffer)
        {
            controller.SpawnMonument();
        }
        else if (m_Terrain != null)
        {
            // Takes the point 80% along the current path points: with 50 points, index 40.
            Vector3 pathPoint = FrameUpdateVariables.PathPoints[Mathf.FloorToInt(FrameUpdateVariables.PathPoints.Count * 0.8f)];

            Coord2 terrainCoordinate = m_Terrain.GetClosestTerrainCoordinate(pathPoint, true);
            // Shifts 3 to 5 columns toward the chosen side.
            terrainCoordinate.x += offsetDirection * PATH_SPAWN_OFFSET_RANGE.GetRandomValue();

            controller.SpawnMonument(m_Terrain.GetMeshVertexPosition(terrainCoordinate), m_InitialScale);
		}
	}

    private void OnTunnelMonumentDone ()
    {
        string status = OFF;
        // The tunnel can only turn on while no side monument is active.
        if (!m_IsSideMonumentActive)
        {
            status = ChooseNextSceneryEvent(m_Data.TunnelMonument);
        }

        if (status == OFF)
        {
            m_IsTunnelMonumentActive = false;
            StartEventTimer(m_TunnelSceneryTimer, m_Data.TunnelMonument.Frequency_Off);
        }
        else
        {
            m_IsTunnelMonumentActive = true;

            // A negative MaxRepetition means no limit. The check comes before the counter
            // increments, so with 2 the on-timer is restarted on the first three on-rolls; on the
            // fourth no timer starts and the tunnel stays on with no further callback.
            if (m_Data.TunnelMonument.MaxRepetition < 0 ||
                m_TunnelMonumentCounter <= m_Data.TunnelMonument.MaxRepetition)
            {
                StartEventTimer(m_TunnelSceneryTimer, m_Data.TunnelMonument.Frequency_On);
            }
            ++m_TunnelMonumentCounter;
        }
    }

    private void OnSideMonumentDone ()
    {
        string status = OFF;
        if (!m_IsTunnelMonumentActive)
        {
            status = ChooseNextSceneryEvent(m_Data.SideMonument);
        }

        if (status == OFF)
        {
            m_IsSideMonumentActive = false;
            StartEventTimer(m_SideMonumentTimer, m_Data.SideMonument.Frequency_Off);
        }
        else
        {
            // When both sides have monuments, each is picked with about equal chance.
            if (m_LeftMonuments.MonumentCount > 0 && m_RightMonuments.MonumentCount > 0)
            {
                if (UnityEngine.Random.value > 0.5f) 
                {
                    m_LeftMonuments.SpawnMonument();
                }
                else
                {
                    m_RightMonuments.SpawnMonument();
                }
            }
            else if (m_LeftMonuments.MonumentCount > 0)
            {
                m_LeftMonuments.SpawnMonument();
            }
            else if (m_RightMonuments.MonumentCount > 0)
            {
                m_RightMonuments.SpawnMonument();
            }

            m_IsSideMonumentActive = true;

            // Same repetition rule as the tunnel event.
            if (m_Data.SideMonument.MaxRepetition < 0 ||
                m_SideMonumentCounter <= m_Data.SideMonument.MaxRepetition)
            {
                StartEventTimer(m_SideMonumentTimer, m_Data.SideMonument.Frequency_On);
            }
            ++m_SideMonumentCounter;
        }
    }

    private string ChooseNextSceneryEvent (MonumentFrequency monumentFreq)
    {
        string nextStatus = OFF;
        if (monumentFreq != null)
        {
            // Weights the two outcomes by their frequency settings; a null setting always yields
            // OFF.
            Dictionary<string, FrequencyCalculator> dictionary = new Dictionary<string, FrequencyCalculator>();
            dictionary.Add(OFF, monumentFreq.Frequency_Off.Probability);
            dictionary.Add(ON, monumentFreq.Frequency_On.Probability);
            nextStatus = FrequencyCalculator.ChooseNext(dictionary);
        }
        else
        {
            nextStatus = OFF;
        }
        return nextStatus;
    }

    private void StartEventTimer (Timer timer, WeatherFrequency monumentFreq)
    {
        // Draws the phase length from the frequency's duration range: a range of (10, 20) gives a
        // duration between 10 and 20.
        float time = UnityEngine.Random.Range(monumentFreq.DurationRange.x, monumentFreq.DurationRange.y);
        timer.Start(time);
    }
    #endregion

    #region Serializable Classes
    /// <summary>
    /// Holds one side's monument objects, places them, grows them to full size and keeps the last
    /// two picks out of the draw.
    /// </summary>
    [Serializable]
    protected class SideMonumentController
    {
        private const float SCALE_SPEED = 0.2f;
        private const int RECENTLY_USED_COUNT = 2;

        public int MonumentCount { get; private set; }

        [SerializeField] private List<GameObject> m_Monuments = new List<GameObject>();

        private Transform m_SpawnAnchor;
        private Queue<GameObject> m_RecentlyUsed = new Queue<GameObject>();
        private List<Transform> m_CurrentObjects = new List<Transform>();
        private Vector3 m_ScaleIncrement = Vector3.one;

        public void Initialize (Transform spawnAnchor)
        {
            m_SpawnAnchor = spawnAnchor;
            // Fixed at the serialized count here; moving picks out of the list later doesn't
            // change it.
            MonumentCount = m_Monuments.Count;
        }

        public void Update ()
        {
            // At 0.2 per second a monument grows from zero to full scale in 5 seconds, then snaps
            // to exactly 1 and leaves the list; the index only advances when nothing was removed.
            m_ScaleIncrement = Vector3.one * Time.deltaTime * SCALE_SPEED;
            for (int i = 0; i < m_CurrentObjects.Count; )
            {
                m_CurrentObjects[i].localScale += m_ScaleIncrement;

                if (m_CurrentObjects[i].localScale.x >= 1)
                {
                    m_CurrentObjects[i].localScale = Vector3.one;
                    m_CurrentObjects.RemoveAt(i);
                }
                else
                    ++i;
            }
        }

		public void SpawnMonument()
		{
			if (m_SpawnAnchor != null)
			{
				// Anchor spawns start at zero scale and grow in through Update.
				SpawnMonument(m_SpawnAnchor.position, Vector3.zero);
			}
		}

		public void SpawnMonument (Vector3 spawnPosition, Vector3 initialScale)
        {
            if (m_Monuments.Count == 0)
                return;

            int randomIndex = UnityEngine.Random.Range(0, m_Monuments.Count);

            m_Monuments[randomIndex].transform.position = spawnPosition;
            m_Monuments[randomIndex].transform.localScale = initialScale;
            m_CurrentObjects.Add(m_Monuments[randomIndex].transform);

			// With more than two monuments, a pick sits out the next two spawns: from A, B, C, D,
			// picking A, then B, then C returns A to the pool. With two or fewer, any monument can
			// repeat.
			if (MonumentCount > RECENTLY_USED_COUNT)
			{
				m_RecentlyUsed.Enqueue(m_Monuments[randomIndex]);
				m_Monuments.RemoveAt(randomIndex);

				if (m_RecentlyUsed.Count > RECENTLY_USED_COUNT)
				{
					m_Monuments.Add(m_RecentlyUsed.Dequeue());
				}
			}
		}
    }
    #endregion
}
