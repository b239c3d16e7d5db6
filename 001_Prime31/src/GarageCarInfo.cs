/*
 * Drives the garage panel for the player's cars. It keeps the selected owned car, draws its
 * upgrade bar, price, performance, name and buttons, and opens buy, upgrade or rush popups on
 * click. Start picks the player's selected car and wires the button listeners. While the panel is
 * enabled, selection and upgrade events from Delegator redraw it. An optional ad button can cut
 * minutes off a running upgrade, with input blocked until the ad reports back.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class GarageCarInfo : GarageInfoBase {

	public Text CurrentPerformance;
	public Text CarName;

	public GameObject AdRushButton;

	/// <summary>
	/// The owned car on display; setupBars and every button handler read it, and OnClickCar
	/// replaces it.
	/// </summary>
	private PlayerData.OwnedCar oc;
	private float shaveValue;

	/// <summary>
	/// Limits the analytics ad proposal to once per component instance; nothing here resets it.
	/// </summary>
	private bool adRushInited;

	public static CarButton ActiveCarButton { get; set; }

	/// <summary>
	/// Upgrade events carry any object's id, so only events for the displayed car cause a redraw.
	/// </summary>
	private void refreshInfo(string id) {
		if (id == oc.ObjectID) {
			setupBars(id);
		}
	}

	protected override void Start() {
		DefaultSelectionID = DataMaster.I.CurrentPlayer.SelectedCarID;

		base.Start();

		oc = DataMaster.I.CurrentPlayer.PlayerCars.Find(o => o.ObjectID == DataMaster.I.CurrentPlayer.SelectedCarID);
		setupBars(DataMaster.I.CurrentPlayer.SelectedCarID);

		UpgradeButton.onClick.AddListener(UpgradeCar);
		BuyButton.onClick.AddListener(BuyCar);
		RushButton.onClick.AddListener(RushCar);

		Garage.I.ClearedCarActivities = true;
	}


	protected override void OnEnable() {
		base.OnEnable();

		Delegator.I.OnObjectSelected += OnClickCar;
		Delegator.I.UpgradeDone += refreshInfo;
		Delegator.I.UpgradeStarted += refreshInfo;
		Delegator.I.UpgradeBought += refreshInfo;
	}

	protected override void OnDisable() {
		base.OnDisable();

		Delegator.I.OnObjectSelected -= OnClickCar;
		Delegator.I.UpgradeDone -= refreshInfo;
		Delegator.I.UpgradeStarted -= refreshInfo;
		Delegator.I.UpgradeBought -= refreshInfo;
	}

	public void OnClickCar(string id) {
		UnityEngine.Debug.Log("Selected " + id);

		// Ids not among the player's cars are ignored, so the previous car and preview stay.
		var selectedCar = DataMaster.I.CurrentPlayer.PlayerCars.Find(o => o.GetObjectID() == id);
		if (selectedCar != null) {
			oc = selectedCar;

			Garage.I.Prev.ChangePreview(Delegator.I.TryGetCarContainer().GetCarPreview(id));

			setupBars(id);

		}
	}

	private void setupBars(string id) {
		var selectedCarDef = Delegator.I.TryGetCarContainer().GetCar(id);
		if (selectedCarDef == null) {
			UnityEngine.Debug.Log("Car not found.. Guess null string?");
			return;
		}

		if (AdRushButton != null) {
			if (TimedProgressBar)
				TimedProgressBar.SetupBar(oc, initAdsButton);
		}
		else {
			if (TimedProgressBar)
				TimedProgressBar.SetupBar(oc);
		}

		checker.Setup(oc);


		var upgradeStep = oc.UpgradeStep;

		var currentPerformance = oc.CarPerformance;

		// Filled fraction plus one block for the next step: step 2 of 5 gives 0.4 and a 0.2 block,
		// and at step 5 the block is 0.
		var progressBarValue = oc.UpgradeStep * 1f / selectedCarDef.Data.Upgrades.Count;
		var blockSize = 1f / selectedCarDef.Data.Upgrades.Count;
		if (upgradeStep >= selectedCarDef.Data.Upgrades.Count) {
			blockSize = 0f;
		}
		UpgradeBar.ChangeValues(progressBarValue, blockSize, 1f);

		if (PriceObject)
			PriceObject.gameObject.SetActive(true);

		// At max the translated max label shows and the price is hidden; otherwise the price is
		// the buy price if not bought, the gear cost of this step if bought and idle, or the rush
		// cost while upgrading.
		if (oc.MaxUpgrades() <= oc.UpgradeStep) {
			Cost.text = Translation.Translate(DataMaster.I.Max);
			if (PriceObject)
				PriceObject.gameObject.SetActive(false);
		}
		else {
			int cost = 0;

			if (oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT)) {
				if (!oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING)) {
					cost = selectedCarDef.Data.GetGearUpgradeCost(upgradeStep);
				}
				else {
					cost = oc.GetRushCost();
				}
			}
			else {
				cost = selectedCarDef.Data.BuyPrice;
			}
			Cost.text = cost.ToString();
		}

		CurrentPerformance.text = currentPerformance.ToString();
		CarName.text = Translation.I.GetTranslation(selectedCarDef.Data.CarName);

		// Each block hides its button, then shows it if its state applies and moves PriceObject to
		// its CostPosition child, so the price follows the visible action.
		if (RushButton) {
			RushButton.gameObject.SetActive(false);
			if (oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING)) {
				RushButton.gameObject.SetActive(true);

				if (PriceObject) {
					PriceObject.SetParent(RushButton.transform);
					PriceObject.position = RushButton.transform.Find("CostPosition").position;

				}

				initAdsButton();
			}
		}
		if (UpgradeButton) {
			UpgradeButton.gameObject.SetActive(false);
			if (oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT) && !oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING) && oc.MaxUpgrades() > oc.UpgradeStep) {
				UpgradeButton.gameObject.SetActive(true);
				if (PriceObject) {
					PriceObject.SetParent(UpgradeButton.transform);
					PriceObject.position = UpgradeButton.transform.Find("CostPosition").position;
				}
			}
		}
		if (BuyButton) {
			BuyButton.gameObject.SetActive(false);
			if (!oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT)) {
				BuyButton.gameObject.SetActive(true);
				if (PriceObject) {
					PriceObject.SetParent(BuyButton.transform);
					PriceObject.position = BuyButton.transform.Find("CostPosition").position;
				}
			}
		}

		CoinIcon.SetActive(oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING));
		GearIcon.SetActive(!oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING));
	}

	public void UpgradeCar() {
		if (oc == null) {
			UnityEngine.Debug.LogError("Owned car ref was null");
			return;
		}

		var oc_car = Delegator.I.TryGetCarContainer().GetCar(oc.ObjectID);

		if (oc_car.Data.Upgrades.Count <= oc.UpgradeStep || oc.ConditionCheck(~PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT)) {
			MasterAudio.PlaySound(DataMaster.I.SoundUINegative);
			return;
		}

		// Without a free mechanic, the mechanic purchase popup is offered instead of the upgrade.
		if (DataMaster.I.HasFreeMechanics()) {
			Delegator.I.TryGiveCarBuyPopup(CURRENCY_TYPE.GEARS, POPUP_TYPE.UPGRADE, oc);
		}
		else {
			Delegator.I.TryGiveMechanicBuyPopup();
		}
	}

	public void BuyCar() {
		if (oc == null || oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT))
			return;

		Delegator.I.TryGiveCarBuyPopup(CURRENCY_TYPE.GEARS, POPUP_TYPE.BUY, oc);
	}

	public void RushCar() {
		if (!oc.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING))
			return;

		Delegator.I.TryGiveCarBuyPopup(CURRENCY_TYPE.COINS, POPUP_TYPE.RUSH, oc);
	}

	/// <summary>
	/// Shows the ad button only if the upgrade time is at least Garage's minute threshold and a
	/// RUSH_SHAVE ad is available, else hides it.
	/// </summary>
	private void initAdsButton() {
		if (AdRushButton != null) {
			if (oc.UpgradeTime != null) {
				if (oc.UpgradeTime.GetMinutes() >= Garage.I.UpgradeMinutesToShowAdButton) {
					if (ShowAd.I.IsAdAvailableForGroup("RUSH_SHAVE"))
						AdRushButton.SetActive(true);
					else
						AdRushButton.SetActive(false);

					if (!adRushInited && gameObject.activeSelf) {
						adRushInited = true;
						AnalyticsHandler.I.ProposedAd("RUSH_SHAVE", "_CAR" + oc.GetObjectID());
					}

				}
				else {
					AdRushButton.SetActive(false);
				}
			}
			else {
				AdRushButton.SetActive(false);
			}
		}
	}

	public void TryWatchAd() {
		// Input stays blocked until onAdFinished releases it.
		TutorialManager.I.BlockEverything();
		var timeDifference = new TimeSpan(oc.UpgradeFinishTick - DataMaster.UtcNow.Ticks);
		// With AdShavesMinutes 30, 20 minutes left reports 20 and 90 minutes left reports 60.
		if (timeDifference.TotalMinutes < Garage.I.AdShavesMinutes) {
			shaveValue = (float)new TimeSpan(oc.UpgradeFinishTick - DataMaster.UtcNow.Ticks).TotalMinutes;
		}
		else
			shaveValue = 60;
		ShowAd.I.TryShowAdForGroup("RUSH_SHAVE", onAdFinished);
	}

	private void onAdFinished(bool value) {
		if (value) {
			// A finished ad moves the finish time earlier by AdShavesMinutes; the result is
			// reported and the ad button re-checked either way.
			oc.UpgradeFinishTick -= TimeSpan.FromMinutes(Garage.I.AdShavesMinutes).Ticks;
		}
		TutorialManager.I.ReleaseEverything();

		AnalyticsHandler.I.AdResult(value, "RUSH_SHAVE" + "_CAR" + oc.GetObjectID(), shaveValue);

		initAdsButton();
	}
}
