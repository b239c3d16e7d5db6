/*
 * Asset describing a road block as a tree of prefab instances with local transforms, plus the axes
 * used to orient it. CreateHierarchy builds the Optimized tree when it has a prefab, and otherwise
 * the Objects tree. CalculateOffset measures only Objects, so both trees share one length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaceLevelBlock : ScriptableObject
{
	[Serializable]
	public class ObjectData
	{
		public GameObject Prefab;

		public Vector3 Pos = Vector3.zero;
		public Vector3 LocScale = Vector3.one;
		public Quaternion Rot = Quaternion.identity;

		public List<ObjectData> Children = new List<ObjectData>();

		/// <summary>
		/// Lets ObjectData be used as a condition. It is true only when the data exists and has a
		/// prefab.
		/// </summary>
		public static implicit operator bool(ObjectData foo)
		{
			if (foo == null)
				return false;

			if (!foo.Prefab)
				return false;

			return true;
		}
	}

	public ObjectData Optimized;
	public ObjectData Objects;

	[Header("Block Rotation")]
	public Vector3 BlockForward = Vector3.forward;
	public Vector3 BlockUp = Vector3.up;

	MeshRenderer mr
	{
		get;
		set;
	}

    public GameObject CreateHierarchy(GameObject parent)
	{
		GameObject root = null;

		if (Optimized)
		{
			InstantiateObject(Optimized, parent, ref root);
		}
		else
		{
			InstantiateObject(Objects, parent, ref root);
		}

		return root;
	}

	/// <summary>
	/// The first instance becomes Root and sits at zero local position under the given parent,
	/// keeping its stored rotation and scale. Each later node is parented to its parent node's
	/// instance, because the recursion passes og, and it uses the stored Pos.
	/// </summary>
	public void InstantiateObject(ObjectData od, GameObject parent, ref GameObject Root)
	{
		GameObject og = Instantiate(od.Prefab);
		if (Root == null)
		{
			if (parent != null)
			{
				og.transform.SetParent(parent.transform, false);
			}
			og.transform.localPosition = Vector2.zero;
			og.transform.localRotation = od.Rot;
			og.transform.localScale = od.LocScale;
			Root = og;
		}
		else
		{
			og.transform.SetParent(parent.transform, false);
			og.transform.localPosition = od.Pos;
			og.transform.localRotation = od.Rot;
			og.transform.localScale = od.LocScale;
		}
		foreach (var child in od.Children)
		{
			InstantiateObject(child, og, ref Root);
		}
	}

	/// <summary>
	/// Requires a MeshRenderer on Objects.Prefab. For example, extents.z 5, prefab scale 1,
	/// LocScale.z 2 and fwd forward give 5 × 2 × 2 = 20.
	/// </summary>
	public float CalculateOffset(Vector3 fwd)
	{
		var originalLocScale = Objects.Prefab.transform.localScale;
		var currentLocScale = Objects.LocScale;
		var division = new Vector3(currentLocScale.x / originalLocScale.x, currentLocScale.y / originalLocScale.y, currentLocScale.z / originalLocScale.z);
		float offsetSpawn = (Vector3.Scale(Vector3.Scale(Objects.Prefab.GetComponent<MeshRenderer>().bounds.extents, division), fwd)).magnitude * 2;

		return offsetSpawn;
	}
}
