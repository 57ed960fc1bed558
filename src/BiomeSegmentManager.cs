using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chooses the current biome's segments by tag frequency, among those its obstacles, the weather
/// and the neighbouring segments allow.
/// </summary>
public class BiomeSegmentManager
{
    #region Constants
    private static readonly ObstacleData.eType[] OBSTACLE_TYPES = { ObstacleData.eType.STATIC, ObstacleData.eType.DYNAMIC, ObstacleData.eType.SIDE_SCROLLING };
    #endregion

    #region Variables
    private WeatherController m_Weather;
    private Biome m_Biome;
    private SegmentFrequencies m_SegmentFrequencies;
    private ExtraGuardianSpawner m_ExtraGuardianSpawner;

    private List<ObstacleData> m_BiomeObstacles = new List<ObstacleData>();
    private List<string> m_BiomeObstacleIds = new List<string>();
    private List<string> m_WeatherBoundObstacleIds = new List<string>();
    private List<Segment> m_BiomeSegments = new List<Segment>();
    #endregion

    #region Constructors
    public BiomeSegmentManager(WeatherController weather)
    {
        m_Weather = weather;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Every obstacle that can appear in the biome, whatever the weather.
    /// </summary>
    public IList<string> BiomeObstacleIds
    {
        get { return m_BiomeObstacleIds.AsReadOnly(); }
    }
    #endregion

    #region Methods
    public void Initialize(Biome biome, SegmentFrequencies segmentFrequencies, ExtraGuardianSpawner extraGuardianSpawner)
    {
        m_Biome = biome;
        m_SegmentFrequencies = segmentFrequencies;
        m_ExtraGuardianSpawner = extraGuardianSpawner;

        m_BiomeObstacles.Clear();
        m_BiomeObstacleIds.Clear();
        m_WeatherBoundObstacleIds.Clear();

        string biomeId = biome.Id.ToString();

        foreach (ObstacleData.eType type in OBSTACLE_TYPES)
        {
            foreach (ObstacleData obstacle in ObstacleManager.Instance.FilterBiomeObstacles(biomeId, type))
            {
                m_BiomeObstacles.Add(obstacle);
                m_BiomeObstacleIds.Add(obstacle.ObstacleId);

                if (obstacle.WeatherIds.Count > 0)
                {
                    m_WeatherBoundObstacleIds.Add(obstacle.ObstacleId);
                }
            }
        }

        m_BiomeSegments.Clear();

        foreach (Segment segment in SegmentManager.FilterSegmentsContainingObstacles(SegmentManager.Instance.Segments, m_BiomeObstacleIds))
        {
            if (segment.Length > 0 && !biome.IsExcludedBiomeSegment(segment.SegmentId))
            {
                m_BiomeSegments.Add(segment);
            }
        }
    }

    /// <summary>
    /// The segment to follow the previous one (null at the start of the biome), of the forced tag
    /// when one is given. When nothing fits, an empty stretch.
    /// </summary>
    public Segment GetNextSegment(Segment previousSegment, string forcedTag = "")
    {
        List<Segment> candidates = GetPlayableSegments(previousSegment);
        Segment next = null;

        // A segment that names the segments to follow it leaves no choice.
        if (previousSegment != null && previousSegment.MandatoryAfterSegmentIds.Count > 0)
        {
            next = PickRandom(candidates.FindAll(segment => previousSegment.MandatoryAfterSegmentIds.Contains(segment.SegmentId)), previousSegment);
        }

        if (next == null && !string.IsNullOrEmpty(forcedTag))
        {
            next = PickRandom(WithTag(candidates, forcedTag), previousSegment);
        }

        if (next == null && m_SegmentFrequencies != null)
        {
            // The biome opens with a segment of the starting tag.
            if (previousSegment == null && !string.IsNullOrEmpty(m_SegmentFrequencies.FirstSegmentTag))
            {
                next = PickRandom(WithTag(candidates, m_SegmentFrequencies.FirstSegmentTag), previousSegment);
            }

            // Tags are drawn by frequency; a tag with nothing playable is dropped from the draw.
            Dictionary<string, FrequencyCalculator> tagFrequencies = new Dictionary<string, FrequencyCalculator>(m_SegmentFrequencies.TagFrequencies);

            while (next == null && tagFrequencies.Count > 0)
            {
                string tag = FrequencyCalculator.ChooseNext(tagFrequencies);
                next = PickRandom(WithTag(candidates, tag), previousSegment);
                tagFrequencies.Remove(tag);
            }
        }

        if (next == null)
        {
            next = PickRandom(candidates, previousSegment);
        }

        if (next == null)
        {
            next = GetEmptySegment(SegmentSequencerContext.DEFAULT_EMPTY_ROWS, previousSegment);
        }

        return next;
    }

    /// <summary>
    /// The empty stretch with the portal that ends the biome.
    /// </summary>
    public Segment GetPortalSegment(int emptyRowsBefore, int emptyRowsAfter, Segment previousSegment)
    {
        return SegmentManager.Instance.GeneratePortalSegment(emptyRowsBefore, emptyRowsAfter, previousSegment);
    }

    public Segment GetEmptySegment(int nbRows, Segment previousSegment)
    {
        return SegmentManager.Instance.GenerateEmptySegment(nbRows, previousSegment);
    }

    /// <summary>
    /// Tells the biome a segment is being laid between two depths, so it can ready side-scrolling
    /// scenery and monuments.
    /// </summary>
    public void OnSegmentGenerationStarted(Segment segment, float startDepth, float endDepth)
    {
        // The side-scrolling set-up works on the biome's path mesh; a biome without one skips it.
        if (m_Biome != null && (m_Biome.PathMesh != null || !segment.ContainsAtLeastOneObstacle(Segment.SIDE_SCROLLING_OBSTACLE)))
        {
            bool willHaveExtraGuardians = m_ExtraGuardianSpawner != null && m_ExtraGuardianSpawner.WillSpawnOnNext;
            m_Biome.OnSegmentGenerationStarted(willHaveExtraGuardians, segment, startDepth, endDepth);
        }
    }

    /// <summary>
    /// Whether a segment has obstacles that only appear in some weathers.
    /// </summary>
    public bool IsWeatherBound(Segment segment)
    {
        return segment.ContainsAtLeastOneObstacle(m_WeatherBoundObstacleIds);
    }

    /// <summary>
    /// Holds the weather as it is while a weather-bound segment lies ahead of the rider.
    /// </summary>
    public void HoldWeather(bool isHeld)
    {
        if (m_Weather != null)
        {
            m_Weather.IsWaitingOnDynamicSegment = isHeld;
        }
    }

    /// <summary>
    /// The biome's segments whose obstacles suit the current weather and that may follow the
    /// previous segment.
    /// </summary>
    private List<Segment> GetPlayableSegments(Segment previousSegment)
    {
        string weatherId = m_Weather != null && m_Weather.CurrentWeatherId != null ? m_Weather.CurrentWeatherId.ToString() : eWeatherId.FINE.ToString();
        List<string> weatherObstacleIds = new List<string>();

        foreach (ObstacleData obstacle in m_BiomeObstacles)
        {
            if (obstacle.WeatherIds.Count == 0 || obstacle.WeatherIds.Contains(weatherId))
            {
                weatherObstacleIds.Add(obstacle.ObstacleId);
            }
        }

        List<Segment> playable = new List<Segment>();

        foreach (Segment segment in m_BiomeSegments)
        {
            if (!segment.ContainsAllObstacles(weatherObstacleIds))
            {
                continue;
            }

            if (segment.MandatoryBeforeSegmentIds.Count > 0 && (previousSegment == null || !segment.MandatoryBeforeSegmentIds.Contains(previousSegment.SegmentId)))
            {
                continue;
            }

            if (previousSegment != null && (previousSegment.ExcludedAfterSegmentIds.Contains(segment.SegmentId) || segment.ExcludedBeforeSegmentIds.Contains(previousSegment.SegmentId)))
            {
                continue;
            }

            playable.Add(segment);
        }

        return playable;
    }

    private static List<Segment> WithTag(List<Segment> segments, string tag)
    {
        return segments.FindAll(segment => segment.Tags.Contains(tag));
    }

    /// <summary>
    /// A random segment, other than the previous one when there is a choice.
    /// </summary>
    private static Segment PickRandom(List<Segment> segments, Segment previousSegment)
    {
        if (segments.Count > 1 && previousSegment != null)
        {
            segments = segments.FindAll(segment => segment != previousSegment);
        }

        return segments.Count > 0 ? segments[Random.Range(0, segments.Count)] : null;
    }
    #endregion
}
