/*
 * Extends the base pre-screen setup by filling the optional car image, performance and car name
 * widgets from the selected vehicle of a Dunsfold challenge. Each widget is filled only when it is
 * assigned; the car name also needs the car container to return a car.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeDunsfoldPreScreen : ChallengePreScreenBase {
	public Text Performance;
	public Image CarImage;
	public Text CarName;

	protected override string ChallengeSuccess {
		get {
			return "POST_RESULT_BURNOUT_RESULT_COMPLETE";
		}
	}

	protected override void OnSetChallenge() {
		base.OnSetChallenge();
		var challenge = Challenge as Challenge.Dunsfold;
		if (challenge) {
			challenge.IsCarAllowed(DataMaster.I.CurrentPlayer.SelectedCarID);
		}
		if (CarImage)
			CarImage.sprite = Delegator.I.TryGetCarContainer().GetCarUnlockedImage(challenge.SelectedVehicleID);

		if (Performance) {
			// A preset performance of zero falls back to the player's own stat for a bought car.
			// For a car not bought, the zero itself is shown.
			if (challenge.BurnoutLevelData.CarPerfromance == 0 && DataMaster.I.CarHasBeenBought(challenge.SelectedVehicleID))
				Performance.text = DataMaster.I.GetCarPerformance(challenge.SelectedVehicleID) + "";
			else
				Performance.text = challenge.BurnoutLevelData.CarPerfromance + "";
		}


		Car car = Delegator.I.TryGetCarContainer().GetCar(challenge.SelectedVehicleID);
		if (CarName && car != null) {
			CarName.text = Translation.Translate(car.Data.CarName);
		}
	}
}
