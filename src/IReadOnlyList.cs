/*
 * Read-only indexed sequence: a getter-only indexer and Count, plus enumeration.
 */
using System.Collections;
using System.Collections.Generic;

public interface IReadOnlyList<T> : IEnumerable<T>, IEnumerable
{
	T this [int index]
	{ get; }
	
	int Count
	{ get; }
}
