using UnityEngine;

/// <summary>
/// A car in the garage's car list: a click selects the car, which the car panel then shows; a bought car also
/// becomes the player's car (SelectedCarID), which the garage opens on and the races use.
/// </summary>
public class CarButton : MonoBehaviour {

	public string CarID;

	public void OnClick() {
		GarageCarInfo.ActiveCarButton = this;
		var car = DataMaster.I.CurrentPlayer.PlayerCars.Find(o => o.ObjectID == CarID);
		if (car != null && car.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT))
			DataMaster.I.CurrentPlayer.SelectedCarID = CarID;
		Delegator.I.ObjectSelected(CarID);
	}
}
