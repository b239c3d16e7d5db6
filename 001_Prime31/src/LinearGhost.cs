using UnityEngine;

/// <summary>
/// A medal ghost of the Dunsfold race: when the race starts it drives straight along its own
/// forward at an even speed, covering the race distance in its drive time.
/// </summary>
public class LinearGhost : MonoBehaviour
{
	public Vector3 CarPosOffset = Vector3.zero;
	public Vector3 CarRotationEulers = Vector3.zero;

	private float driveTime;
	private float distance;
	private float elapsed;
	private bool driving;
	private Vector3 startPosition;

	void OnEnable()
	{
		DunsfoldScene.StartEvent += startDriving;
	}

	void OnDisable()
	{
		DunsfoldScene.StartEvent -= startDriving;
	}

	/// <summary>
	/// Shows the car of carID; the performance is only what the ghost stands for, its speed comes
	/// from the drive time.
	/// </summary>
	public void SetupLinearGhost(float _driveTime, int _distance, string carID, int carPerformance)
	{
		driveTime = _driveTime;
		distance = _distance;
		startPosition = transform.localPosition;

		GameObject preview = Delegator.I.TryGetCarContainer().GetCarPreview(carID);
		if (preview)
		{
			GameObject car = Instantiate(preview, transform, false);
			car.transform.localPosition = CarPosOffset;
			car.transform.localRotation = Quaternion.Euler(CarRotationEulers);
		}
	}

	void startDriving()
	{
		elapsed = 0f;
		driving = 0f < driveTime;
	}

	void Update()
	{
		if (!driving)
			return;

		elapsed = Mathf.Min(elapsed + Time.deltaTime, driveTime);
		transform.localPosition = startPosition + transform.localRotation * Vector3.forward * (distance * elapsed / driveTime);
		driving = elapsed < driveTime;
	}
}
