/*
 * Fills an unlock popup from a Car and picks one of two layouts: confirm only, or close plus buy.
 * Setup runs through UnlockBase.Launch with the data that SetupBase stored. TryBuyCar spends
 * coins, unlocks the car and drops it from UnlockManager's available unlocks, then goes through
 * Clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class UnlockCar : UnlockWindow
{	

	[Header("Unlock Car")]
	public Text Name;
	public Text Performance;

	private Car car;

	public GameObject ConfirmButton;
	public GameObject CloseButton;
	public GameObject BuyButton;

	public Text UnlockPriceText;



	protected override void Setup(object obj)
	{


		base.Setup(obj);

		if(obj is Car)
		{
			car = null;
			car = (Car)obj;

			if(Name)
				Name.text = Translation.Translate(car.Data.CarName);

			if(Performance)
				Performance.text = car.Data.BasePerformance.ToString();

			if(UnlockImage)
				UnlockImage.sprite = !car.CarUnlockedImage ? Delegator.I.TryGetCarContainer().FallBackUnlocked : car.CarUnlockedImage;

			// The trophy check reads the container car at index owned-count minus one, not the car
			// shown. For example, with 3 owned cars it compares against Cars[2].
			bool hasEnoughTrophies = DataMaster.I.CurrentPlayer.Trophies >= Delegator.I.TryGetCarContainer().Cars[DataMaster.I.CurrentPlayer.PlayerCars.Count - 1].GetTrophiesToUnlock();

			// Real unlocks, and players short of trophies, only get a confirm button. Otherwise
			// the car can be bought early for PreUnlockPrice.
			if(IsUnlock || !hasEnoughTrophies)
			{
				ConfirmButton.SetActive(true);
				CloseButton.SetActive(false);
				BuyButton.SetActive(false);
			}
			else
			{
				ConfirmButton.SetActive(false);
				CloseButton.SetActive(true);
				BuyButton.SetActive(true);
				UnlockPriceText.text = car.Data.PreUnlockPrice.ToString();

				// Red marks a price above the player's coins. An equal amount still counts as
				// affordable.
				UnlockPriceText.color = car.Data.PreUnlockPrice > DataMaster.I.CurrentPlayer.Coins ? Color.red : Color.black;

			}



		}
		else
		{
			Debug.LogError("What did you try to feed me? >:( ME SMASH NOW! " + ((obj == null) ? "NULL" : obj.GetType().ToString()));
		}
	}

	[SoundGroup]
	public string OnClickNegativeSound = "select_negative_01";

	public void TryBuyCar()
	{
		if(car.Data.PreUnlockPrice <= DataMaster.I.CurrentPlayer.Coins)
		{
			DataMaster.I.UnlockCar(car, true);
			Delegator.I.SetCoins(- car.Data.PreUnlockPrice, true);

			if(GameUIInformationDisplay.I)
				GameUIInformationDisplay.I.RefreshData();

			// Outside the garage the garage is loaded; inside it the car list is refreshed in
			// place.
			if(DataMaster.I.CurrentLevelType != LevelScenes.Garage)
				Delegator.I.TryLoadGarage();
			else
				Garage.I.RefreshCars();
			
			UnlockManager.I.RemoveUnlock(car.Data.ID);
			Clicked();

		}
		else
		{
			// When coins fall short the purchase is refused with a sound and the shop opens
			// instead.
			MasterAudio.PlaySound(OnClickNegativeSound);
			Delegator.I.OpenShop(1);
		}




	}

	public override void Clicked()
	{
		base.Clicked();

		// The buy layout only appears when IsUnlock is false, so this garage load never repeats
		// the one in TryBuyCar.
		if(IsUnlock && DataMaster.I.CurrentLevelType != LevelScenes.Garage)
			Delegator.I.TryLoadGarage();

	}

}
