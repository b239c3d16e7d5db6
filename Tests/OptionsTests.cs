/*
 * Drives the options panel, the language screen, notifications and the back key through the UI.
 * Persistence is checked with a second ToMainMenu, which boots again on the same save folder.
 * OptionsJobTests holds the click helpers: Press fails on a hidden button and runs two frames,
 * PressBack holds Escape for one frame and releases it for another, and panel buttons and
 * notification checkboxes are found by name or by translated label. OptionsRuleTests reuses these
 * helpers for muting, the kept language, when the fuel notice is scheduled, the no-network warning
 * and the back key on the map.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Parts = GameHost.OptionParts;
using N = PushNotificationsHandler.Notifications;

/// <summary>The options' jobs: volumes, language, notifications and the back key, each from the map or a level.</summary>
public class OptionsJobTests
{
	internal static void Press(Button b)
	{
		Assert.True(b.gameObject.activeInHierarchy, b.name + " is not shown");
		b.onClick.Invoke();
		Launch.Frames(2);
	}

	/// <summary>The device's back key (Escape), pressed and let go.</summary>
	internal static void PressBack()
	{
		Input.SetKey("escape", true);
		// A frame held and a frame released make each call one full press, so the next PressBack
		// starts a fresh one.
		Launch.Frames(1);
		Input.SetKey("escape", false);
		Launch.Frames(1);
	}

	/// <summary>The map's options button opens the panel.</summary>
	internal static OptionsPanelUI OpenOptions()
	{
		Press(Parts.Options);
		// FindObjectOfType gives null when no panel exists, and later checks would read that as
		// closed.
		return UnityEngine.Object.FindObjectOfType<OptionsPanelUI>();
	}

	/// <summary>The options panel's button of that name.</summary>
	static void Press(OptionsPanelUI options, string button)
	{
		// Matches by GameObject name among the panel's children; an unknown name gives null, which
		// throws inside Press.
		Press(Array.Find(options.GetComponentsInChildren<Button>(), b => b.name == button));
	}

	static PushNotifictionCheckbox Checkbox(OptionsPanelUI options, string groupID)
	{
		// Matching on the translated label means lookups follow the current language.
		return Array.Find(options.CheckBoxPlacementObject.GetComponentsInChildren<PushNotifictionCheckbox>(),
			c => c.LabelText.text == Translation.Translate(groupID));
	}

	static PushNotificationsManager.ScheduledNotification Scheduled(N n)
	{
		// Notifications are matched by the enum's integer value; null means none is scheduled.
		return PushNotificationsManager.I.Scheduled.Find(s => s.ID == (int)n);
	}

	[Fact]
	public void VolumeChangeSurvivesARestart()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		var options = OpenOptions();
		options.VolumeMusicSlider.value = 0.25f;
		options.VolumeSFXSlider.value = 0.5f;
		// The panel's close button hides it, which saves the settings.
		Press(options, "CloseButton");
		// A destroyed Unity object compares false, so this checks that the panel is gone, not just
		// hidden.
		Assert.False(options);

		Launch.ToMainMenu();
		Assert.Equal(0.25f, DataMaster.I.Settings.MusicVolume);
		Assert.Equal(0.5f, DataMaster.I.Settings.SFXVolume);
		float db;
		Assert.True(DataMaster.I.MUSIC_MIXER.GetFloat("musicVol", out db));
		// The mixer holds the curve's output for 0.25, not the slider value itself.
		Assert.Equal(DataMaster.I.MusicVolumeCurviture.Evaluate(0.25f), db);
		Assert.Equal(0.25f, OpenOptions().VolumeMusicSlider.value);
	}

	[Fact]
	public void LanguageSwitchTranslatesTheOpenTexts()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		var options = OpenOptions();
		// The label object is kept so the same instance can be checked after the switch.
		Text label = Checkbox(options, "ID_PUSH_GROUP_FUEL").LabelText;
		Assert.Equal("Fuel tank full", label.text);

		Press(options, "LanguageButton");
		Press(Parts.Flags[1]);
		Press(Parts.LanguageConfirm);
		Assert.Equal("Tank voll", label.text);
		Assert.Same(Parts.Language.LanguageFlagSprites[1], options.CurrentLanguageImage.sprite);
		Assert.False(Parts.Language.gameObject.activeSelf);
		// The link opens its address in the chosen language.
		Press(options, "PrivacyButton");
		// EngineLoop records each opened address, so the last entry is the page just requested.
		Assert.Equal("https://example.com/de/privacy", EngineLoop.OpenedUrls[EngineLoop.OpenedUrls.Count - 1]);
	}

	[Fact]
	public void NotificationsOffCancelsTheScheduledOnesAndStaysOff()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		// Spending fuel schedules the notice of the full tank for when the refill is done.
		PlayerData p = DataMaster.I.CurrentPlayer;
		Delegator.I.SetFuel(-3, true);
		Launch.Frames(2);
		var fuel = Scheduled(N.FuelTankFull);
		Assert.Equal("Tank full", fuel.Title);
		// The fill rate converts to seconds per unit, so 3 missing units fire three periods after
		// SinceLastFuelOverTime, within 2 seconds.
		Assert.Equal(DataMaster.I.SinceLastFuelOverTime.AddSeconds(3 * (int)p.FillrateFuel), fuel.FireTime, TimeSpan.FromSeconds(2));

		var options = OpenOptions();
		// Turning the toggle off cancels at once, and a later fuel spend must not schedule again.
		Checkbox(options, "ID_PUSH_GROUP_FUEL").GetComponent<Toggle>().isOn = false;
		Assert.Null(Scheduled(N.FuelTankFull));
		Delegator.I.SetFuel(-1, true);
		Launch.Frames(2);
		Assert.Null(Scheduled(N.FuelTankFull));

		Launch.ToMainMenu();
		// After a new boot the toggle is still off, so the choice was saved.
		Assert.False(Checkbox(OpenOptions(), "ID_PUSH_GROUP_FUEL").GetComponent<Toggle>().isOn);
	}

	[Fact]
	public void ResetProgressStartsOverOnceConfirmed()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		int coins = DataMaster.I.CurrentPlayer.Coins;
		// The 25 coins added on top give the reset something to take away.
		Delegator.I.SetCoins(25, true);
		// The reset button asks first; the back key closes the question on top as no, which keeps the progress and the options.
		var options = OpenOptions();
		Press(options, "ResetButton");
		Launch.Frames(10);
		PressBack();
		// Back answers the confirm on top as no, and the options panel behind it stays.
		Assert.False(GameHost.OnlineParts.Confirm.gameObject.activeSelf);
		Assert.True(options);
		Assert.Equal(coins + 25, DataMaster.I.CurrentPlayer.Coins);

		Press(options, "ResetButton");
		Launch.Frames(10);
		Press(GameHost.OnlineParts.ConfirmYes);
		Assert.Equal(coins, DataMaster.I.CurrentPlayer.Coins);
		// The back key closes the options.
		PressBack();
		Assert.False(options);
		// A bare Boot without TapStart is enough to reload the saved player once
		// PlayerDataFinalized holds.
		GameHost.Boot();
		Assert.True(GameHost.RunUntil(() => DataMaster.I && DataMaster.I.PlayerDataFinalized));
		Assert.Equal(coins, DataMaster.I.CurrentPlayer.Coins);
	}

	[Fact]
	public void BackKeyInARaceClosesThePopupThenPausesAndResumes()
	{
		// On a new save the level shows the language choice first; confirming it opens the
		// purchases notice, and back closes that notice before any pause.
		RaceJobTests.StartRace(RaceJobTests.OpenLevel(1));
		GameObject paused = GameUI.inst.GamePausedPanel;
		// The first start's language choice, confirmed, shows the purchases notice.
		Press(Parts.LanguageConfirm);
		Assert.True(Parts.Notice.gameObject.activeSelf);
		Launch.Frames(10);

		PressBack();
		Assert.False(Parts.Notice.gameObject.activeSelf);
		// Closing the notice with back still records consent.
		Assert.Equal(1, PlayerPrefs.GetInt("Consent", 0));
		Assert.False(Game.I.paused);

		PressBack();
		Assert.True(Game.I.paused);
		Assert.True(paused.activeSelf);
		// The pause menu's language button switches the language and its flag.
		Press(Parts.PauseLanguage);
		Press(Parts.Flags[1]);
		Press(Parts.LanguageConfirm);
		// The pause panel keeps its own flag image, which is updated too.
		Assert.Same(Parts.Language.LanguageFlagSprites[1], paused.GetComponent<GameUIPausePanel>().CurrentLanguageImage.sprite);
		Assert.Equal("Kaufen", Translation.Translate("ID_BUY"));
		// Back closes the pause just as it opened it.
		PressBack();
		Assert.False(Game.I.paused);
		Assert.False(paused.activeSelf);
	}
}

/// <summary>The rules the options rest on.</summary>
public class OptionsRuleTests
{
	[Fact]
	public void VolumeAtTheSlidersLowEndMutes()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		var options = OptionsJobTests.OpenOptions();
		options.VolumeSFXSlider.value = 0.01f;
		float db;
		Assert.True(DataMaster.I.SFX_MIXER.GetFloat("sfxVolume", out db));
		// At 0.01 the slider gives -80 dB, the mixer's floor, rather than a value from the curve.
		Assert.Equal(-80f, db);
	}

	[Fact]
	public void LanguageChoiceIsKeptOnTheNextStart()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		OptionsJobTests.Press(Parts.Flags[1]);
		OptionsJobTests.Press(Parts.LanguageConfirm);

		Launch.ToMainMenu();
		// Flags[1] is stored as CurrentLanguage 2 and is reloaded on the next boot.
		Assert.Equal(2, Translation.I.CurrentLanguage);
		Assert.Equal("Kaufen", Translation.Translate("ID_BUY"));
	}

	[Fact]
	public void FuelNoticeIsScheduledOnlyOnceTheGameStartedAndWhileTheTankFills()
	{
		Launch.NewSaveFolder();
		GameHost.Boot();
		// Waits for the loaded save, the visible start button and more than a second of game time,
		// so the fuel change happens on a settled title screen.
		Assert.True(GameHost.RunUntil(() => DataMaster.I && DataMaster.I.PlayerDataFinalized && GameHost.StartButton.gameObject.activeInHierarchy && Time.time > 1f));
		Delegator.I.SetFuel(-3, true);
		Launch.Frames(2);
		// Before start is tapped, spending fuel schedules nothing.
		Assert.Empty(PushNotificationsManager.I.Scheduled);

		GameHost.StartButton.onClick.Invoke();
		// A zero change is enough to schedule once the game has started, because the tank is still
		// 3 short.
		Delegator.I.SetFuel(0, true);
		Launch.Frames(2);
		Assert.Contains(PushNotificationsManager.I.Scheduled, s => s.ID == (int)N.FuelTankFull);

		// Refilling the 3 units removes the notice.
		Delegator.I.SetFuel(3, true);
		Launch.Frames(2);
		Assert.DoesNotContain(PushNotificationsManager.I.Scheduled, s => s.ID == (int)N.FuelTankFull);
	}

	[Fact]
	public void PurchaseWithoutNetworkShowsTheWarningUntilRead()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		OptionsJobTests.Press(GameHost.ShopOpenButton);
		// The shop must open within 100 steps before its tabs are used.
		Assert.True(GameHost.RunUntil(ShopManager.I.IsShopPanelOpen, 100));
		// With hasNetwork false, tapping the first coin offer opens the warning instead of buying.
		IAPManager.I.hasNetwork = false;
		UIShop shop = ShopManager.I.GetComponentInChildren<UIShop>();
		OptionsJobTests.Press(shop.Tabs[UIShop.CoinTab].Grid.GetComponentInChildren<ShopButton>().GetComponent<Button>());
		GenericPopupUI warning = Array.Find(Parts.Popups, p => p.MyID == "POPUP_WARNING");
		Assert.True(warning.gameObject.activeSelf);
		Assert.Equal("No network connection.", warning.ourUIText.text);

		Launch.Frames(10);
		// The warning's own button closes it.
		OptionsJobTests.Press(warning.GetComponentInChildren<Button>());
		Assert.False(warning.gameObject.activeSelf);
	}

	[Fact]
	public void BackKeyOnTheMapNeitherPausesNorLeaves()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		// On the map, back changes nothing: no pause, no pause panel, and the state stays
		// MainMenu.
		OptionsJobTests.PressBack();
		Assert.False(Game.I.paused);
		Assert.False(GameUI.inst.GamePausedPanel.activeSelf);
		Assert.Equal(GameStates.MainMenu, Game.I.state);
	}
}
