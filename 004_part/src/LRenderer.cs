using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The line drawn through a chain of picked orbs (and the tutorial's finger trail). It keeps the
/// line's points and the side it faces; the particles along it are its child particle systems.
/// </summary>
public class LRenderer : MonoBehaviour
{
	[Header("Trail mode keeps this many latest points")]
	public int TrailLength = 10;

	[HideInInspector] public Transform LookAtTarget;

	readonly List<Vector3> points = new List<Vector3>();

	public List<Vector3> Points
	{
		get { return points; }
	}

	/// <summary>
	/// The direction the line faces: the normal given to CreateLine, or towards LookAtTarget in
	/// trail mode.
	/// </summary>
	public Vector3 Facing { get; private set; }

	public void CreateLine(Vector3[] path, Vector3 normal)
	{
		points.Clear();
		points.AddRange(path);
		Facing = normal;
	}

	public void ClearLR()
	{
		points.Clear();
	}

	/// <summary>
	/// Trail mode: adds the point and drops the oldest beyond TrailLength.
	/// </summary>
	public void TrailModeCalc(Vector3 p)
	{
		points.Add(p);
		while (points.Count > Mathf.Max(1, TrailLength))
			points.RemoveAt(0);
		if (LookAtTarget)
			Facing = (LookAtTarget.position - p).normalized;
	}

	public void RemoveParticles()
	{
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			ps.Clear();
	}
}
