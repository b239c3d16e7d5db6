/*
 * Fills a garage detail panel for one general upgrade, accepting only objects whose runtime type
 * is assignable to the type named by the Preview attribute on PreviewType. The type is resolved in
 * Start and, if still unset, in OnEnable, where the first matching entry of DataMaster's general
 * upgrades becomes current. onCustomChanged writes each optional widget according to the
 * interfaces the object implements. While the panel is enabled, Delegator preview and upgrade
 * events call it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GarageCustomInfo : GarageInfoBase {

	[Header("IGeneralUpgrade")]
	public Text Description;

	public Text Name;

	[Header("IIntValue")]
	public Text IntValueText;
	[Header("IMaxValue")]
	public Text IntValueMaxText;
	[Header("IAmount")]
	public Text Amount;

	[Header("ISprite")]
	public Image SpriteImage;


	public PREVIEW_TYPE PreviewType = PREVIEW_TYPE.GENERAL;

	/// <summary>
	/// The type an object must be assignable to before the panel will show it.
	/// </summary>
	Type type;
	private IGeneralUpgrade current;

	protected override void Start() {
		base.Start();

		var attr = DataMaster.GetEnumAttribute<Preview>(PreviewType);
		if (attr != null) {
			type = attr.Type;
		}

		switch (PreviewType) {
			case PREVIEW_TYPE.CHEAP_TRICK:
				Garage.I.ClearedTrickActivities = true;
				break;
			case PREVIEW_TYPE.GENERAL:
				Garage.I.ClearedCustomActivities = true;
				break;
		}
	}

	protected override void OnEnable() {
		base.OnEnable();

		if (type == null) {
			var attr = DataMaster.GetEnumAttribute<Preview>(PreviewType);
			if (attr != null) {
				type = attr.Type;
			}

			// This lookup runs only on an enable where type was still null, so later enables keep
			// the existing current.
			if (current == null) {
				current = DataMaster.I.GeneralUpgrades.Find(o => type.IsAssignableFrom(o.GetType()));
			}
		}

		if (Description)
			Description.text = Translation.Translate(Delegator.I.TryGetTrickVisuals().FallbackDescriptionText);

		if (current != null) {
			// Waits one frame, then shows current and announces it as selected; skipped when there
			// is no current.
			StartCoroutine(NextFrame());
		}

		Delegator.I.UpdateGarageCustomPreview += onCustomChanged;
		Delegator.I.UpgradeDone += refreshInfo;
		Delegator.I.UpgradeStarted += refreshInfo;
		Delegator.I.UpgradeBought += refreshInfo;
	}

	System.Collections.IEnumerator NextFrame() {
		yield return null;
		onCustomChanged(current);
		Delegator.I.ObjectSelected(current.GetObjectID());
	}

	protected override void OnDisable() {
		base.OnDisable();

		Delegator.I.UpdateGarageCustomPreview -= onCustomChanged;
		Delegator.I.UpgradeDone -= refreshInfo;
		Delegator.I.UpgradeStarted -= refreshInfo;
		Delegator.I.UpgradeBought -= refreshInfo;
	}

	private void onCustomChanged(IGeneralUpgrade igu) {
		// current is stored before the checks below, so a rejected object still replaces it.
		current = igu;

		if (igu == null) {
			UnityEngine.Debug.LogError(":(");
			return;
		}

		// Objects of another type, or that are not Upgradable, leave the widgets unchanged.
		if (type.IsAssignableFrom(igu.GetType()) && igu as PlayerData.Upgradable != null) {
			Object = igu as PlayerData.Upgradable;
		}
		else {
			return;
		}

		if (Description) {
			Description.text = Translation.Translate(igu.GetDescription());
		}

		if (SpriteImage && igu as ISprite != null) {
			SpriteImage.sprite = (igu as ISprite).GetUnlockedSprite();
		}
		else if (SpriteImage) {
			SpriteImage.gameObject.SetActive(false);
		}

		if (Name) {
			Name.text = Translation.Translate(igu.GetName());
		}

		if (igu as IStack != null && Amount) {
			Amount.text = (igu as IStack).GetAmount().ToString();
		}

		if (igu as IIconText != null && IntValueText) {
			IntValueText.text = (igu as IIconText).GetIconText();
		}

		if (igu as IIntMaxValue != null && IntValueMaxText) {
			IntValueMaxText.text = (igu as IIntMaxValue).GetMaxValue().ToString();
		}

		if (igu as IRushable != null) {
			checker.Setup(igu as IRushable);
		}

		var u = igu as PlayerData.Upgradable;
		var c = u.GetPrice();
		var curType = u.GetCurrencyType();

		// Icons follow the object's currency type rather than its upgrading state.
		if (CoinIcon)
			CoinIcon.SetActive(curType == CURRENCY_TYPE.COINS);
		if (GearIcon)
			GearIcon.SetActive(curType == CURRENCY_TYPE.GEARS);

		if (PriceObject)
			PriceObject.gameObject.SetActive(true);

		// At max the max label replaces the price; while upgrading Cost keeps its previous text;
		// otherwise it shows GetPrice.
		if (Object.MaxUpgrades() <= Object.UpgradeStep) {
			Cost.text = Translation.Translate(DataMaster.I.Max);
			if (PriceObject)
				PriceObject.gameObject.SetActive(false);
		}
		else if(!Object.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING)) {
			Cost.text = c.ToString();
		}

		if (igu as ITimedUpgrade != null && TimedProgressBar) {
			TimedProgressBar.gameObject.SetActive(true);
			TimedProgressBar.SetupBar((ITimedUpgrade)igu);
		}
		else {
			if (TimedProgressBar)
				TimedProgressBar.gameObject.SetActive(false);
		}

		// Bars are hidden when the object lacks the matching interface, so a previous object's bar
		// does not linger.
		if (igu as IUpgradeBar != null && UpgradeBar) {
			UpgradeBar.gameObject.SetActive(true);

			CalculateProgressBar(igu as IUpgradeBar);

		}
		else {
			if (UpgradeBar)
				UpgradeBar.gameObject.SetActive(false);
		}


		if (RushButton) {
			RushButton.gameObject.SetActive(false);
			if (Object.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING)) {
				RushButton.gameObject.SetActive(true);

				if (PriceObject) {
					// SetParent keeps the world position, so the price changes parent without
					// moving.
					PriceObject.SetParent(RushButton.transform);

				}


			}
		}
		if (UpgradeButton) {
			UpgradeButton.gameObject.SetActive(false);
			if (Object.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT) && !Object.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING)) {
				UpgradeButton.gameObject.SetActive(true);
				if (PriceObject) {
					PriceObject.SetParent(UpgradeButton.transform);

				}
			}
		}
		if (BuyButton) {
			BuyButton.gameObject.SetActive(false);
			if (!Object.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT)) {
				BuyButton.gameObject.SetActive(true);
				if (PriceObject) {
					PriceObject.SetParent(BuyButton.transform);

				}
			}
		}

	}

	private void refreshInfo(string id) {
		// Only events for the displayed object redraw, and only if it is also an IGeneralUpgrade.
		if (Object != null && id == Object.GetObjectID() && Object as IGeneralUpgrade != null) {
			UnityEngine.Debug.Log("Updating preview " + String.Format("{0} {1}", id, Object));
			onCustomChanged(Object as IGeneralUpgrade);
		}
	}

	/// <summary>
	/// Opens the trick popup for the displayed object; does nothing until one has been shown.
	/// </summary>
	public void TrickBuyPopup() {
		if (Object != null) {
			Delegator.I.TryGiveTrickPopup(Object.GetObjectID());
		}
	}


}
