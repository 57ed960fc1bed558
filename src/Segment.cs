/*
 * Models a level segment as lanes of stacked cells, loaded from a Hashtable by Deserialize or from
 * lists by the second constructor. LoadCache builds the component caches and walks the segment row
 * by row and lane by lane, giving every cell to each cache; that walk also sets Length. Row
 * queries such as GetRowObstacleAnchors forward to those caches, so LoadCache must have run first.
 * Obstacle data comes from ObstacleManager, or from a table loaded once when no instance exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Segment {

	public static readonly List<string> SIDE_SCROLLING_OBSTACLE = new List<string> {
		"SIDE_START"
	};

	private string m_SegmentId = string.Empty;
	private List<string> m_MandatoryBeforeSegmentIds = new List<string>();
	private List<string> m_MandatoryAfterSegmentIds = new List<string>();
	private List<string> m_ExcludedBeforeSegmentIds = new List<string>();
	private List<string> m_ExcludedAfterSegmentIds = new List<string>();
	private List<string> m_Tags = new List<string>();
	private List<SegmentLane> m_Lanes = new List<SegmentLane>();
	/// <summary>
	/// Holds only segment-level warnings, such as the empty-segment warning from LoadCache; the
	/// ValidationInfo property merges it with the cell and cache warnings.
	/// </summary>
	private ValidationInfo m_ValidationInfo = new ValidationInfo();

	/// <summary>
	/// The id is set before Deserialize runs; Deserialize clears every list and cache reference,
	/// refills the lists and builds caches only when loadCache is true.
	/// </summary>
	public Segment(string segmentId, object serialization, bool loadCache) {
		m_SegmentId = segmentId;
		Deserialize(serialization, loadCache);
	}

	public Segment(string segmentId,
				bool loadCache,
				List<string> mandatoryBeforeSegmentIds,
				List<string> mandatoryAfterSegmentIds,
				List<string> excludedBeforeSegmentIds,
				List<string> excludedAfterSegmentIds,
				List<string> tags,
				List<SegmentLane> lanes) {

		ClearCache();

		m_SegmentId = segmentId;
		// The lists are stored as given, not copied, so the caller's later changes show up here,
		// and a null list makes its read-only property throw. Lanes are not padded here as
		// Deserialize pads them; GetRowCells fills short lanes with EMPTY cells when read instead.
		m_MandatoryBeforeSegmentIds = mandatoryBeforeSegmentIds;
		m_MandatoryAfterSegmentIds = mandatoryAfterSegmentIds;
		m_ExcludedBeforeSegmentIds = excludedBeforeSegmentIds;
		m_ExcludedAfterSegmentIds = excludedAfterSegmentIds;
		m_Tags = tags;
		m_Lanes = lanes;

		if (loadCache) {
			LoadCache();
		}
	}

	public string SegmentId
	{
		get
		{
			return m_SegmentId;
		}
	}

	public IList<string> MandatoryBeforeSegmentIds
	{
		get
		{
			return m_MandatoryBeforeSegmentIds.AsReadOnly();
		}
	}

	public IList<string> MandatoryAfterSegmentIds
	{
		get
		{
			return m_MandatoryAfterSegmentIds.AsReadOnly();
		}
	}

	public IList<string> ExcludedBeforeSegmentIds
	{
		get
		{
			return m_ExcludedBeforeSegmentIds.AsReadOnly();
		}
	}

	public IList<string> ExcludedAfterSegmentIds
	{
		get
		{
			return m_ExcludedAfterSegmentIds.AsReadOnly();
		}
	}

	public IList<string> Tags
	{
		get
		{
			return m_Tags.AsReadOnly();
		}
	}

	public IList<SegmentLane> Lanes
	{
		get
		{
			return m_Lanes.AsReadOnly();
		}
	}

	/// <summary>
	/// Number of rows found by the last cache walk; it stays 0 until LoadCache runs.
	/// </summary>
	public int Length
	{
		get
		{
			return m_Length;
		}
	}

	public bool HasDropoffs {
		get;
		set;
	}

	public bool HasHillslides {
		get;
		set;
	}

	public bool HasChasms {
		get;
		set;
	}

	/// <summary>
	/// Rebuilt on every read by walking every cell of every lane, so it reflects the current state;
	/// caches that were never built are null and skipped.
	/// </summary>
	public ValidationInfo ValidationInfo
	{
		get
		{
			// Merged ValidationInfo for all lanes and segment.
			ValidationInfo validationInfo = new ValidationInfo();
			validationInfo.Merge(m_ValidationInfo);

			foreach (SegmentLane lane in m_Lanes) {
				foreach (List<SegmentLaneCell> cells in lane.Cells) {
					foreach (SegmentLaneCell cell in cells) {
						validationInfo.Merge(cell.ValidationInfo);
					}
				}
			}

			if (m_WorldElevationCache != null) {
				validationInfo.Merge(m_WorldElevationCache.ValidationInfo);
			}

			if (m_PathHeightCache != null) {
				validationInfo.Merge(m_PathHeightCache.ValidationInfo);
			}

			if (m_ObstacleCache != null) {
				validationInfo.Merge(m_ObstacleCache.ValidationInfo);
			}

			if (m_PetalCache != null) {
				validationInfo.Merge(m_PetalCache.ValidationInfo);
			}

			if (m_EmberCache != null) {
				validationInfo.Merge(m_EmberCache.ValidationInfo);
			}

			if (m_HeartCache != null) {
				validationInfo.Merge(m_HeartCache.ValidationInfo);
			}

			if (m_PowerupCache != null) {
				validationInfo.Merge(m_PowerupCache.ValidationInfo);
			}

			if (m_NonLethalObstacleCache != null) {
				validationInfo.Merge(m_NonLethalObstacleCache.ValidationInfo);
			}

			return validationInfo;
		}
	}

	/// <summary>
	/// Returns one entry per lane with the cells stacked at rowIndex; the inner lists are the
	/// lanes' own lists. A lane too short for rowIndex gets a new list holding one EMPTY cell,
	/// keeping lane positions aligned. When every lane is too short the result is emptied, which
	/// ParseComponentCaches treats as the end. Example: lanes of 3 and 5 rows give [EMPTY], [cells]
	/// for row 4 and an empty list for row 5.
	/// </summary>
	public List<List<SegmentLaneCell>> GetRowCells(int rowIndex) {
		List<List<SegmentLaneCell>> rowCells = new List<List<SegmentLaneCell>>();

		SegmentLaneCell emptyCell = null;
		int numEmpty = 0;
		for (int laneIndex = 0; laneIndex < m_Lanes.Count; ++laneIndex) {
			if (rowIndex < m_Lanes[laneIndex].Cells.Count) {
				rowCells.Add(m_Lanes[laneIndex].Cells[rowIndex]);
			} else {
				++numEmpty;
				emptyCell = new SegmentLaneCell(SegmentLaneCell.eType.EMPTY, 1);
				rowCells.Add(new List<SegmentLaneCell>() { emptyCell });
			}
		}

		if (numEmpty == m_Lanes.Count) {
			rowCells.Clear();
		}

		return rowCells;
	}

	/// <summary>
	/// Keys are (lane index, cell HeightIndex) for each cell of itemType in the row; two matching
	/// cells in one lane with the same HeightIndex make Dictionary.Add throw. A row past the end
	/// gives an empty dictionary.
	/// </summary>
	public Dictionary<KeyValuePair<int, int>, SegmentLaneCell> GetRowItemsByLaneIndex(int rowIndex, SegmentLaneCell.eType itemType) {
		Dictionary<KeyValuePair<int, int>, SegmentLaneCell> rowItems = new Dictionary<KeyValuePair<int, int>, SegmentLaneCell>();

		List<List<SegmentLaneCell>> rowCells = GetRowCells(rowIndex);

		for (int laneIndex = 0; laneIndex < rowCells.Count; ++laneIndex) {
			for (int cellIndex = 0; cellIndex < rowCells[laneIndex].Count; ++cellIndex) {
				if (rowCells[laneIndex][cellIndex].CellType == itemType) {
					rowItems.Add(new KeyValuePair<int, int>(laneIndex, rowCells[laneIndex][cellIndex].HeightIndex), rowCells[laneIndex][cellIndex]);
				}
			}
		}

		return rowItems;
	}

	/// <summary>
	/// Only a Hashtable is read; any other object leaves the segment with empty lists. Unknown keys
	/// and values that are not ArrayLists are skipped.
	/// </summary>
	private void Deserialize(object serialization, bool loadCache) {
		ClearCache();

		m_MandatoryBeforeSegmentIds.Clear();
		m_MandatoryAfterSegmentIds.Clear();
		m_ExcludedBeforeSegmentIds.Clear();
		m_ExcludedAfterSegmentIds.Clear();
		m_Tags.Clear();
		m_Lanes.Clear();

		if (serialization is Hashtable) {
			Hashtable hashtable = serialization as Hashtable;

			// These foreach loops cast each key and list element to string, so a non-string entry
			// throws InvalidCastException.
			foreach (string key in hashtable.Keys) {
				if (key == "mandatoryBefore" && hashtable[key] is ArrayList) {
					foreach (string mandatoryBefore in (hashtable[key] as ArrayList)) {
						m_MandatoryBeforeSegmentIds.Add(mandatoryBefore.ToString());
					}
				} else if (key == "mandatoryAfter" && hashtable[key] is ArrayList) {
					foreach (string mandatoryAfter in (hashtable[key] as ArrayList)) {
						m_MandatoryAfterSegmentIds.Add(mandatoryAfter.ToString());
					}
				} else if (key == "excludedBefore" && hashtable[key] is ArrayList) {
					foreach (string excludedBefore in (hashtable[key] as ArrayList)) {
						m_ExcludedBeforeSegmentIds.Add(excludedBefore.ToString());
					}
				} else if (key == "excludedAfter" && hashtable[key] is ArrayList) {
					foreach (string excludedAfter in (hashtable[key] as ArrayList)) {
						m_ExcludedAfterSegmentIds.Add(excludedAfter.ToString());
					}
				} else if (key == "tags" && hashtable[key] is ArrayList) {
					foreach (string tag in (hashtable[key] as ArrayList)) {
						m_Tags.Add(tag.ToString());
					}
				} else if (key == "lanes" && hashtable[key] is ArrayList) {
					// Shorter lanes are padded with EMPTY cells to the longest lane's row count,
					// so all lanes end on the same row. Example: lanes of 4 and 6 rows leave the
					// first with 2 added EMPTY rows.
					int maxLaneLength = 0;

					ArrayList aryLanes = hashtable[key] as ArrayList;
					for (int laneIndex = 0; laneIndex < aryLanes.Count; ++laneIndex) {
						SegmentLane lane = new SegmentLane(aryLanes[laneIndex].ToString());
						m_Lanes.Add(lane);

						if (maxLaneLength < lane.Cells.Count) {
							maxLaneLength = lane.Cells.Count;
						}
					}

					foreach (SegmentLane lane in m_Lanes) {
						if (lane.Cells.Count < maxLaneLength) {
							lane.AddEmptyCells(maxLaneLength - lane.Cells.Count);
						}
					}
				}
			}
		}

		if (loadCache) {
			LoadCache();
		}
	}

	/// <summary>
	/// Appends the obstacle cache's text, so the caches must have been loaded.
	/// </summary>
	public override string ToString() {
		string debugString = m_SegmentId;
		debugString += "\nSegment Tag: ";
		for (int tagIndex = 0; tagIndex < m_Tags.Count; ++tagIndex) {
			if (tagIndex > 0) {
				debugString += ", ";
			}

			debugString += m_Tags[tagIndex];
		}

		debugString += "\nSegment Length: " + m_Length;
		debugString += "\n" + m_ObstacleCache.ToString();
		return debugString;
	}

	/// <summary>
	/// Drops only the cache references; Length and the segment's own warnings are kept.
	/// </summary>
	private void ClearCache() {
		m_WorldElevationCache = null;
		m_PathHeightCache = null;
		m_ObstacleCache = null;
		m_PetalCache = null;
		m_EmberCache = null;
		m_HeartCache = null;
		m_PowerupCache = null;
		m_NonLethalObstacleCache = null;
	}

	/// <summary>
	/// All caches are created first, but the obstacle cache is walked alone before the other seven
	/// are walked together, so it is complete when they parse. The temporary obstacle table is
	/// dropped before and after, so lookups during loading share one table that is not kept.
	/// </summary>
	private void LoadCache() {
		if (m_TempLoadedObstacles != null) {
			m_TempLoadedObstacles.Clear();
			m_TempLoadedObstacles = null;
		}

		List<SegmentComponentCache> cacheList = new List<SegmentComponentCache>();
		m_ObstacleCache = new ObstacleCache(this);

		m_WorldElevationCache = new WorldElevationCache(this);
		cacheList.Add(m_WorldElevationCache);

		m_PathHeightCache = new PathHeightCache(this);
		cacheList.Add(m_PathHeightCache);

		m_PetalCache = new PetalCache(this);
		cacheList.Add(m_PetalCache);

		m_EmberCache = new EmberCache(this);
		cacheList.Add(m_EmberCache);

		m_HeartCache = new SimpleItemCache(this, SegmentLaneCell.eType.HEART);
		cacheList.Add(m_HeartCache);

		m_PowerupCache = new SimpleItemCache(this, SegmentLaneCell.eType.POWERUP);
		cacheList.Add(m_PowerupCache);

		m_NonLethalObstacleCache = new NonLethalObstacleCache(this);
		cacheList.Add(m_NonLethalObstacleCache);

		ParseComponentCaches(m_ObstacleCache);
		// Each walk adds one per row, so the count is reset between the two; otherwise a 10-row
		// segment would report 20.
		m_Length = 0;
		ParseComponentCaches(cacheList);

		// Zero means GetRowCells found no row at all: either there are no lanes or every lane is
		// empty.
		if (m_Length == 0) {
			m_ValidationInfo.AddWarning("Segment is empty!");
		}

		if (m_TempLoadedObstacles != null) {
			m_TempLoadedObstacles.Clear();
			m_TempLoadedObstacles = null;
		}
	}

	private int m_Length = 0;
	private ObstacleCache m_ObstacleCache = null;

	private WorldElevationCache m_WorldElevationCache = null;
	private PathHeightCache m_PathHeightCache = null;
	private PetalCache m_PetalCache = null;
	private EmberCache m_EmberCache = null;
	private SimpleItemCache m_HeartCache = null;
	private SimpleItemCache m_PowerupCache = null;
	private NonLethalObstacleCache m_NonLethalObstacleCache = null;

	private void ParseComponentCaches(SegmentComponentCache componentCache) {
		List<SegmentComponentCache> cacheList = new List<SegmentComponentCache>();
		cacheList.Add(componentCache);
		ParseComponentCaches(cacheList);
	}

	/// <summary>
	/// For each row, OnSegmentRowStarted goes to every cache; then for each lane come
	/// OnSegmentLaneStarted, ParseSegmentLaneCell for each stacked cell, and OnSegmentLaneDone.
	/// Every cache gets a step before the next step starts. OnSegmentDone runs once at the end,
	/// even when there were no rows.
	/// </summary>
	private void ParseComponentCaches(List<SegmentComponentCache> componentCaches) {
		int numCaches = componentCaches.Count;

		SegmentLaneCell segmentLaneCell = null;
		bool bNoRows = false;
		int rowIndex = 0;

		int componentIndex, cellIndex;
		List<List<SegmentLaneCell>> rowCells = null;
		// Stops at the first row where every lane has run out; until then, shorter lanes supply
		// EMPTY cells.
		do {
			rowCells = GetRowCells(rowIndex);

			if (rowCells.Count > 0) {
				++m_Length;

				for (componentIndex = 0; componentIndex < numCaches; ++componentIndex) {
					componentCaches[componentIndex].OnSegmentRowStarted(rowIndex);
				}

				for (int laneIndex = 0; laneIndex < rowCells.Count; ++laneIndex) {
					for (componentIndex = 0; componentIndex < numCaches; ++componentIndex) {
						componentCaches[componentIndex].OnSegmentLaneStarted(laneIndex);
					}

					for (cellIndex = 0; cellIndex < rowCells[laneIndex].Count; ++cellIndex) {
						segmentLaneCell = rowCells[laneIndex][cellIndex];

						for (componentIndex = 0; componentIndex < numCaches; ++componentIndex) {
							componentCaches[componentIndex].ParseSegmentLaneCell(segmentLaneCell);
						}
					}

					for (componentIndex = 0; componentIndex < numCaches; ++componentIndex) {
						componentCaches[componentIndex].OnSegmentLaneDone();
					}
				}

			} else {
				bNoRows = true;
			}

			++rowIndex;
		} while (!bNoRows);

		for (componentIndex = 0; componentIndex < numCaches; ++componentIndex) {
			componentCaches[componentIndex].OnSegmentDone();
		}
	}

	/// <summary>
	/// With an ObstacleManager instance the lookup goes straight to it. Otherwise the table is
	/// loaded once through LoadImmediate into the ref dictionary, which later calls reuse. An id
	/// not in the table returns null.
	/// </summary>
	private static ObstacleData GetObstacle(string obstacleId, ref Dictionary<string, ObstacleData> tempObstacles) {
		if (!ObstacleManager.IsInstanceNull) {
			return ObstacleManager.Instance.GetObstacle(obstacleId);
		}

		if (tempObstacles == null) {
			tempObstacles = ObstacleManager.LoadImmediate(string.Empty);
		}

		if (tempObstacles.ContainsKey(obstacleId)) {
			return tempObstacles[obstacleId];
		}

		return null;
	}

	/// <summary>
	/// Fallback obstacle table, filled lazily by GetObstacle and discarded by LoadCache before and
	/// after loading.
	/// </summary>
	protected Dictionary<string, ObstacleData> m_TempLoadedObstacles;

	public ObstacleData GetObstacle(string obstacleId) {
		return GetObstacle(obstacleId, ref m_TempLoadedObstacles);
	}

	/// <summary>
	/// Scans rows 0 to Length - 1 and returns the first row with an anchor of this id, or -1 when
	/// none has one, including when Length is 0.
	/// </summary>
	public int GetFirstRowIndexOfObstacle(string obstacleId) {
		List<ObstacleAnchorCache> rowObstacles = new List<ObstacleAnchorCache>();
		for (int rowIndex = 0; rowIndex < m_Length; ++rowIndex) {
			rowObstacles.Clear();
			rowObstacles.AddRange(GetRowObstacleAnchors(rowIndex));

			for (int obstacleIndex = 0; obstacleIndex < rowObstacles.Count; ++obstacleIndex) {
				if (rowObstacles[obstacleIndex].ObstacleId == obstacleId) {
					return rowIndex;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// This and the row queries below forward to caches created by LoadCache.
	/// </summary>
	public IList<ObstacleAnchorCache> GetRowObstacleAnchors(int rowIndex) {
		return m_ObstacleCache.GetRowObstacleAnchors(rowIndex);
	}

	public IList<PetalCellCache> GetRowPetalCells(int rowIndex) {
		return m_PetalCache.GetRowPetalCells(rowIndex);
	}

	public IList<EmberCellCache> GetRowEmberCells(int rowIndex) {
		return m_EmberCache.GetRowEmberCells(rowIndex);
	}

	public IList<ItemCellCache> GetRowHearts(int rowIndex) {
		return m_HeartCache.GetRowItems(rowIndex);
	}

	public IList<ItemCellCache> GetRowPowerups(int rowIndex) {
		return m_PowerupCache.GetRowItems(rowIndex);
	}

	public IList<NonLethalObstacleAnchorCache> GetNonLethalRowObstacleAnchors(int rowIndex) {
		return m_NonLethalObstacleCache.GetRowObstacleAnchors(rowIndex);
	}

	public float GetWorldElevationOffset(int rowIndex) {
		return m_WorldElevationCache.GetElevationOffsetForRow(rowIndex);
	}

	public PathHeightCache.sRowHeights GetLaneHeights(int rowIndex) {
		return m_PathHeightCache.GetLaneHeightsForRow(rowIndex);
	}

	/// <summary>
	/// A segment with no lanes or no obstacle cells returns true, even for an empty list; otherwise
	/// each obstacle id must be in the list.
	/// </summary>
	public bool ContainsAllObstacles(IList<string> obstacleIds) {
		foreach (SegmentLane lane in m_Lanes) {
			if (!lane.ContainsAllObstacles(obstacleIds)) {
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// True when any lane has an obstacle cell whose id is in the list; an empty list gives false.
	/// </summary>
	public bool ContainsAtLeastOneObstacle(IList<string> obstacleIds) {
		foreach (SegmentLane lane in m_Lanes) {
			if (lane.ContainsAtLeastOneObstacle(obstacleIds)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns null for a null or empty id or when no obstacle data is found; otherwise the
	/// obstacle cache gives the action at this row and lane.
	/// </summary>
	public Nullable<ObstacleData.sLaneAction> GetObstacleCellAction(string obstacleId, int rowIndex, int laneIndex) {
		if (m_ObstacleCache == null) {
			Debug.LogError("ObstacleCache is null!");
		}

		if (!string.IsNullOrEmpty(obstacleId)) {
			ObstacleData obstacleData = GetObstacle(obstacleId);
			if (obstacleData != null) {
				return m_ObstacleCache.GetObstacleCellAction(obstacleData, rowIndex, laneIndex);
			}
		}

		return null;
	}

	/// <summary>
	/// An empty id or an unknown obstacle adds nothing and logs nothing.
	/// </summary>
	public void AddObstacle(string obstacleId, int rowIndex, int laneIndex, float heightOffset) {
		if (m_ObstacleCache == null) {
			Debug.LogError("ObstacleCache is null!");
		}

		if (!string.IsNullOrEmpty(obstacleId)) {
			ObstacleData obstacleData = GetObstacle(obstacleId);
			if (obstacleData != null) {
				m_ObstacleCache.AddObstacle(obstacleData, rowIndex, laneIndex, heightOffset);
			}
		}
	}

	/// <summary>
	/// A lethal obstacle cell uses the HeightOffset of its obstacle's lane action at this row and
	/// lane. Other cells, and lethal cells with no action found, fall back to the height by type.
	/// </summary>
	public float GetCellItemHeight(int rowIndex, int laneIndex, SegmentLaneCell cell) {
		if (cell.CellType == SegmentLaneCell.eType.LETHAL_OBSTACLE) {
			Nullable<ObstacleData.sLaneAction> lethalCellAction = GetObstacleCellAction(cell.GetObstacleId(), rowIndex, laneIndex);
			if (lethalCellAction != null) {
				return ((ObstacleData.sLaneAction)lethalCellAction).HeightOffset;
			}
		}
		
		return GetCellItemHeight(cell);
	}

	/// <summary>
	/// Petal and ember cells sit at 3; hearts, powerups and all other types give 0.
	/// </summary>
	public float GetCellItemHeight(SegmentLaneCell cell) {
		if (cell.IsPetal()) {
			return 3f;
		} else if(cell.IsEmber()) {
			return 3f;
		} else if (cell.CellType == SegmentLaneCell.eType.HEART) {
			return 0f;
		} else if (cell.CellType == SegmentLaneCell.eType.POWERUP) {
			return 0f;
		}
		
		return 0;
	}
}
