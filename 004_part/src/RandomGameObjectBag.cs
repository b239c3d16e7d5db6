using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where CubeHandler draws its pieces from. Weighted items stay in the bag and are drawn at
/// random by weight; one-time items are drawn first, at random, and leave the bag when drawn, so
/// queued pieces (blockers, bonuses, a deadlocked board) come out reshuffled.
/// </summary>
public class RandomGameObjectBag
{
	readonly List<GameObject> items = new List<GameObject>();
	readonly List<int> weights = new List<int>();
	int totalWeight;
	readonly List<GameObject> oneTime = new List<GameObject>();

	public void AddItem(GameObject item, int weight)
	{
		items.Add(item);
		weights.Add(Mathf.Max(0, weight));
		totalWeight += Mathf.Max(0, weight);
	}

	public void AddOneTimeItem(GameObject item)
	{
		oneTime.Add(item);
	}

	/// <summary>
	/// The one-time items still waiting.
	/// </summary>
	public int Count()
	{
		return oneTime.Count;
	}

	public void ClearBag()
	{
		items.Clear();
		weights.Clear();
		totalWeight = 0;
		oneTime.Clear();
	}

	/// <summary>
	/// A one-time item if any waits, else a weighted one; null from an empty bag.
	/// </summary>
	public GameObject GetNext()
	{
		if (oneTime.Count > 0)
		{
			int r = Random.Range(0, oneTime.Count);
			GameObject o = oneTime[r];
			oneTime.RemoveAt(r);
			return o;
		}

		if (items.Count == 0)
			return null;
		// Without any positive weight every item is as likely.
		if (totalWeight <= 0)
			return items[Random.Range(0, items.Count)];

		int pick = Random.Range(0, totalWeight);
		for (int i = 0; i < items.Count; i++)
		{
			pick -= weights[i];
			if (pick < 0)
				return items[i];
		}
		return items[items.Count - 1];
	}
}
