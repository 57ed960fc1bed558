/*
 * Parses one lane string into rows, each a list of cells stacked in one slot, and records obstacle
 * cells for the containment checks. Spaces separate rows and commas separate the items stacked in
 * a row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SegmentLane {

	private static readonly string[] LANE_CELL_SEPARATOR = new string[] { " " };
	private static readonly string[] CELL_ITEM_SEPARATOR = new string[] { "," };

	private List<List<SegmentLaneCell>> m_Cells = new List<List<SegmentLaneCell>>();
	private List<SegmentLaneCell> m_LaneObstacles = new List<SegmentLaneCell>();

	public SegmentLane(string lane) {
		ParseLane(lane);
	}

	/// <summary>
	/// Each given cell becomes a new row; an EMPTY cell whose amount is above 1 expands into that
	/// many rows.
	/// </summary>
	public SegmentLane(List<SegmentLaneCell> cells = null) {
		m_LaneObstacles.Clear();
		m_Cells.Clear();

		if (cells != null) {
			foreach (SegmentLaneCell cell in cells) {
				AddCell(cell, m_Cells.Count);
			}
		}
	}

	public IList<List<SegmentLaneCell>> Cells
	{
		get
		{
			return m_Cells.AsReadOnly();
		}
	}

	/// <summary>
	/// Appends one single-EMPTY row per count; zero or a negative amount adds nothing.
	/// </summary>
	public void AddEmptyCells(int amount) {
		for (int i = 0; i < amount; ++i) {
			AddCell(SegmentLaneCell.eType.EMPTY, 1, m_Cells.Count);
		}
	}

	public void AddCell(SegmentLaneCell.eType cellType, object value, int rowIndex) {
		SegmentLaneCell cell = new SegmentLaneCell(cellType, value);
		AddCell(cell, rowIndex);
	}

	/// <summary>
	/// A lane with no obstacle cells returns true for any list; a lane with obstacles needs each of
	/// their ids in the list, so an empty list gives false.
	/// </summary>
	public bool ContainsAllObstacles(IList<string> obstacleIds) {
		if (m_LaneObstacles.Count > 0 && obstacleIds.Count == 0) {
			return false;
		}

		foreach (SegmentLaneCell cell in m_LaneObstacles) {
			if (!obstacleIds.Contains(cell.GetObstacleId())) {
				return false;
			}
		}

		return true;
	}

	public bool ContainsAtLeastOneObstacle(IList<string> obstacleIds) {
		if (m_LaneObstacles.Count == 0 || obstacleIds.Count == 0) {
			return false;
		}

		foreach (SegmentLaneCell cell in m_LaneObstacles) {
			if (obstacleIds.Contains(cell.GetObstacleId())) {
				return true;
			}
		}

		return false;
	}

	private void ParseLane(string lane) {
		m_LaneObstacles.Clear();
		m_Cells.Clear();

		string[] aryCellItems = null;
		SegmentLaneCell cell = null;

		// Items of one space-separated token share rowIndex and stack in one row. After each
		// token, rowIndex moves to the current end, past any rows that an EMPTY run added.
		int rowIndex = m_Cells.Count;
		string[] aryCells = lane.Split(LANE_CELL_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
		for (int cellIndex = 0; cellIndex < aryCells.Length; ++cellIndex) {

			// Cell Item index is used to keep track of Index 0 vs Index 1 vs beyond.
			// This is so that the cells can keep track of which item they represent for the full obstacle cell.
			int cellItemIndex = 0;
			aryCellItems = aryCells[cellIndex].Split(CELL_ITEM_SEPARATOR, StringSplitOptions.None);

			for (int cellItemIndex2 = 0; cellItemIndex2 < aryCellItems.Length; ++cellItemIndex2) {
				cell = new SegmentLaneCell(aryCellItems[cellItemIndex2], cellItemIndex);
				AddCell(cell, rowIndex);

				if (!cell.IsEmpty()) {
					++cellItemIndex;
				}
			}

			rowIndex = m_Cells.Count;
		}
	}

	/// <summary>
	/// An EMPTY cell with an amount above 1 ignores rowIndex and appends that many EMPTY rows.
	/// Otherwise the cell stacks onto an existing row, or starts a new row at the end when rowIndex
	/// is past the last row.
	/// </summary>
	private void AddCell(SegmentLaneCell cell, int rowIndex) {
		if (cell.CellType == SegmentLaneCell.eType.EMPTY && cell.GetEmptyAmount() > 1) {
			AddEmptyCells(cell.GetEmptyAmount());
		} else {
			if (cell.CellType == SegmentLaneCell.eType.LETHAL_OBSTACLE || cell.CellType == SegmentLaneCell.eType.NON_LETHAL_OBSTACLE) {
				m_LaneObstacles.Add(cell);
			}

			if (rowIndex < m_Cells.Count) {
				m_Cells[rowIndex].Add(cell);
			} else {
				m_Cells.Add(new List<SegmentLaneCell>() { cell });
			}
		}
	}
}
