using UnityEngine;

/// <summary>
/// Shakes the camera it sits on when the scene asks (Delegator.TryShakeSceneCamera). A follow
/// script that places the camera every frame calls ShakeUpdate after its move and sets
/// SomeoneElseWillCallMe; otherwise LateUpdate does it and takes the last offset back first.
/// </summary>
public class CameraShaker : MonoBehaviour
{
	public float Magnitude = 0.1f;

	[HideInInspector] public bool SomeoneElseWillCallMe;

	float shakeUntil;
	Vector3 offset;

	void OnEnable()
	{
		if (Delegator.I)
			Delegator.I.OnShakeSceneCamera += Shake;
	}

	void OnDisable()
	{
		if (Delegator.I)
			Delegator.I.OnShakeSceneCamera -= Shake;
	}

	public void Shake(float time)
	{
		shakeUntil = Mathf.Max(shakeUntil, Time.time + time);
	}

	void LateUpdate()
	{
		if (!SomeoneElseWillCallMe)
			ShakeUpdate();
	}

	public void ShakeUpdate()
	{
		if (!SomeoneElseWillCallMe)
			transform.localPosition -= offset;

		offset = Vector3.zero;
		if (Time.time < shakeUntil)
			offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * Magnitude;

		transform.localPosition += offset;
	}
}
