using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An extension for a list that
/// Loops if a wrong index is requested
/// </summary>
[System.Serializable]
public class LoopedList<T> : IList<T>, IReadOnlyList<T> {
	[SerializeField]
	private List<T> m_List;

	/// <summary>
	/// Default constructor
	/// </summary>
	public LoopedList() {
		m_List = new List<T>();
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	public LoopedList(List<T> iList) {
		m_List = new List<T>(iList);
	}


	public T this[int index] {
		get {
			// Fail-safe for casting elements from a non matching type
			if (m_List.Count > 0) {
				int loopedIndex = GetLoopedIndex(index);
				return m_List[loopedIndex];
			}

			// An empty list returns default instead of throwing, because GetLoopedIndex would
			// divide by a zero count.
			return default(T);
		}
		set {
			// Unlike the getter, this throws DivideByZeroException on an empty list.
			int loopedIndex = GetLoopedIndex(index);
			m_List[loopedIndex] = value;
		}
	}

	#region Method Overrides
	public int Count {
		get {
			return m_List.Count;
		}
	}

	public bool IsReadOnly {
		get {
			return false;
		}
	}
	#endregion

	/// <summary>
	/// Gets the looped index based on the index that has been passed.
	/// </summary>
	/// <returns>The looped index.</returns>
	/// <param name="index">Index.</param>
	public int GetLoopedIndex(int index) {
		// Need to make it looped
		index %= this.Count;
		if (index < 0) {
			index = this.Count + index;
		}

		return index;
	}

	/// <summary>
	/// Gets the delta index between elements.
	/// Positive change represents a clockwise shift from the perspective on the top
	/// </summary>
	/// <returns>The delta index between elements.</returns>
	/// <param name="fromElement">From element.</param>
	/// <param name="toElement">To element.</param>
	public int GetDeltaIndexBetweenElements(T fromElement, T toElement) {
		// Elements are found by IndexOf, so with duplicates the first match is used.
		int fromIndex = m_List.IndexOf(fromElement);
		int toIndex = m_List.IndexOf(toElement);

		if (-1 == fromIndex || -1 == toIndex) {
			// The message names fromElement even when it is toElement that is missing.
			throw new System.IndexOutOfRangeException("Unable to find element '" + fromElement.ToString() + "' in our list");
		}

		int index = GetDeltaIndexBetweenElements(fromIndex, toIndex);
		return index;
	}

	/// <summary>
	/// Returns the shorter way round as a signed step count. For example, with Count 8, from 1 to 6
	/// gives clockwise 5 and counter-clockwise 3, so the result is -3. A tie goes counter-clockwise
	/// and equal indexes give 0.
	/// </summary>
	public int GetDeltaIndexBetweenElements(int fromIndex, int toIndex) {
		int clockWiseIndexes;
		int countClockWiseIndex;

		if (toIndex > fromIndex) {
			clockWiseIndexes = toIndex - fromIndex;
			countClockWiseIndex = fromIndex + (this.Count - toIndex);

		} else {
			clockWiseIndexes = toIndex + (this.Count - fromIndex);
			countClockWiseIndex = fromIndex - toIndex;
		}

		// Return the shorter distance
		return (clockWiseIndexes < countClockWiseIndex) ? clockWiseIndexes : -countClockWiseIndex;
	}

	#region IList interface
	public int IndexOf(T item) {
		return m_List.IndexOf(item);
	}

	/// <summary>
	/// The IList members pass raw indexes through without looping.
	/// </summary>
	public void Insert(int index, T item) {
		m_List.Insert(index, item);
	}

	public void RemoveAt(int index) {
		m_List.RemoveAt(index);
	}

	public void Add(T item) {
		m_List.Add(item);
	}

	public void Clear() {
		m_List.Clear();
	}

	public bool Contains(T item) {
		return m_List.Contains(item);
	}

	public void CopyTo(T[] array, int arrayIndex) {
		m_List.CopyTo(array, arrayIndex);
	}

	public bool Remove(T item) {
		return m_List.Remove(item);
	}

	public IEnumerator<T> GetEnumerator() {
		return m_List.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
		return m_List.GetEnumerator();
	}
	#endregion
}
