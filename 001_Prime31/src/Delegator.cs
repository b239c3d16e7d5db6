using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The hub between the game's parts. Events are raised by the matching method (GameStateChanged
/// raises OnGameStateChanged); handler fields are set by the object that provides the work
/// (DataMaster sets GetLevelStars) and the Try... methods call them, returning a default when no
/// provider is set. Lives in the first scene beside Game and DataMaster.
/// </summary>
public class Delegator : MonoBehaviour
{
	/// <summary>
	/// Inside Delegator, Action means these types and not System.Action. Members needing three or
	/// more arguments or a return value spell out System.Action or System.Func, and their
	/// parameters may still be these types, as in OnMenuPopup.
	/// </summary>
	public delegate void Action();
	public delegate void Action<T>(T a);
	public delegate void Action<T1, T2>(T1 a, T2 b);

	/// <summary>
	/// Each Awake overwrites this, so a later Delegator takes over. Handlers added to instance
	/// events of an earlier one stay on that earlier instance.
	/// </summary>
	public static Delegator I;

	void Awake()
	{
		I = this;
	}

	/// <summary>
	/// Upgrades that are running listen here and finish themselves once their time has passed.
	/// </summary>
	void Update()
	{
		// Invoked every frame, so each subscribed upgrade is checked once per frame for as long as
		// it stays subscribed.
		UpdateUpgrades?.Invoke();
	}

	#region Game flow
	/// <summary>The level scene that is running, set by SceneBase.</summary>
	public SceneBase CurrentScene;

	public event Action OnGameStateChanged;
	/// <summary>
	/// A plain delegate field, unlike the event above. An assignment with = replaces every handler
	/// added before it, and any class may invoke it.
	/// </summary>
	public Action OnGameStateChangedForUI;
	public Action<bool> OnGamePauseChanged;
	public event Action OnGameplayStart;
	public Action OldLaunchVisual;
	public event Action OnLevelFinished;
	public event Action OnPreScreenStart;
	public event Action OnRaceStartedListener;
	public event Action OnStartRaceAfterAd;
	public event Action<bool> OnChallengeStateChange;

	public void GameStateChanged()
	{
		// The game-logic listeners run before the UI ones, so UI handlers see whatever those
		// listeners have already changed.
		OnGameStateChanged?.Invoke();
		OnGameStateChangedForUI?.Invoke();
	}

	public void GamePauseChange(bool paused)
	{
		OnGamePauseChanged?.Invoke(paused);
	}

	public void StartGameplay()
	{
		OnGameplayStart?.Invoke();
	}

	public void LevelFinished()
	{
		OnLevelFinished?.Invoke();
	}

	public void PreScreenStartEvents()
	{
		OnPreScreenStart?.Invoke();
	}

	public void RaceStartedSuccessfully()
	{
		OnRaceStartedListener?.Invoke();
	}

	public void StartRaceAfterAd()
	{
		OnStartRaceAfterAd?.Invoke();
	}

	public void OnChallengeStateChanged(bool active)
	{
		OnChallengeStateChange?.Invoke(active);
	}
	#endregion

	#region Scenes and loading
	public event Action OnSceneChange;
	public event Action OnBeforeLevelChange;
	public event Action<Scene> onSceneLoaded;
	public event Action<Scene> onSceneSetActive;
	public event Action<Scene> onSceneUnloaded;

	/// <summary>
	/// Handler fields that return a value. If several handlers are combined, every one runs but
	/// only the last one's result reaches the Try... wrapper.
	/// </summary>
	public System.Func<LevelScenes, bool> LoadLevelScene;
	public System.Func<bool> LoadLastScene;
	public Action LoadMapScene;
	public Action LoadGarage;
	public Action LoadMainMenu;
	public Action<bool> LoadCubeLogic;
	public System.Func<bool> OnNextLevelLoad;
	public System.Func<bool> OnRestartLevel;
	public System.Func<BaseLevelData> OnLoadLevelData;
	public Action OnMapRedraw;

	public void ChangingScene()
	{
		OnSceneChange?.Invoke();
	}

	public void BeforeLevelChange()
	{
		OnBeforeLevelChange?.Invoke();
	}

	public void OnSceneLoaded(Scene s)
	{
		onSceneLoaded?.Invoke(s);
	}

	public void OnSceneSetActive(Scene s)
	{
		onSceneSetActive?.Invoke(s);
	}

	public void OnSceneUnloaded(Scene s)
	{
		onSceneUnloaded?.Invoke(s);
	}

	public bool TryLoadLevelScene(LevelScenes scene)
	{
		// With no provider this is false and no scene is asked for, which TryLoadGarage relies on
		// to leave the state alone.
		return LoadLevelScene != null && LoadLevelScene(scene);
	}

	/// <summary>
	/// Loads the world map. Coming back from a level, that level is kept as the one last played.
	/// </summary>
	public void TryLoadMapScene(bool fromLevel = false, int level = -1)
	{
		// lastPlayed is set before the load handlers run, so they see the level just left. With
		// fromLevel false it keeps its earlier value, as in ReturnFromGarage.
		if (fromLevel)
			Game.I.lastPlayed = level;
		// The LoadMapScene handler runs first, then the map scene is requested. The request is
		// made even when LoadMapScene is unset.
		LoadMapScene?.Invoke();
		TryLoadLevelScene(LevelScenes.MapScene);
	}

	public void TryLoadGarage()
	{
		LoadGarage?.Invoke();
		// The LoadGarage handlers have already run by now. Only a successful scene load switches
		// the state to Garage and raises GameStateChanged.
		if (TryLoadLevelScene(LevelScenes.Garage))
		{
			Game.I.state = GameStates.Garage;
			GameStateChanged();
		}
	}

	/// <summary>
	/// Leaves the garage for the scene that was open before it, or for the map if there was none.
	/// </summary>
	public void ReturnFromGarage()
	{
		// A false result, or no provider, falls back to the map with fromLevel false, so
		// Game.I.lastPlayed is not touched.
		if (LoadLastScene == null || !LoadLastScene())
			TryLoadMapScene();
	}

	public bool TryLoadNextLevel()
	{
		return OnNextLevelLoad != null && OnNextLevelLoad();
	}

	public bool TryRestartLevel()
	{
		return OnRestartLevel != null && OnRestartLevel();
	}

	public BaseLevelData TryLoadLevelData()
	{
		return OnLoadLevelData != null ? OnLoadLevelData() : null;
	}

	public void TryLoadCubeLogic(bool load)
	{
		LoadCubeLogic?.Invoke(load);
	}

	public void TryRedrawMap()
	{
		OnMapRedraw?.Invoke();
	}
	#endregion

	#region Level progress
	/// <summary>
	/// Arguments are level, stars, score. TrySetProgress sends score 0 unless given one.
	/// </summary>
	public event System.Action<int, int, int> SetProgress;
	public System.Func<int, int> GetLevelStars;
	public System.Func<int, int> GetLevelPersonal;
	public System.Func<bool> OnProgressCheck;
	public event Action onEarnedTrophiesChanged;

	public void TrySetProgress(int level, int stars, int score = 0)
	{
		SetProgress?.Invoke(level, stars, score);
	}

	public int TryGetLevelStars(int level)
	{
		// Zero covers both a level with no stars and a missing provider; callers can't tell them
		// apart.
		return GetLevelStars != null ? GetLevelStars(level) : 0;
	}

	public int TryGetPersonalBest(int level)
	{
		return GetLevelPersonal != null ? GetLevelPersonal(level) : 0;
	}

	/// <summary>True when the level after the current one is unlocked.</summary>
	public bool CheckProgress()
	{
		return OnProgressCheck != null && OnProgressCheck();
	}

	public void OnEarnedTrophiesChanged()
	{
		onEarnedTrophiesChanged?.Invoke();
	}
	#endregion

	#region Player data and currencies
	/// <summary>
	/// Static events: subscriptions survive scene loads and a replaced instance until they are
	/// removed, while the raising methods below are instance methods.
	/// </summary>
	public static event Action onPlayerDataLoaded;
	public static event Action onPlayerDataBeforeSave;
	/// <summary>The coin and gear balances to show, raised on every change.</summary>
	public static event Action<int> ShowCoinsText;
	public static event Action<int> ShowCurrencyText;
	public Action RefreshFuel;
	public event Action<bool> onOwnedObjectStateChanged;
	public event Action<List<BaseData>> OnSendData;

	public void OnPlayerDataLoaded()
	{
		onPlayerDataLoaded?.Invoke();
	}

	public void OnPlayerDataBeforeSave()
	{
		onPlayerDataBeforeSave?.Invoke();
	}

	/// <summary>An owned car or upgrade changed state; the listener (DataMaster) saves.</summary>
	public void OwnedObjectStateChanged(bool upload)
	{
		onOwnedObjectStateChanged?.Invoke(upload);
	}

	public void TrySendData(List<BaseData> data)
	{
		OnSendData?.Invoke(data);
	}

	public int GetCoins()
	{
		return DataMaster.I.CurrentPlayer.Coins;
	}

	public bool HasCoins(int amount)
	{
		// An exact balance is enough. With 30 coins, HasCoins(30) is true and HasCoins(31) is
		// false.
		return GetCoins() >= amount;
	}

	/// <summary>
	/// Adds amount (negative to spend) to the player's coins and shows the new balance; with save
	/// the player is saved too.
	/// </summary>
	public void SetCoins(int amount, bool save = false)
	{
		// The amount is added as given, with no bound. With 50 coins, SetCoins(-80) leaves -30, so
		// a spend needs HasCoins beforehand.
		DataMaster.I.CurrentPlayer.Coins += amount;
		// The new balance is shown at once. With save false the change lives only in memory until
		// something else saves the player.
		UpdateCoinText();
		if (save)
			DataMaster.I.SavePlayer();
	}

	/// <summary>The gears, the currency that upgrades and cars cost.</summary>
	public int GetCurrency()
	{
		return DataMaster.I.CurrentPlayer.Gears;
	}

	public bool HasCurrency(int amount)
	{
		return GetCurrency() >= amount;
	}

	public void SetCurrency(int amount, bool save = false)
	{
		DataMaster.I.CurrentPlayer.Gears += amount;
		// Gears go out through ShowCurrencyText, never through ShowCoinsText.
		UpdateCurrencyText(GetCurrency());
		if (save)
			DataMaster.I.SavePlayer();
	}

	public int GetFuel()
	{
		return DataMaster.I.CurrentPlayer.Fuel;
	}

	public void SetFuel(int amount, bool save = false)
	{
		DataMaster.I.CurrentPlayer.Fuel += amount;
		UpdateFuelText(GetFuel());
		if (save)
			DataMaster.I.SavePlayer();
	}

	public void UpdateCoinText()
	{
		UpdateCoinText(GetCoins());
	}

	public void UpdateCoinText(int coins)
	{
		ShowCoinsText?.Invoke(coins);
	}

	public void UpdateCurrencyText(int gears)
	{
		ShowCurrencyText?.Invoke(gears);
	}

	public void UpdateFuelText(int fuel)
	{
		// Fuel has no static display event. The in-race display, when one exists, is written
		// directly, then RefreshFuel informs any other listener.
		if (GameUIInformationDisplay.I)
			GameUIInformationDisplay.I.setFuelText(fuel);
		RefreshFuel?.Invoke();
	}
	#endregion

	#region Garage, upgrades and containers
	public event Action UpdateUpgrades;
	public event Action<string> UpgradeStarted;
	public event Action<string> UpgradeDone;
	public event Action<string> UpgradeBought;
	public event Action<string> OnObjectSelected;
	public event System.Action<int, float, float, bool> CarUpdateBarValues;
	public Action<int> UpgradeBarValueResponder;
	/// <summary>Raised by ObjectSelected for a general upgrade or trick; GarageCustomInfo listens.</summary>
	public Action<IGeneralUpgrade> UpdateGarageCustomPreview;
	public System.Func<CarContainer> OnGetCarContainer;
	public System.Func<TrickContainer> OnGetTrickDataContainer;
	/// <summary>
	/// Static, so TryGetTrickVisuals reaches the provider through whichever instance is current.
	/// </summary>
	public static System.Func<TrickVisuals> OnGetTrickVisuals;

	public void UpgradeStartedEvent(string id)
	{
		UpgradeStarted?.Invoke(id);
	}

	public void UpgradeDoneEvent(string id)
	{
		UpgradeDone?.Invoke(id);
	}

	public void BoughtEvent(string id)
	{
		UpgradeBought?.Invoke(id);
	}

	public void ObjectSelected(string id)
	{
		// A missing or destroyed DataMaster skips the lookup. A found general upgrade reaches the
		// preview before OnObjectSelected listeners run.
		IGeneralUpgrade upgrade = DataMaster.I ? DataMaster.I.GetGeneralUpgrade(id) : null;
		if (upgrade != null)
			UpdateGarageCustomPreview?.Invoke(upgrade);
		OnObjectSelected?.Invoke(id);
	}

	/// <summary>Asks for the values of one upgrade bar; the answer comes through UpdatedCarUpgrades.</summary>
	public void GetUpgradeBarValues(int bar)
	{
		UpgradeBarValueResponder?.Invoke(bar);
	}

	public void UpdatedCarUpgrades(int bar, float current, float max, bool showPreview)
	{
		// Completes the request sent by GetUpgradeBarValues. The bar index comes back unchanged,
		// so one listener can serve several bars.
		CarUpdateBarValues?.Invoke(bar, current, max, showPreview);
	}

	public CarContainer TryGetCarContainer()
	{
		return OnGetCarContainer != null ? OnGetCarContainer() : null;
	}

	public TrickContainer TryGetTrickDataContainer()
	{
		return OnGetTrickDataContainer != null ? OnGetTrickDataContainer() : null;
	}

	public TrickVisuals TryGetTrickVisuals()
	{
		return OnGetTrickVisuals != null ? OnGetTrickVisuals() : null;
	}
	#endregion

	#region Popups, shop and UI
	/// <summary>
	/// Arguments are popup id, text, close callback and extra parameter. TryGivePopup defaults the
	/// last two to null and an empty string.
	/// </summary>
	public event System.Action<string, string, Action, string> OnMenuPopup;
	public event System.Action<string, string, Action, Action> OnConfirmPopup;
	public System.Action<CURRENCY_TYPE, POPUP_TYPE, PlayerData.OwnedCar> OnCarBuyPopup;
	public Action<IGeneralUpgrade> OnCustomBuyPopup;
	public Action OnBuyMechanicPopup;
	public Action<string> OnTrickPopup;
	public event Action<int> OnOpenShop;
	public System.Action<GameObject, Canvas, bool> AddUIElement;
	public Action OnCleanUIElements;
	public Action<bool> OnSetInfoPanel;
	public Action showStartScreen;
	public Action OnShowEventPopup;
	public Action OnUnlockedSomething;

	public void TryGivePopup(string id, string text, Action onClose = null, string para = "")
	{
		// With no listener no popup appears and onClose never runs, so code that continues only
		// from the close callback stops here.
		OnMenuPopup?.Invoke(id, text, onClose, para);
	}

	public void TryGiveConfirm(string id, string text, Action confirm, Action cancel = null)
	{
		// Likewise, without a listener neither confirm nor cancel is ever called.
		OnConfirmPopup?.Invoke(id, text, confirm, cancel);
	}

	public void TryGiveCarBuyPopup(CURRENCY_TYPE currency, POPUP_TYPE type, PlayerData.OwnedCar car)
	{
		OnCarBuyPopup?.Invoke(currency, type, car);
	}

	public void TryGiveGenericBuyPopup(IGeneralUpgrade upgrade)
	{
		OnCustomBuyPopup?.Invoke(upgrade);
	}

	public void TryGiveMechanicBuyPopup()
	{
		OnBuyMechanicPopup?.Invoke();
	}

	public void TryGiveTrickPopup(string id)
	{
		OnTrickPopup?.Invoke(id);
	}

	public void OpenShop(int tab)
	{
		OnOpenShop?.Invoke(tab);
	}

	public void TryAddUIElement(GameObject element, Canvas canvas = null, bool setAsLast = false)
	{
		AddUIElement?.Invoke(element, canvas, setAsLast);
	}

	public void TryCleanUIElements()
	{
		OnCleanUIElements?.Invoke();
	}

	public void TrySetInfoPanel(bool visible)
	{
		OnSetInfoPanel?.Invoke(visible);
	}

	public void TryOnUnlockedSomething()
	{
		OnUnlockedSomething?.Invoke();
	}

	public void PlayMasterAudioSoundGroup(string soundGroup)
	{
		// Goes straight to MasterAudio by group name, with no event in between, so it plays
		// without any listener.
		MasterAudio.PlaySound(soundGroup);
	}
	#endregion

	#region Cubes
	/// <summary>Totals of the pieces in the current selection, added and removed by CubeDestroyer.</summary>
	public pickedData picked = new pickedData();

	public event Action<int, int> OnCubesPicked;
	public event Action<int, int> OnSelectionChanged;
	public event Action<int, int> OnPlayOrbSelect;
	public event Action<CubeData[]> AddBasicCubes;
	public Action InitGameCubes;
	public Action CreateMoreCubes;
	public Action<GameObject> OnCubeAdd;
	public Action<GameObject> OnAddCubeOnRandomSpot;
	public Action<int> OnAddCoinsOnRandomSpot;
	public Action OnAddCoinCube;
	public Action ReplaceWithCoinCubes;
	public Action RemoveCoinCubes;
	public Action OnRemoveOvertakeCube;
	public Action<bool> OnSetHighlight;
	public Action<bool> OnSetGrey;
	public Action<int> OnSettingAllowedOrb;
	public Action<bool> OnShowOrHideCubeEmitters;
	public Action<bool> OnTopGearStateChange;

	public void ClearPicked()
	{
		// A fresh object replaces the old one. Code still holding the old pickedData reference
		// keeps seeing the old totals.
		picked = new pickedData();
	}

	public void CubesPicked(int cubeType, int count)
	{
		OnCubesPicked?.Invoke(cubeType, count);
	}

	/// <summary>The selection grew or shrank; a selection of pieces plays the orb sound for its length.</summary>
	public void SelectionChanged(int cubeType, int count)
	{
		OnSelectionChanged?.Invoke(cubeType, count);
		// A count of zero or below still raises OnSelectionChanged but plays no orb sound.
		if (count > 0)
			OnPlayOrbSelect?.Invoke(cubeType, count);
	}

	public void TryAddBasicCubes(CubeData[] cubes)
	{
		AddBasicCubes?.Invoke(cubes);
	}

	public void TryCreateMoreCubes()
	{
		CreateMoreCubes?.Invoke();
	}

	public void TryAddCube(GameObject cube)
	{
		OnCubeAdd?.Invoke(cube);
	}

	public void TryAddCoinsOnRandomSpot(int amount)
	{
		OnAddCoinsOnRandomSpot?.Invoke(amount);
	}

	public void TryAddCoinCube()
	{
		OnAddCoinCube?.Invoke();
	}

	public void TryReplaceWithCoinCubes()
	{
		ReplaceWithCoinCubes?.Invoke();
	}

	public void TryRemoveCoinCubes()
	{
		RemoveCoinCubes?.Invoke();
	}

	public void TryRemoveOvertakeCube()
	{
		OnRemoveOvertakeCube?.Invoke();
	}

	public void TrySetHighlight(bool on)
	{
		OnSetHighlight?.Invoke(on);
	}

	public void TrySetGrey(bool grey)
	{
		OnSetGrey?.Invoke(grey);
	}

	public void SetAllowedOrb(int orb)
	{
		OnSettingAllowedOrb?.Invoke(orb);
	}

	public void ShowOrHideCubeEmitters(bool hide)
	{
		OnShowOrHideCubeEmitters?.Invoke(hide);
	}
	#endregion

	#region Race display
	public event Action<int, float> OnMeterValueChange;
	public event Action<int, float> OnMeterPreviewValueChange;
	public event Action<int, float> OnShowMeterBlinkingEffect;
	/// <summary>Nothing in the scripts raises this; MetersHandler listens.</summary>
	public System.Action<int, bool, bool, Vector3> ShowMeterVisualEffect;
	/// <summary>
	/// An event returning a value: with several subscribers, only the last one's position is
	/// returned.
	/// </summary>
	public event System.Func<int, int, Vector3> TellMeterPosition;
	public event Action<int, bool> OnGearShift;
	public event Action<int> ShowGearPreview;
	public event Action<bool> ShowGearReadyVisualEffect;
	/// <summary>
	/// Starts as an empty delegate, which is why TrySetGearDropWarning calls it without a null
	/// check. Assigning null to it makes that call throw.
	/// </summary>
	public Action<bool> ShowGearDropWarning = delegate { };
	public event Action<bool> DoShowTopGearState;
	public event Action<float, bool> ShowSpeedNumber;
	public event System.Action<int, int, int> OnDistanceAndPositionChange;
	public event System.Action<List<float>, bool, int> ShowRaceDistanceValues;
	public Action<int, string> ReplaceDistanceImage = delegate { };
	public event Action<int> OnCubeBlockPanelPlacement;
	public event Action<int, int> OnCounterValueChange;
	public Action<float> OnShakeSceneCamera;

	public void MeterValueChange(int meter, float percent)
	{
		OnMeterValueChange?.Invoke(meter, percent);
	}

	public void MeterPreviewValueChange(int meter, float percent)
	{
		OnMeterPreviewValueChange?.Invoke(meter, percent);
	}

	public void ShowMeterBlinkingEffect(int meter, float value)
	{
		OnShowMeterBlinkingEffect?.Invoke(meter, value);
	}

	/// <summary>Where a meter sits, for particles flying to it; zero when no meter answers.</summary>
	public Vector3 AskMeterPosition(int meter, int colour)
	{
		return TellMeterPosition != null ? TellMeterPosition(meter, colour) : Vector3.zero;
	}

	public void GearShift(int gear, bool silent = false)
	{
		OnGearShift?.Invoke(gear, silent);
	}

	public void SetGearPreview(int gear)
	{
		ShowGearPreview?.Invoke(gear);
	}

	public void TrySetGearReadyVisualEffect(bool show)
	{
		ShowGearReadyVisualEffect?.Invoke(show);
	}

	public void TrySetGearDropWarning(bool show)
	{
		ShowGearDropWarning(show);
	}

	/// <summary>Top gear state is shown on the meter and changes which pieces the cube field adds.</summary>
	public void TryShowTopGearState(bool topGear)
	{
		// The meter display is told first, then the cube field's handler.
		DoShowTopGearState?.Invoke(topGear);
		OnTopGearStateChange?.Invoke(topGear);
	}

	public void SetSpeedNumber(float speed, bool slow = false)
	{
		ShowSpeedNumber?.Invoke(speed, slow);
	}

	public void DistanceAndPositionChange(int distance, int position, int raceDistance)
	{
		OnDistanceAndPositionChange?.Invoke(distance, position, raceDistance);
	}

	public void SetRaceDistanceValues(List<float> distances, bool instantly, int playerIndex = 0)
	{
		ShowRaceDistanceValues?.Invoke(distances, instantly, playerIndex);
	}

	public void CubeBlockPanelPlacement(int placement)
	{
		OnCubeBlockPanelPlacement?.Invoke(placement);
	}

	public void CounterValueChange(int value, int target)
	{
		OnCounterValueChange?.Invoke(value, target);
	}

	public void TryShakeSceneCamera(float time)
	{
		// CameraShaker keeps the later of its current end and now plus time. If a shake runs until
		// 5.0 and Shake(1) arrives at 3.0, max(5, 4) keeps 5, so a short shake never cuts a longer
		// one.
		OnShakeSceneCamera?.Invoke(time);
	}
	#endregion
}
