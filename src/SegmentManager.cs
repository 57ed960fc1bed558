using System.Collections.Generic;
using TelraTia.JsonUtilities;
using UnityEngine;

/// <summary>
/// Holds every parsed Segment for the run and offers filters, lookups and generated filler
/// segments.
/// </summary>
public class SegmentManager : ScriptableObject {
    private const string SEGMENTS_FILE_KEY = "Segments";

    private static SegmentManager m_Instance = null;

    private List<Segment> m_Segments = new List<Segment>();
    private Dictionary<string, List<Segment>> m_SegmentsByTag = null;

    #region Initialization / Destroy

    /// <summary>
    /// Created lazily; Kill destroys the instance and clears the reference so the next access
    /// builds a fresh one.
    /// </summary>
    public static SegmentManager Instance {
        get {
            //Try not to use On Destroy use Kill Method
            if (m_Instance == null) {
                m_Instance = ScriptableObject.CreateInstance<SegmentManager>();
            }

            return m_Instance;
        }
    }

    public static bool IsInstanceNull {
        get { return m_Instance == null; }
    }

    public IList<Segment> Segments {
        get { return m_Segments.AsReadOnly(); }
    }

    /// <summary>
    /// Find all the warnings and errors that occurred while parsing segments.
    /// Triggers validation on all the segment preparation code.
    /// This method is extremely slow when validating mission rides, so use it sparingly!
    /// </summary>
    /// <returns>A ValidationInfo object containing all the warnings and errors generated while
    /// parsing the segments.</returns>
    public ValidationInfo ValidationInfo {
        // Builds a new merged result on every read instead of caching it.
        get {
            ValidationInfo allValidationInfo = new ValidationInfo();

            foreach (Segment segment in m_Segments) {
                allValidationInfo.Merge(segment.ValidationInfo);
            }

            return allValidationInfo;
        }
    }

    public static void Kill() {
        if (m_Instance != null) {
            UnityEngine.Object.Destroy(m_Instance);
            m_Instance = null;
        }
    }

    /// <summary>
    /// Loads the Segments immediately. This is a synchronous call, which will only load the Default Segments json
    /// file that is included on every device.
    /// </summary>
    /// <param name="loadCache">If caching metadata for the <see cref="Segment"/>.</param>
    public static List<Segment> LoadImmediate(bool loadCache, string requestedSegmentId = "") {
        // The JSONFile is destroyed inside Load, so the caller must not touch it afterwards.
        JSONFile file = ScriptableObject.CreateInstance<JSONFile>();
        string filePath = JSONFile.DefaultPathWithKey(SEGMENTS_FILE_KEY, true);
        file.Initialize(filePath);

        return Load(file, loadCache, requestedSegmentId);
    }

    public static List<string> LoadIdsImmediate(string requestedSegmentId = "") {
        JSONFile file = ScriptableObject.CreateInstance<JSONFile>();
        string filePath = JSONFile.DefaultPathWithKey(SEGMENTS_FILE_KEY, true);
        file.Initialize(filePath);

        return LoadIds(file, requestedSegmentId);
    }

    public void Initialize() {
        // Loads whatever file is at hand now; if the server answers later, DataServerCallback
        // replaces the list again.
        JSONFile jsonFile = DataServerClient.Instance.GetJSONFileForKey(SEGMENTS_FILE_KEY, DataServerCallback);
        m_Segments.Clear();
        m_Segments = Load(jsonFile, true);
    }

    #endregion

    #region Filtering Segments

    public List<Segment> FilterSegmentsContainingObstacles(IList<string> availableObstacleIds) {
        return FilterSegmentsContainingObstacles(m_Segments, availableObstacleIds);
    }

    /// <summary>
    /// Only returns segments that contains all the obstacles defined in the
    /// availableObstacleIds list.
    /// Additional obstacles will be ignored, the segment does not need to contain
    /// ALL those obstacles, just all the ones referenced.
    /// Pass in an empty list of obstacles to return a list containing only segments
    /// that have no obstacles defined.
    /// </summary>
    public static List<Segment> FilterSegmentsContainingObstacles(IList<Segment> segments, IList<string> availableObstacleIds) {
        List<Segment> filteredSegments = new List<Segment>();

        for (int idx = 0; idx < segments.Count; idx++) {
            if (segments[idx].ContainsAllObstacles(availableObstacleIds)) {
                filteredSegments.Add(segments[idx]);
            }
        }

        return filteredSegments;
    }

    public List<Segment> FilterDynamicSegments(IList<string> dynamicObstacleIds) {
        return FilterDynamicSegments(m_Segments, dynamicObstacleIds);
    }

    public static List<Segment> FilterSideScrollingSegments(IList<Segment> segments, IList<string> sideScrollingObstacleIds) {
        List<Segment> filteredSegments = new List<Segment>();

        for (int idx = 0; idx < segments.Count; ++idx) {
            if (segments[idx].ContainsAtLeastOneObstacle(sideScrollingObstacleIds)) {
                filteredSegments.Add(segments[idx]);
            }
        }

        return filteredSegments;
    }

    public static List<Segment> FilterDynamicSegments(IList<Segment> segments, IList<string> dynamicObstacleIds) {
        List<Segment> filteredSegments = new List<Segment>();

        for (int idx = 0; idx < segments.Count; ++idx) {
            if (segments[idx].ContainsAtLeastOneObstacle(dynamicObstacleIds)) {
                filteredSegments.Add(segments[idx]);
            }
        }

        return filteredSegments;
    }

    #endregion

    #region Generating/Retrieving Segments

    /// <summary>
    /// Three lanes is the default when there is no previous segment; otherwise the lane count
    /// follows the previous segment so lanes stay continuous.
    /// </summary>
    public Segment GenerateEmptySegment(int nbRows, Segment previousSegment = null) {
        int numLanes = previousSegment != null ? previousSegment.Lanes.Count : 3;
        List<SegmentLane> lanes = new List<SegmentLane>();

        for (int idx = 0; idx < numLanes; ++idx) {
            SegmentLane emptyLane = new SegmentLane();
            emptyLane.AddEmptyCells(nbRows);
            lanes.Add(emptyLane);
        }

        Segment emptySegment = new Segment("Empty_" + numLanes.ToString(), true, new List<string>(),
            new List<string>(), new List<string>(), new List<string>(), new List<string>(), lanes);

        return emptySegment;
    }

    public Segment GeneratePortalSegment(int emptyCellsBefore, int emptyCellsAfter, Segment previousSegment = null) {
        int numLanes = previousSegment != null ? previousSegment.Lanes.Count : 3;
        List<SegmentLane> lanes = new List<SegmentLane>();

        for (int idx = 0; idx < numLanes; ++idx) {
            SegmentLane emptyLane = new SegmentLane();
            emptyLane.AddEmptyCells(emptyCellsBefore);
            // The portal sits at index emptyCellsBefore, right after the leading empty cells; for
            // example 2 before and 3 after gives six cells with the portal third.
            emptyLane.AddCell(SegmentLaneCell.eType.PORTAL, 1, emptyLane.Cells.Count);
            emptyLane.AddEmptyCells(emptyCellsAfter);
            lanes.Add(emptyLane);
        }

        Segment emptySegment = new Segment("Portal_" + numLanes.ToString(), true, new List<string>(),
            new List<string>(), new List<string>(), new List<string>(), new List<string>(), lanes);

        return emptySegment;
    }

    public Segment GetSegment(string segmentId) {
        for (int idx = 0; idx < m_Segments.Count; idx++) {
            if (m_Segments[idx].SegmentId == segmentId) {
                return m_Segments[idx];
            }
        }
        return null;
    }

    #endregion

    /// <summary>
    /// Initializes the segment manager with segments from the specified file.
    /// </summary>
    /// <param name="jsonFile">The segments file to load.</param>
    private static List<Segment> Load(JSONFile jsonFile, bool loadCache, string requestedSegmentId = "") {
        List<Segment> segments = new List<Segment>();
        List<string> keys = jsonFile.GetAllKeys();

        foreach (string key in keys) {
            // An empty requestedSegmentId loads every key; otherwise only the exact key match
            // loads, so an unknown id yields an empty list.
            if (string.IsNullOrEmpty(requestedSegmentId) || key == requestedSegmentId) {
                // Attempt to parse segment
                Segment segment = new Segment(key, jsonFile.GetObjectValue(key), loadCache);
                segments.Add(segment);
            }
        }

        DestroyImmediate(jsonFile);
        return segments;
    }

    private static List<string> LoadIds(JSONFile jsonFile, string requestedSegmentId = "") {
        List<string> segmentIds = new List<string>();
        List<string> keys = jsonFile.GetAllKeys();

        foreach (string key in keys) {
            if (string.IsNullOrEmpty(requestedSegmentId) || key == requestedSegmentId) {
                segmentIds.Add(key);
            }
        }

        DestroyImmediate(jsonFile);
        return segmentIds;
    }

    /// <summary>
    /// Returns the union over the given tags with no duplicates; a null or empty tag list returns
    /// every segment.
    /// </summary>
    private List<Segment> GetAllSegmentsContainingTag(List<string> tags) {
        PopulateTagDictionary();

        List<Segment> filteredSegments = new List<Segment>();

        List<Segment> relevantSegments = null;
        if (tags != null && tags.Count > 0) {
            for (int tagIdx = 0; tagIdx < tags.Count; tagIdx++) {
                if (m_SegmentsByTag.ContainsKey(tags[tagIdx])) {
                    relevantSegments = m_SegmentsByTag[tags[tagIdx]];

                    //Let's check for the right segment in the group,
                    //We only want segments we don't already have.
                    for (int segIdx = 0; segIdx < relevantSegments.Count; segIdx++) {
                        // List.Contains is a linear scan, so the cost grows with how many segments
                        // overlap.
                        if (!filteredSegments.Contains(relevantSegments[segIdx])) {
                            filteredSegments.Add(relevantSegments[segIdx]);
                        }
                    }
                }
            }
        } else {
            filteredSegments.AddRange(m_Segments);
        }

        return filteredSegments;
    }

    /// <summary>
    /// Built once and reused; it must be set back to null whenever m_Segments is replaced or it
    /// will hold stale segments.
    /// </summary>
    private void PopulateTagDictionary() {
        if (m_SegmentsByTag == null) {
            m_SegmentsByTag = new Dictionary<string, List<Segment>>();

            //Group the segments by their tags.
            foreach (Segment segment in m_Segments) {
                foreach (string tag in segment.Tags) {
                    if (!m_SegmentsByTag.ContainsKey(tag)) {
                        m_SegmentsByTag.Add(tag, new List<Segment>());
                    }
                    m_SegmentsByTag[tag].Add(segment);
                }
            }
        }
    }

    private void DataServerCallback(DataServerRequest r){
        if(!r.DidError && r.Data != null){
            JSONFile jsonFile = ScriptableObject.CreateInstance<JSONFile>();
            jsonFile.ParseFromString(r.Data);

            m_Segments.Clear();
            m_SegmentsByTag = null; //Reset this so it gets rebuilt on the next filter call.
            m_Segments = Load(jsonFile, true);
        }
    }
}
