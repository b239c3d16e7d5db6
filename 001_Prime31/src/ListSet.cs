using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list that holds each item once, in the order first added. Items count as the same through
/// their Equals, so challenges with the same _id that arrive from two requests are kept once.
/// </summary>
public class ListSet<T> : IEnumerable<T>
{
	readonly List<T> items = new List<T>();
	readonly HashSet<T> known = new HashSet<T>();

	public int Count { get { return items.Count; } }

	/// <summary>
	/// False when an equal item is already held.
	/// </summary>
	public bool Add(T item)
	{
		if (!known.Add(item))
			return false;
		items.Add(item);
		return true;
	}

	public void AddRange(IEnumerable<T> collection)
	{
		foreach (T item in collection)
		{
			Add(item);
		}
	}

	public bool Contains(T item)
	{
		return known.Contains(item);
	}

	public void Clear()
	{
		items.Clear();
		known.Clear();
	}

	public IEnumerator<T> GetEnumerator()
	{
		return items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
