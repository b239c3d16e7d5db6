/*
 * Timed particle spawners for the race end. SetupPocketEmitter instantiates one billboard effect
 * under a parent after a delay. SetupRoadSideEmitter spreads RoadSideParticleCount instances along
 * the line toward a target point over a duration.
 */
using System.Collections;
using UnityEngine;

public class RaceEndBillboardEffects : MonoBehaviour
{
	[Header("Local reference")]
	public GameObject BillboardParticleObject;

	[Header("Instantiated objects")]
	public GameObject RoadSideParticles;

	private Vector3 RoadSideParticlesOffset;
	public int RoadSideParticleCount;
	private float interval;

	private Vector3 intervalStep;
	private Vector3 startPoint;
	public float SpawnOffsetPercentage = 0.3f;

	public void SetupPocketEmitter(float delay, Transform parent)
	{
		StartCoroutine(pocketParticles(delay, parent));
	}

	IEnumerator pocketParticles(float delay, Transform parent)
	{
		yield return new WaitForSeconds(delay);
		// Passing false keeps the prefab's local pose relative to the parent.
		Instantiate(BillboardParticleObject, parent, false);
	}

	public void SetupRoadSideEmitter(Vector3 toOffset, float waitFor, float duration)
	{
		interval = duration / RoadSideParticleCount;

		// The first SpawnOffsetPercentage of the line is skipped, and the rest is split into
		// count+1 steps. For example, a distance of 10, 0.3 and a count of 6 give a start at 3 and
		// particles at 4 through 9.
		RoadSideParticlesOffset = (toOffset - transform.position) * SpawnOffsetPercentage;

		intervalStep = ((toOffset - transform.position) - RoadSideParticlesOffset) / (RoadSideParticleCount + 1);
		startPoint = transform.position + RoadSideParticlesOffset;

		StartCoroutine(roadSideParticles(waitFor));
	}

	System.Collections.IEnumerator roadSideParticles(float waitFor)
	{
		yield return new WaitForSeconds(waitFor);
		int count = 0;

		while (count < RoadSideParticleCount)
		{
			startPoint += intervalStep;
			Instantiate(RoadSideParticles, startPoint, Quaternion.identity);

			count++;
			yield return new WaitForSeconds(interval);
		}
	}
}
