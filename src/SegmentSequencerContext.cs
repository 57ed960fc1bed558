/*
 * Lays the biome's segments one row per path generation point. The path calls
 * OnItemGenerationPointReached for each point, and that call starts a new segment whenever the
 * current one runs out of rows. ChooseNextSegment takes, in order: empty ground after the end of
 * the biome, a portal segment once the laid distance reaches m_DistanceToCover, the ride's looping
 * segments, the states, and finally the segment manager. Each row's lane heights go to
 * FrameUpdateVariables and its items to the generators. Finished segments wait in m_SegmentsAhead
 * until OnMovementUpdated sees the rider pass them, which fires completion events and updates the
 * weather hold. Initialize wires the callbacks, and Clean removes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays a biome's segments along the path, one row per item generation point, with the segments
/// picked by its states (or the biome's segment manager); a portal ends the biome.
/// </summary>
public class SegmentSequencerContext : Context
{
    #region Constants
    /// <summary>
    /// Rows of plain ground per filler segment; the states use it too.
    /// </summary>
    public const int DEFAULT_EMPTY_ROWS = 10;
    /// <summary>
    /// Empty rows placed before and after the portal in the biome's closing segment.
    /// </summary>
    private const int PORTAL_EMPTY_ROWS_BEFORE = 4;
    private const int PORTAL_EMPTY_ROWS_AFTER = 20;
    #endregion

    #region Structs
    /// <summary>
    /// A segment whose rows are all laid, with EndDepth as the z of its last row.
    /// </summary>
    private struct sLaidSegment
    {
        public Segment Segment;
        public float EndDepth;
    }
    #endregion

    #region Serialized Variables
    [Header("Generators")]
    [SerializeField] private PetalGenerator m_PetalGenerator;
    [SerializeField] private EmberGenerator m_EmberGenerator;
    [SerializeField] private ObstacleGenerator m_ObstacleGenerator;
    [SerializeField] private NonLethalObstacleGenerator m_NonLethalObstacleGenerator;
    [SerializeField] private HeartGenerator m_HeartGenerator;
    [SerializeField] private PowerupItemGenerator m_PowerupItemGenerator;
    [SerializeField] private PortalGenerator m_PortalGenerator;
    #endregion

    #region Private Variables
    private RideDefinition m_Ride;
    private PathGenerator m_Path;
    private PlayerContext m_PlayerContext;
    private BiomeSegmentManager m_SegmentManager;
    private string m_BiomeId;
    private float m_DistanceToCover;

    private Segment m_CurrentSegment;
    private int m_RowIndex;
    private float m_LaidDistance;
    private Vector3 m_LastGenerationPoint;
    private bool m_HasGenerationPoint;
    private int m_LoopingSegmentIndex;
    private bool m_IsBiomeEnding;
    /// <summary>
    /// MaxValue means no portal is laid yet, so the rider's depth never reaches it.
    /// </summary>
    private float m_PortalDepth = float.MaxValue;
    private bool m_HasPassedPortal;
    /// <summary>
    /// Kept in laying order, so the list is sorted by EndDepth and the oldest entry is passed
    /// first.
    /// </summary>
    private List<sLaidSegment> m_SegmentsAhead = new List<sLaidSegment>();
    #endregion

    #region Properties/Accessors
    public RideDefinition Ride
    {
        get { return m_Ride; }
    }

    public CharacterData CharacterData
    {
        get { return m_Ride.CharacterData; }
    }

    public BiomeSegmentManager SegmentManager
    {
        get { return m_SegmentManager; }
    }

    public PlayerContext PlayerContext
    {
        get { return m_PlayerContext; }
    }

    /// <summary>
    /// Fixed order for clearing, cleaning and the generation-done call; entries may be null, and
    /// every loop over them checks.
    /// </summary>
    private IEnumerable<PathItemGenerator> Generators
    {
        get
        {
            yield return m_PortalGenerator;
            yield return m_ObstacleGenerator;
            yield return m_NonLethalObstacleGenerator;
            yield return m_PetalGenerator;
            yield return m_EmberGenerator;
            yield return m_HeartGenerator;
            yield return m_PowerupItemGenerator;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Starts laying a biome: the generators are readied for it and hooked to the path, and the
    /// states start over from the first.
    /// </summary>
    public void Initialize(RideDefinition ride, PathGenerator path, PlayerContext playerContext, BiomeSegmentManager segmentManager, string biomeId, float distanceToCover)
    {
        m_Ride = ride;
        m_Path = path;
        m_PlayerContext = playerContext;
        m_SegmentManager = segmentManager;
        m_BiomeId = biomeId;
        m_DistanceToCover = distanceToCover;

        m_CurrentSegment = null;
        m_RowIndex = 0;
        m_LaidDistance = 0f;
        m_HasGenerationPoint = false;
        m_LoopingSegmentIndex = 0;
        m_IsBiomeEnding = false;
        m_PortalDepth = float.MaxValue;
        m_HasPassedPortal = false;
        m_SegmentsAhead.Clear();
        // A hold left from an earlier biome is dropped before laying starts.
        m_SegmentManager.HoldWeather(false);

        InitializeGenerators();

        m_Path.OnItemGenerationPointReached = OnItemGenerationPointReached;
        m_Path.OnPathItemGenerationDone = OnPathItemGenerationDone;
        m_Path.OnPathReadyForExtension = OnPathReadyForExtension;

        // Removing before adding keeps one subscription when Initialize runs more than once.
        FrameUpdateVariables.OnMovementUpdated -= OnMovementUpdated;
        FrameUpdateVariables.OnMovementUpdated += OnMovementUpdated;

        // With no states, or a null first one, no state is current, and ChooseNextSegment falls
        // through to the segment manager.
        SetCurrentState(m_States.Count > 0 && m_States[0] != null ? m_States[0].StateId : null);
    }

    /// <summary>
    /// Unhooks from the path and the movement and destroys the spawned items.
    /// </summary>
    public void Clean()
    {
        FrameUpdateVariables.OnMovementUpdated -= OnMovementUpdated;

        if (m_Path != null)
        {
            m_Path.OnItemGenerationPointReached = null;
            m_Path.OnPathItemGenerationDone = null;
            m_Path.OnPathReadyForExtension = null;
        }

        foreach (PathItemGenerator generator in Generators)
        {
            if (generator != null)
            {
                generator.Clean();
            }
        }

        if (m_SegmentManager != null)
        {
            m_SegmentManager.HoldWeather(false);
        }

        m_CurrentSegment = null;
        m_SegmentsAhead.Clear();
        SetCurrentState(null);
    }

    /// <summary>
    /// The id of the state after the current one, in the order of the states; null after the
    /// last.
    /// </summary>
    public string GetNextStateId()
    {
        // IndexOf gives -1 when the current state is not in the list, null included, and the
        // method then returns null.
        int index = m_States.IndexOf(m_CurrentState);

        if (index >= 0 && index + 1 < m_States.Count && m_States[index + 1] != null)
        {
            return m_States[index + 1].StateId;
        }

        return null;
    }
    #endregion

    #region Base Class Overrides
    protected override void OnDestroy()
    {
        FrameUpdateVariables.OnMovementUpdated -= OnMovementUpdated;

        base.OnDestroy();
    }
    #endregion

    #region Protected/Private Methods
    private void InitializeGenerators()
    {
        // Items of the previous biome are put away before the new path starts at the origin.
        foreach (PathItemGenerator generator in Generators)
        {
            if (generator != null)
            {
                generator.ClearAllItems();
            }
        }

        if (m_PortalGenerator != null)
        {
            m_PortalGenerator.Initialize();
        }

        if (m_ObstacleGenerator != null)
        {
            m_ObstacleGenerator.Initialize(m_SegmentManager.BiomeObstacleIds);
        }

        if (m_NonLethalObstacleGenerator != null)
        {
            m_NonLethalObstacleGenerator.Initialize((eBiomeId)m_BiomeId);
        }

        if (m_PetalGenerator != null)
        {
            m_PetalGenerator.Initialize();
        }

        if (m_EmberGenerator != null)
        {
            m_EmberGenerator.Initialize();
        }

        if (m_HeartGenerator != null)
        {
            m_HeartGenerator.Initialize(m_PlayerContext);
        }

        if (m_PowerupItemGenerator != null)
        {
            m_PowerupItemGenerator.Initialize(m_PlayerContext, m_Ride.CharacterId);
        }
    }

    /// <summary>
    /// One row of the current segment at this point of the path.
    /// </summary>
    private void OnItemGenerationPointReached(Vector3 position)
    {
        // The first call always starts a segment, since none is current yet.
        if (m_CurrentSegment == null || m_RowIndex >= m_CurrentSegment.Length)
        {
            StartNextSegment(position);
        }

        Segment segment = m_CurrentSegment;
        // The post-increment lays this row at the old index and moves the index on for the next
        // point.
        int rowIndex = m_RowIndex++;

        // The first point faces forward; later rows face along the step from the previous point,
        // so (0,0,10) then (1,0,12) gives (1,0,2).
        Vector3 lookAt = m_HasGenerationPoint ? position - m_LastGenerationPoint : Vector3.forward;
        m_LastGenerationPoint = position;
        m_HasGenerationPoint = true;
        // Distance is counted in rows: each laid row adds one separation, and ChooseNextSegment
        // compares the total with m_DistanceToCover.
        m_LaidDistance += PathGenerator.PATH_ITEM_SEPARATION;

        float[] laneHeights = segment.GetLaneHeights(rowIndex).LaneHeights;
        // The lane heights are registered before the row's items are spawned on them.
        FrameUpdateVariables.AddPathModifiers(position, laneHeights, null, segment.GetWorldElevationOffset(rowIndex));

        SpawnRow(segment, rowIndex, position, lookAt, laneHeights);
    }

    private void SpawnRow(Segment segment, int rowIndex, Vector3 position, Vector3 lookAt, float[] laneHeights)
    {
        Dictionary<KeyValuePair<int, int>, SegmentLaneCell> portalCells = segment.GetRowItemsByLaneIndex(rowIndex, SegmentLaneCell.eType.PORTAL);

        if (portalCells.Count > 0)
        {
            // OnMovementUpdated fires the biome's completion once the rider reaches this depth.
            m_PortalDepth = position.z;

            if (m_PortalGenerator != null)
            {
                m_PortalGenerator.SpawnPortal(position, lookAt, portalCells);
            }
        }

        // Obstacles are sent every row, even none, so chasm chains break where a row skips them.
        if (m_ObstacleGenerator != null)
        {
            m_ObstacleGenerator.SpawnObstacle(position, lookAt, segment.GetRowObstacleAnchors(rowIndex), laneHeights);
        }

        IList<NonLethalObstacleAnchorCache> nonLethalAnchors = segment.GetNonLethalRowObstacleAnchors(rowIndex);

        // The other generators are called only when the row has cells of their kind.
        if (nonLethalAnchors.Count > 0 && m_NonLethalObstacleGenerator != null)
        {
            m_NonLethalObstacleGenerator.SpawnObstacle(position, lookAt, nonLethalAnchors, laneHeights);
        }

        IList<PetalCellCache> petals = segment.GetRowPetalCells(rowIndex);

        if (petals.Count > 0 && m_PetalGenerator != null)
        {
            m_PetalGenerator.SpawnPetal(position, lookAt, petals, laneHeights);
        }

        IList<EmberCellCache> embers = segment.GetRowEmberCells(rowIndex);

        if (embers.Count > 0 && m_EmberGenerator != null)
        {
            m_EmberGenerator.SpawnEmber(position, lookAt, embers, laneHeights);
        }

        IList<ItemCellCache> hearts = segment.GetRowHearts(rowIndex);

        if (hearts.Count > 0 && m_HeartGenerator != null)
        {
            m_HeartGenerator.SpawnLife(position, lookAt, hearts, m_Ride.IsEndless, laneHeights);
        }

        IList<ItemCellCache> powerups = segment.GetRowPowerups(rowIndex);

        if (powerups.Count > 0 && m_PowerupItemGenerator != null)
        {
            m_PowerupItemGenerator.SpawnPowerupItem(position, lookAt, powerups, laneHeights);
        }
    }

    private void StartNextSegment(Vector3 position)
    {
        Segment previousSegment = m_CurrentSegment;

        if (previousSegment != null)
        {
            sLaidSegment laid = new sLaidSegment();
            laid.Segment = previousSegment;
            // This is the previous segment's last row, because StartNextSegment runs before the
            // new point is recorded in m_LastGenerationPoint.
            laid.EndDepth = m_LastGenerationPoint.z;
            m_SegmentsAhead.Add(laid);
        }

        Segment next = ChooseNextSegment(previousSegment);

        m_CurrentSegment = next;
        m_RowIndex = 0;

        // The end depth assumes the rows lie straight along z: 8 rows starting at z 100 end at 100
        // + 7 separations.
        float endDepth = position.z + (next.Length - 1) * PathGenerator.PATH_ITEM_SEPARATION;
        m_SegmentManager.OnSegmentGenerationStarted(next, position.z, endDepth);

        PathItemGeneratorSequencerState state = m_CurrentState as PathItemGeneratorSequencerState;

        // Only a state of the sequencer's own kind is told about the new segment.
        if (state != null)
        {
            state.OnSegmentStarted(next, position.z);
        }

        // The hold is recomputed now that the new segment is current.
        UpdateWeatherHold();
    }

    private Segment ChooseNextSegment(Segment previousSegment)
    {
        // After the portal the path only needs empty ground until the next biome takes over.
        if (m_IsBiomeEnding)
        {
            // Once the portal is chosen, only empty ground follows, so a second portal is never
            // laid.
            return m_SegmentManager.GetEmptySegment(DEFAULT_EMPTY_ROWS, previousSegment);
        }

        // The distance is checked only between segments, so the portal comes after the current
        // segment ends, even if the laid distance has gone past the target. The flag set here
        // makes the end-of-biome event fire once.
        if (m_LaidDistance >= m_DistanceToCover)
        {
            m_IsBiomeEnding = true;
            GameEvents.Fire(GameEvent.OnEndOfBiomeInitiated, this);
            return m_SegmentManager.GetPortalSegment(PORTAL_EMPTY_ROWS_BEFORE, PORTAL_EMPTY_ROWS_AFTER, previousSegment);
        }

        // A ride with its own segment loop plays it over and over.
        if (m_Ride.LoopingSegments != null && m_Ride.LoopingSegments.Count > 0)
        {
            // Each looping entry is tried at most once per call, skipping null and empty ones. The
            // index keeps running across calls, so with 3 entries an index of 4 picks entry 1. If
            // every entry is empty, the choice falls through to the states.
            for (int i = 0; i < m_Ride.LoopingSegments.Count; i++)
            {
                Segment looping = m_Ride.LoopingSegments[m_LoopingSegmentIndex++ % m_Ride.LoopingSegments.Count];

                if (looping != null && looping.Length > 0)
                {
                    return looping;
                }
            }
        }

        // Each state in turn is asked; a state that is done hands over to the next one.
        for (int attempt = 0; attempt <= m_States.Count; attempt++)
        {
            PathItemGeneratorSequencerState state = m_CurrentState as PathItemGeneratorSequencerState;

            if (state == null)
            {
                break;
            }

            Segment segment = state.NextSegment(previousSegment);

            // The state moves on only if it was not already replaced while it was asked, so no
            // state is skipped. A segment it gave before finishing is still used.
            if (state.IsDone && state == m_CurrentState)
            {
                SetCurrentState(state.GetNextStateId());
            }

            if (segment != null && segment.Length > 0)
            {
                return segment;
            }
        }

        // Used when no state is current or none gave a segment with rows.
        return m_SegmentManager.GetNextSegment(previousSegment);
    }

    /// <summary>
    /// Extends the path to the end of the simulated extension, which follows the world's
    /// elevation; a side-scrolling segment keeps the path straight.
    /// </summary>
    private void OnPathReadyForExtension(ExtendedBezierPath simulatedPath, float generationRatio, Action<Vector3, bool> extendPath)
    {
        // The last point of the simulated path, taken into world space.
        Vector3 endPoint = simulatedPath.transform.TransformPoint(simulatedPath.Points[simulatedPath.Points.Count - 1]);
        // Only the segment being laid at this moment is checked.
        bool isStraight = m_CurrentSegment != null && m_CurrentSegment.ContainsAtLeastOneObstacle(Segment.SIDE_SCROLLING_OBSTACLE);

        extendPath(endPoint, isStraight);
    }

    private void OnPathItemGenerationDone()
    {
        foreach (PathItemGenerator generator in Generators)
        {
            if (generator != null)
            {
                generator.OnPathItemGenerationDone();
            }
        }
    }

    /// <summary>
    /// Reports the segments and the portal the rider has gone past.
    /// </summary>
    private void OnMovementUpdated(Vector3 displacement)
    {
        float depth = FrameUpdateVariables.CenteredPosition.z;
        bool hasPassedSegment = false;

        // Several segments can be passed in one update, and each of them is reported.
        while (m_SegmentsAhead.Count > 0 && m_SegmentsAhead[0].EndDepth <= depth)
        {
            Segment segment = m_SegmentsAhead[0].Segment;
            m_SegmentsAhead.RemoveAt(0);
            hasPassedSegment = true;

            // Generated stretches (empty and portal ground) are not segments of the data.
            if (global::SegmentManager.Instance.GetSegment(segment.SegmentId) == segment)
            {
                GameEvents.Fire(GameEvent.OnSegmentCompleted, this, segment.SegmentId);
            }
        }

        if (hasPassedSegment)
        {
            UpdateWeatherHold();
        }

        // The flag makes the biome's completion fire only once, the first time the rider's depth
        // reaches the portal row.
        if (!m_HasPassedPortal && depth >= m_PortalDepth)
        {
            m_HasPassedPortal = true;
            GameEvents.Fire(GameEvent.OnBiomeCompleted, this, (eBiomeId)m_BiomeId, m_Ride.CharacterId);
        }
    }

    /// <summary>
    /// The weather stays as it is while a segment made for it is laid and not yet passed.
    /// </summary>
    private void UpdateWeatherHold()
    {
        // The weather is held if the current segment, or any laid segment not yet passed, is
        // weather-bound; the search stops at the first one found.
        bool isHeld = m_CurrentSegment != null && m_SegmentManager.IsWeatherBound(m_CurrentSegment);

        for (int i = 0; i < m_SegmentsAhead.Count && !isHeld; i++)
        {
            isHeld = m_SegmentManager.IsWeatherBound(m_SegmentsAhead[i].Segment);
        }

        m_SegmentManager.HoldWeather(isHeld);
    }
    #endregion
}
