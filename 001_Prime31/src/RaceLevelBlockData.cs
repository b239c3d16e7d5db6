/*
 * Design entry pairing a block with its pick weight and a cap on repeats in a row, where 0 means
 * no cap. A bare block converts to an entry with default values.
 */
using System;
using UnityEngine;

[Serializable]
public class RaceLevelBlockData
{
	public int MaxInARow = 0;
	public RaceLevelBlock Block;
	public int SpawnWeight = 1;

	public static implicit operator RaceLevelBlockData(RaceLevelBlock block)
	{
		RaceLevelBlockData foo = new RaceLevelBlockData();
		foo.Block = block;
		return foo;
	}
}
