/*
 * Base for the caches that Segment walks: the start callbacks record the current row and lane, so
 * subclasses parsing a cell know its position.
 */
using UnityEngine;

public abstract class SegmentComponentCache {

	protected Segment m_Segment = null;
	protected int m_CurrRowIndex;
	protected int m_CurrLaneIndex;

	public abstract void ParseSegmentLaneCell(SegmentLaneCell cell);

	protected ValidationInfo m_ValidationInfo = new ValidationInfo();
	public ValidationInfo ValidationInfo {
		get {
			return m_ValidationInfo;
		}
	}

	public virtual void OnSegmentRowStarted(int rowIndex) {
		m_CurrRowIndex = rowIndex;
	}

	public virtual void OnSegmentLaneStarted(int laneIndex) {
		m_CurrLaneIndex = laneIndex;
	}

	public virtual void OnSegmentLaneDone() {
	}

	public virtual void OnSegmentDone() {
	}

	/// <summary>
	/// Clears earlier warnings and binds the cache to its segment.
	/// </summary>
	protected virtual void Initialize(Segment segment) {
		m_ValidationInfo.Clear();
		m_Segment = segment;
	}
}
