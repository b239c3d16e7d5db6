/*
 * Builds the garage in code, which GameHost's setup calls in order: RegisterGarageScenes registers
 * the Garage scene builder, AddGarageParts adds the trick objects, the map's garage button and the
 * shared popups to the UI, and BuildGarageScene makes the scene itself. That scene has a
 * previewer, a back button, three tabs that switch the cars, generals and tricks panels, one
 * button per car, general upgrade and trick, and the rush popup. GarageParts keeps the built
 * buttons and popups. Public object fields left unset get blank children by reflection in
 * GaragePlaceholders.
 */
using System;
using System.Reflection;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The garage: the first scene's trick data, garage button and garage popups, and the Garage scene.
public static partial class GameHost
{
	/// <summary>The garage's buttons and popups, as the player finds them.</summary>
	public static class GarageParts
	{
		/// <summary>
		/// Static, so each field holds whatever the last AddGarageParts or BuildGarageScene call
		/// built.
		/// </summary>
		public static Button Enter, TabCars, TabGenerals, TabTricks, TrickBuy, Back;
		public static GarageCustomInfo Generals, Tricks;
		public static BuyCarPopup CarPopup;
		public static BuyGenericPopup GenericPopup;
		public static TrickPopupUI TrickPopup;
		public static BuyMechanicPopup MechanicPopup;
		public static GenericPopupUI NoCoins, NoGears;
		public static RushPopup RushPopup;
	}

	static partial void RegisterGarageScenes()
	{
		SceneManager.RegisterScene(LevelScenes.Garage.ToString(), BuildGarageScene);
	}

	static partial void AddGarageParts(GameObject ui)
	{
		// Made with no parent, so it sits at the root of the scene and not under the UI.
		var tricks = Make("TrickContainer");
		Add<TrickContainer>(tricks, "TrickContainer");
		Add<TrickVisuals>(tricks, "TrickVisuals");

		var gameUI = ui.transform.Find("GameUI").GetComponent<GameUI>();
		GarageParts.Enter = MakeButton("GarageButton", gameUI.MapScreenPanel.transform, gameUI.LoadGarage);

		Transform popups = Make("GaragePopups", ui.transform).transform;
		GarageParts.CarPopup = GaragePopup<BuyCarPopup>(popups);
		GarageParts.GenericPopup = GaragePopup<BuyGenericPopup>(popups);
		GarageParts.TrickPopup = GaragePopup<TrickPopupUI>(popups);
		GarageParts.TrickBuy = MakeButton("BuyButton", GarageParts.TrickPopup.transform, GarageParts.TrickPopup.BuyTrick);
		GarageParts.MechanicPopup = GaragePopup<BuyMechanicPopup>(popups);
		// Both popups share one type and are told apart only by id, which sets MyID and is
		// appended to the name, e.g. "GenericPopupUIPOPUP_INFO_MIN_COIN".
		GarageParts.NoCoins = GaragePopup<GenericPopupUI>(popups, "POPUP_INFO_MIN_COIN");
		GarageParts.NoGears = GaragePopup<GenericPopupUI>(popups, "POPUP_INFO_MIN_GEAR");
	}

	static void BuildGarageScene()
	{
		var root = Make("Garage");
		var garage = Add<Garage>(root);
		garage.Prev = Add<GaragePreviewer>(Make("Previewer", root.transform));
		garage.Prev.SpawnPoint = Make("SpawnPoint", garage.Prev.transform).transform;
		garage.Prev.FallBackRotatePreview = Panel("FallBackPreview", garage.Prev.gameObject);
		GarageParts.Back = MakeButton("BackButton", root.transform, garage.Prev.ReturnToMainMenu);

		var cars = Make("CarsPanel", root.transform);
		var generals = Panel("GeneralsPanel", root);
		var tricks = Panel("TricksPanel", root);
		// The first panel given is shown and the rest hidden, e.g. TabGenerals shows generals and
		// hides cars and tricks.
		GarageParts.TabCars = GarageTab<GarageTabCars>(root, cars, generals, tricks);
		GarageParts.TabGenerals = GarageTab<GarageTabGenerals>(root, generals, cars, tricks);
		GarageParts.TabTricks = GarageTab<GarageTabTricks>(root, tricks, cars, generals);

		garage.CarInfo = Add<GarageCarInfo>(cars);
		// AdRushButton is skipped, so that field keeps whatever it already held.
		GaragePlaceholders(garage.CarInfo, "AdRushButton");
		// Runs after GaragePlaceholders, which gives any unset button field a child; otherwise
		// b.transform here would fail on a null button.
		foreach (Button b in new[] { garage.CarInfo.UpgradeButton, garage.CarInfo.BuyButton, garage.CarInfo.RushButton })
			Make("CostPosition", b.transform);
		foreach (Car car in Delegator.I.TryGetCarContainer().Cars)
		{
			var carButton = Add<CarButton>(Make(car.Data.ID, cars.transform));
			carButton.CarID = car.Data.ID;
			UnityEventTools.AddVoidPersistentListener(carButton.gameObject.AddComponent<Button>().onClick, carButton.OnClick);
		}

		// Each list holds a button per item that selects it; the panel and its buy, upgrade and rush buttons follow.
		GarageParts.Generals = GarageCustom(generals);
		// Only upgrades that also implement ICustom get a list entry.
		foreach (IGeneralUpgrade upgrade in DataMaster.I.GeneralUpgrades)
		{
			if (upgrade is ICustom)
				GarageItem(upgrade.GetObjectID(), generals);
		}
		// The rush button opens the rush popup, whose own button rushes the selected upgrade. The popup wakes with
		// its panel, so that its button follows the selection, and the tab closes it.
		var rushPopup = Add<RushPopup>(Make("RushPopup", generals.transform));
		// GarageEvent returns the Button, so the GarageEventRush on the same object is fetched
		// back to set its Popup.
		GarageEvent<GarageEventRush>("RushButton", rushPopup.gameObject).GetComponent<GarageEventRush>().Popup = rushPopup;
		MakeButton("CloseButton", rushPopup.transform, rushPopup.ClosePopup);
		// Clicking the Generals tab closes the rush popup.
		UnityEventTools.AddBoolPersistentListener(GarageParts.TabGenerals.onClick, rushPopup.gameObject.SetActive, false);
		// The null action leaves this button with only the listener added below, which opens the
		// popup.
		GarageParts.Generals.RushButton = MakeButton("RushButton", generals.transform, null);
		UnityEventTools.AddBoolPersistentListener(GarageParts.Generals.RushButton.onClick, rushPopup.gameObject.SetActive, true);
		GarageParts.RushPopup = rushPopup;
		// Runs after RushButton is set, so the placeholder pass does not replace it.
		GaragePlaceholders(GarageParts.Generals);

		GarageParts.Tricks = GarageCustom(tricks);
		GarageParts.Tricks.PreviewType = PREVIEW_TYPE.CHEAP_TRICK;
		GaragePlaceholders(GarageParts.Tricks);
		foreach (CheapTrick trick in Delegator.I.TryGetTrickDataContainer().TrickPriceData.Tricks)
			GarageItem(trick.TrickID, tricks);
	}

	/// <summary>A list entry that selects the item with the given id.</summary>
	static void GarageItem(string id, GameObject panel)
	{
		// The click calls Delegator.I.ObjectSelected with the item's id, e.g. a trick's TrickID.
		UnityEventTools.AddStringPersistentListener(MakeButton(id, panel.transform, null).onClick, Delegator.I.ObjectSelected, id);
	}

	static GarageCustomInfo GarageCustom(GameObject panel)
	{
		var info = Add<GarageCustomInfo>(panel);
		info.BuyButton = GarageEvent<GarageEventBuy>("BuyButton", panel);
		info.UpgradeButton = GarageEvent<GarageEventUpgrade>("UpgradeButton", panel);
		return info;
	}

	static Button GarageEvent<T>(string name, GameObject panel) where T : GarageEventButton
	{
		var button = MakeButton(name, panel.transform, null);
		// The event component gets a reference to its own button, then blank children for its
		// other unset fields.
		var ev = button.gameObject.AddComponent<T>();
		ev.Button = button;
		GaragePlaceholders(ev);
		return button;
	}

	/// <summary>A tab button that shows its panel and hides the others.</summary>
	static Button GarageTab<T>(GameObject parent, GameObject show, params GameObject[] hide) where T : GarageTabBase
	{
		var tab = MakeButton(typeof(T).Name, parent.transform, null);
		// Listeners run in the order added, so the other panels are hidden before the chosen one
		// is shown.
		foreach (GameObject p in hide)
			UnityEventTools.AddBoolPersistentListener(tab.onClick, p.SetActive, false);
		UnityEventTools.AddBoolPersistentListener(tab.onClick, show.SetActive, true);
		tab.gameObject.AddComponent<T>().WrenchRoot = Make("Wrench", tab.transform);
		return tab;
	}

	static T GaragePopup<T>(Transform parent, string id = null) where T : PopupBaseUI
	{
		// With no id, string concatenation with null adds nothing, so the name is the type name
		// alone.
		var popup = Add<T>(Make(typeof(T).Name + id, parent));
		if (popup is GenericPopupUI generic)
			generic.MyID = id;
		GaragePlaceholders(popup);
		MakeButton("CloseButton", popup.transform, popup.ClosePopup);
		return popup;
	}


	/// <summary>
	/// A blank child for each of the component's unset text, image, object, button, bar and cost fields, named after
	/// the field, as the scene's art would fill them.
	/// </summary>
	static void GaragePlaceholders(Component c, params string[] skip)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			// Skips listed names, fields that are not UnityEngine.Object and fields already set;
			// the cast uses Unity's null check, so a destroyed object counts as unset.
			if (Array.IndexOf(skip, f.Name) >= 0 || !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || (UnityEngine.Object)f.GetValue(c) != null)
				continue;
			if (f.FieldType == typeof(GameObject))
			{
				f.SetValue(c, Make(f.Name, c.transform));
				continue;
			}
			// Other Object types, such as ScriptableObject or Sprite fields, stay unset.
			if (!typeof(Text).IsAssignableFrom(f.FieldType) && !typeof(Image).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(Button)
				&& f.FieldType != typeof(RectTransform) && f.FieldType != typeof(UIUpgradeBar) && f.FieldType != typeof(TimedProgressBar)
				&& f.FieldType != typeof(RushCostChecker))
				continue;
			var go = Make(f.Name, c.transform);
			// AddComponent takes the field's exact type, so a Text subclass field gets that
			// subclass.
			Component part = go.AddComponent(f.FieldType);
			f.SetValue(c, part);
			// These two parts need their own child reference, set here because the pass reads only
			// the outer component's fields.
			if (part is TimedProgressBar bar)
				bar.BarRoot = Make("BarRoot", go.transform);
			else if (part is RushCostChecker checker)
				checker.CostText = Make("CostText", go.transform).AddComponent<Text>();
		}
	}
}
