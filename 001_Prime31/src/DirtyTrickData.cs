/*
 * Pairs a GameObject reference with an integer index.
 */
using UnityEngine;

public class DirtyTrickData
{
	public DirtyTrickData(int idx, GameObject objRef)
	{
		index = idx;
		ObjRef = objRef;
	}
	public int index;
	public GameObject ObjRef;
}
