using UnityEngine;

/// <summary>
/// A car in the garage's car list: a click selects the car, which the car panel then shows.
/// </summary>
public class CarButton : MonoBehaviour {

	public string CarID;

	public void OnClick() {
		GarageCarInfo.ActiveCarButton = this;
		Delegator.I.ObjectSelected(CarID);
	}
}
