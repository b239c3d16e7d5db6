/*
 * Keeps a single persistent instance that owns the player's save data, challenge lists, the fuel
 * refill timer, audio volumes and additive scene switching. Awake claims the instance, starts
 * CurrentPlayer from a copy of DefaultPlayerValues and additively loads the car container scene.
 * AfterCarContainerWasLoaded then loads local data, builds the challenge manager, starts the
 * TimeKeeper coroutine and hooks scene events. Server data arrives through
 * OnTryLoadDataFromServer, which may ask the player to pick a save before playerWasLoaded finishes
 * loading and allows saving. Saves are deferred: SavePlayer only raises flags, and LateUpdate
 * writes once per frame after loading is final.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security;
using System.IO;
using UnityEngine.Audio;

using DarkTonic.MasterAudio;



/// <summary>
/// Holds all the data generated during the game.
/// INCLUDING SOME STATIC DATA STORED TO SCENES
/// </summary>
public class DataMaster : MonoBehaviour
{
	/// <summary>
	/// Returns the instance that first ran Awake; it is null before any Awake has run.
	/// </summary>
	public static DataMaster I
	{
		get { return _instance; }
	}

	public ChallengeManager ChallengesAsset;
	/// <summary>
	/// Runtime copy of one of the two assets; every challenge query goes through it, and it stays
	/// null until AfterCarContainerWasLoaded runs.
	/// </summary>
	ChallengeManager challengeManager;
	public ChallengesSinglePlayer SingePlayerChallengesAsset;
	/// <summary>
	/// Set only when SingePlayerChallengesAsset is assigned; while it is non-null,
	/// OnApplicationPause does not refetch challenges.
	/// </summary>
	ChallengesSinglePlayer singlePlayerChallenges;

	public GaragePriceData GarageData;
	public Material MissingLineRendererMaterial;

	[Header("Ignore layers for Cubehandler")]
	public LayerMask IgnoreLayers;
	[Header("Default UI Sounds")]
	[SoundGroup]
	public string SoundBuy;
	[SoundGroup]
	public string SoundUINegative;
	[SoundGroup]
	public string SoundConfirmUpgrade;

	public PlayerData DefaultPlayerValues;
	/// <summary>
	/// Parsed from the server JSON; savePlayerData compares its UnlockedLevels count with the local
	/// one before choosing the Save argument.
	/// </summary>
	PlayerData serverPlayer;
	/// <summary>
	/// The raw server JSON, kept so overridePlayerDataFromServer can refill CurrentPlayer from it
	/// later.
	/// </summary>
	string serverPlayerString;
	CampaignData currentCampaign;
	public CampaignData CurrentCampaign
	{
		get { return currentCampaign; }
		// The challenge manager is notified here only once both challenge responses have arrived;
		// if the campaign is set first, ChallengesLoaded makes the same call when they arrive.
		set
		{
			currentCampaign = value;
			if (allChallengesLoaded)
			{
				challengeManager.OnPlayerDataLoaded();
			}
		}
	}

	public PlayerData CurrentPlayer { get; set; }
	public DifficultyData Difficulties { get; set; }
	public ListSet<Challenge> Challenges { get; set; }
	public Challenge SelectedChallenge { get; set; }
	public List<Highscore> HighScores { get; set; }
	public int CurrentLevel { get; set; }
	LevelScenes currentLevelType = LevelScenes.MainScene;
	public LevelScenes CurrentLevelType
	{
		get { return currentLevelType; }
		set { currentLevelType = value; }
	}


	public UserSettings Settings;

	/// <summary>
	/// Used as reward ad for restarting race
	/// </summary>
	public bool adWatched { get; set; }
	public AnimationCurve AIMovementPenaltyFromPlayerCarPerformance;
	public bool SecondaryObjectivesEnabled = true;
	public bool CountMovesInsteadOrbs = true;
	public Scene ActiveScene;
	public string LastScene;

	[Header("Used for checking if the we're @ title")]
	public GameObject TitleScreen;
	/// <summary>
	/// UTC start of the current fuel refill interval; TimeKeeper and playerWasLoaded move it
	/// forward in whole FillrateFuel steps, and each save copies it into LastGasTick.
	/// </summary>
	System.DateTime timeSinceLastFuelOverTime;

	public System.DateTime SinceLastFuelOverTime
	{
		get { return timeSinceLastFuelOverTime; }
	}

	/// <summary>
	/// Becomes true in playerWasLoaded; until then savePlayerData writes nothing and keeps the
	/// request pending.
	/// </summary>
	public bool PlayerDataFinalized
	{
		get { return playerDataIsReadyForSave; }
	}
	#region constants

	#region Time Formats
	[Header("Time Formats")]
	[Space]
	public string DDHHMMSS = "ID_TIME_DD{0}_HH{1}_MM{2}_SS{3}";
	public string DDHH = "ID_TIME_DD{0}_HH{1}";
	public string HHMMSS = "ID_TIME_HH{0}_MM{1}_SS{2}";
	public string HHMM = "ID_TIME_HH{0}_MM{1}";
	public string MMSS = "ID_TIME_MM{0}_SS{1}";
	public string SS = "ID_TIME_SS{0}";
	#endregion

	#region Localized generic information
	[Header("Localized generic information")]
	public string QuestionMark = "ID_QUESTIONMARK";
	public string GarageComingSoon = "GARAGE_COMING_SOON_TEXT";
	public string GarageAvailable = "GARAGE_AVAILABLE_TEXT";
	public string Max = "ID_MAX";

	#endregion
	#region Warning messages
	/// <summary>
	/// EN: You have to be smarter to save some fuel. To achieve that, finish the level on first place.
	/// </summary>
	[Header("Warning messages")]
	public string LevelLockedPopup = "POST_RESULT_LEVEL_LOCKED";
	#endregion
	#region Game mechanics
	[Header("Game mechanics")]
	public int FuelTankFillWhenBoughtWithCoins = 30;
	public int TankFillCostInCoins = 5;
	[Range(1, 120)]
	public int SpawnFuelEveryMinute = 10;
	#endregion
	#region Ad Mechanics
	/// <summary>
	/// Minutes
	/// </summary>
	[Header("Advert CD, in minutes")]
	public int AdWatchCooldown = 30;
	[Header("Every Add has its own CD")]
	public int MaxAddCount = 3;
	#endregion
	#endregion

	#region Read-only fields/Utility
	/// <summary>
	/// Central source of the current UTC time used by all fuel timing below.
	/// </summary>
	public static System.DateTime UtcNow
	{
		get { return System.DateTime.UtcNow; }
	}
	#endregion

	#region Lifecycle events (and their handlers to keep things pretty)
	/// <summary>
	/// A nested delegate named Action, so inside this class Action&lt;int&gt; means this type, not
	/// System.Action; TrySetChallengeResult spells out System.Action to use the library one.
	/// </summary>
	public delegate void Action<T1>(T1 arg1);
	/// <summary>
	/// Raised with the argument 1 by afterDataLoad, one frame after player data finished loading.
	/// </summary>
	public static event Action<int> onPlayerLoaded;
	public LoadingScreen LoadingCanvas;
	bool isLoading;
	public bool IsLoading
	{
		get
		{
			return isLoading;
		}
		// The canvas is switched only when the value really changes, so repeated sets do not
		// re-enable or re-disable it.
		set
		{
			if (value != isLoading)
			{
				isLoading = value;
				if (value)
					LoadingCanvas.EnableLoadingScreen();
				else
					LoadingCanvas.DisableLoadingScreen();
			}
		}
	}
	public bool ShowRating { get; set; }
	/// <summary>
	/// Pending-save flag raised by SavePlayer and cleared only after savePlayerData actually
	/// writes.
	/// </summary>
	bool requireSave;
	bool playerDataIsReadyForSave;

	/// <summary>
	/// When true at write time, savePlayerData may pass true to Save; it is reset after each write.
	/// </summary>
	bool uploadToServer;
	/// <summary>
	/// Unscaled time of the last upload that LateUpdate forced on its 15 second timer.
	/// </summary>
	float lastUploadTime;
	/// <summary>
	/// Stops a second server response from being parsed, unless it carries the first-auth flag.
	/// </summary>
	bool playerDataFromServerLoaded;
	/// <summary>
	/// Result of CurrentPlayer.Load, kept so the later server steps can pass it on to
	/// playerWasLoaded.
	/// </summary>
	bool playerDataLocalLoadResult;
	/// <summary>
	/// SetActiveScene keeps the loading screen up until this or playerDataIsReadyForSave is true.
	/// </summary>
	bool askedPlayerDataFromServer;

	/// <summary>
	/// Shows the loading canvas object as soon as this component is enabled, so it covers the first
	/// loads.
	/// </summary>
	void OnEnable()
	{
		if (LoadingCanvas != null)
			LoadingCanvas.gameObject.SetActive(true);
	}

	public void Awake()
	{
		Input.multiTouchEnabled = false;

		// Goes through the property setter, which calls Delegator.I, so Delegator must already
		// exist when this Awake runs.
		UnEarnedtrophies = 0;
		Connection.OnPlayerIDChanged += delegate
		{
			TryGetChallenges();
		};
		InitUpgrades = new List<PlayerData.Upgradable>();
		// A second instance destroys only this component, not its GameObject, and returns before
		// touching the singleton.
		if (_instance != null)
		{
			Destroy(this);
			return;
		}
		_instance = this;
		adWatched = false;
		GeneralUpgrades = new List<IGeneralUpgrade>();
		// CurrentPlayer starts as a copy of the defaults; LoadData later fills it from the local
		// save.
		CurrentPlayer = DefaultPlayerValues.GetDeepCopy();
		// Setup continues in AfterCarContainerWasLoaded, which needs the car container to be
		// available.
		SceneManager.LoadScene("CarContainerScene", LoadSceneMode.Additive);
	}
	static DataMaster _instance;

	/// <summary>
	/// SetProgress and SavePlayer are added with +=, while the other handlers are assigned with =,
	/// so these replace any handler set on Delegator before.
	/// </summary>
	void Start()
	{
		timeSinceLastFuelOverTime = UtcNow;
		Delegator.I.SetProgress += SetProgress;
		Delegator.I.GetLevelStars = GetStars;
		Delegator.I.GetLevelPersonal = GetPersonalBest;
		Delegator.I.OnProgressCheck = IsNextLevelUnlocked;
		Delegator.I.OnNextLevelLoad = LoadNextLevel;
		Delegator.I.OnRestartLevel = RestartLevel;
		Delegator.I.LoadLevelScene = LoadLevelScene;
		Delegator.I.LoadLastScene = LoadLastScene;
		Delegator.I.onOwnedObjectStateChanged += SavePlayer;
		AdditionalObjectives.Enabled = SecondaryObjectivesEnabled;
		AdditionalObjectives.LoadAllObjectives();
	}

	/// <summary>
	/// Local data is loaded before the challenge manager exists; LoadData(false) also tells
	/// Connection that local data is ready. The single-player asset is used whenever it is
	/// assigned, and scene events are tracked only from here on.
	/// </summary>
	public void AfterCarContainerWasLoaded()
	{
		LoadData(false);
		if (SingePlayerChallengesAsset)
		{
			singlePlayerChallenges = Instantiate(SingePlayerChallengesAsset);
			challengeManager = singlePlayerChallenges;
		}
		else
		{
			challengeManager = Instantiate(ChallengesAsset);
		}
		challengeManager.StartRoutine(this);
		StartCoroutine(TimeKeeper());

		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.sceneUnloaded += OnSceneUnloaded;
	}

	/// <summary>
	/// Converts javascript time (or whatever) to C# ticks.
	/// </summary>
	/// <param name="jsTime"> In milliseconds. </param>
	/// <returns> Time value in C# time. </returns>
	public static long FromJSTime(long jsTime) {
		DateTime epoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return epoc.AddMilliseconds(jsTime).Ticks;
	}

	/// <summary>
	/// DateTime subtraction ignores Kind, so the input is read as if it were UTC; Convert.ToInt64
	/// rounds half to even, so epoch plus 90.5 s gives 90.
	/// </summary>
	public static long ToUnixTime(DateTime date) {
		DateTime epoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return Convert.ToInt64((date - epoc).TotalSeconds);
	}

	/// <summary>
	/// Needs SingePlayerChallengesAsset to have been assigned, since singlePlayerChallenges is set
	/// only in that case.
	/// </summary>
	public List<Challenge> TryGetSinglePlayerChallenges() {
		return singlePlayerChallenges.GetChallenges();
	}

	/// <summary>
	/// The Unity object truth test treats a destroyed challenge like null; in both that case and a
	/// null result the callback gets null and the manager is never called.
	/// </summary>
	public void TrySetChallengeResult(Challenge chal, ChallengeResultData result, System.Action<Challenge> resultSaved)
	{
		if (!chal || result == null)
		{
			resultSaved(null);
			return;
		} else
		challengeManager.UpdateResult(chal, result, resultSaved);
	}

	public bool HasChallengeActivity()
	{
		return CurrentPlayer.ChallengeActivity;
	}

	/// <summary>
	/// Delegator is told before the flag is stored, so listeners that read HasChallengeActivity
	/// during the callback still see the old value.
	/// </summary>
	public void SetChallengeActivity(bool value)
	{
		Delegator.I.OnChallengeStateChanged(value);
		CurrentPlayer.ChallengeActivity = value;
	}

	public bool HasActiveChallenge()
	{
		return challengeManager.ActiveChallengeCount > 0;
	}

	public int GetFinishedChallengeCount()
	{
		return challengeManager.FinishedChallengeCount;
	}

	/// <summary>
	/// Returns null when the manager holds no finished challenge.
	/// </summary>
	public Challenge GetFinishedChallenge()
	{
		if (0 < challengeManager.FinishedChallengeCount)
		{
			return challengeManager.GetFinishedChallenge();
		}
		return null;
	}

	/// <summary>
	/// Does nothing while a challenge is selected. Otherwise it empties the list and sends two
	/// requests, the second carrying the IDs the player already knows. The runner built with a
	/// count of 2 lets ChallengesLoaded run only after both successful callbacks have called
	/// TryRun.
	/// </summary>
	public void TryGetChallenges(Delegator.Action<IEnumerable<Challenge>> onValidate = null)
	{
		// Wait until set challenge has either been completed or abandoned.
		if (SelectedChallenge == null)
		{
			if (Challenges == null)
			{
				Challenges = new ListSet<Challenge>();
			}
			else	// One might not be null, but be empty...
			{
				Challenges.Clear();
			}
			// Initating the callback with challengeCallbackRunner stops the connection
			// from waiting for all responses, which prevents the check for SPChallenges from
			// loosing an already retrieved response.
			challengeCallbackRunner = new RunAfterNCalls(ChallengesLoaded, 2);
			allChallengesLoaded = false;
			Connection.I.AskChallenges(ValidateChallenges);
			Connection.I.AskChallenges(GetIDsOfKnownChallenges(), ValidateChallenges);
			onValidateAction = onValidate;
		}
	}

	/// <summary>
	/// Only a successful response counts toward the runner; after a failure ChallengesLoaded does
	/// not run and allChallengesLoaded stays false until the next TryGetChallenges.
	/// </summary>
	public void ValidateChallenges(bool success, string json)
	{
		if (success) {
			Challenges.AddRange(Helpers.JSONToScriptableArray<Challenge>(json));
			// Not all jobs are complete if only this free lunch is eaten.
			challengeCallbackRunner.TryRun();
		}
		else {
			Debug.LogError("ARrrr, failure.. The ship be sinking and the crew be boozing.");
		}
	}

	Delegator.Action<IEnumerable<Challenge>> onValidateAction;
	RunAfterNCalls challengeCallbackRunner;
	bool allChallengesLoaded = false;
	/// <summary>
	/// Converts the times of the loaded challenges and notifies the challenge manager.
	/// </summary>
	void ChallengesLoaded()
	{
		// Times come from the server in JavaScript milliseconds and are turned into ticks in
		// place; each fetch starts from a cleared list, so each received object is converted once.
		foreach (Challenge i in Challenges)
		{
			if (i != null)
			{
				// Fix time.
				i.StartTime = DataMaster.FromJSTime(i.StartTime);
				i.EndTime = DataMaster.FromJSTime(i.EndTime);
				i.IsMultiplayer = true;
			}
		}
		if (CurrentCampaign != null)
			challengeManager.OnPlayerDataLoaded();
		allChallengesLoaded = true;
		// The callback is used once and then cleared, so a later fetch without one does not call
		// it again.
		if (onValidateAction != null) {
			onValidateAction(challengeManager.GetChallenges());
			onValidateAction = null;
		}
	}

	/// <summary>
	/// Active IDs come first, then finished ones; duplicates are not removed.
	/// </summary>
	IEnumerable<string> GetIDsOfKnownChallenges()
	{
		List<string> ids = new List<string>();
		foreach (var i in CurrentPlayer.ActiveChallenges)
		{
			ids.Add(i.ChallengeID);
		}
		foreach (var i in CurrentPlayer.FinishedChallenges)
		{
			ids.Add(i.ChallengeID);
		}
		return ids;
	}

	public void SendResult(ResultData res)
	{
		Connection.I.PostResult(res.GetForm(), ResultPostHandler);
	}

	/// <summary>
	/// A failed post is only logged; nothing is retried.
	/// </summary>
	public void ResultPostHandler(bool success, string json)
	{
		if (!success)
		{
			Debug.LogWarning(string.Format("Send result was a failure; {0}", json));
		}
	}

	public void RequestGhosts(string ids, Delegator.Action postResultHandler)
	{
	}

	
	/// <summary>
	/// Example: a save asked at unscaled time 100 with lastUploadTime 80 passes 80 + 15 &lt; 100,
	/// so it is uploaded and the timer moves to 100; a save at 110 uploads only if SavePlayer(true)
	/// asked for it.
	/// </summary>
	void LateUpdate()
	{
		if (requireSave)
		{
			if (lastUploadTime + 15 < Time.unscaledTime)
			{
				lastUploadTime = Time.unscaledTime;
				uploadToServer = true;
			}
			savePlayerData();
		}
	}

	/// <summary>
	/// When not ready, nothing is written and requireSave stays true, so LateUpdate retries every
	/// frame until playerWasLoaded runs.
	/// </summary>
	void savePlayerData()
	{
		if(CurrentPlayer != null && playerDataIsReadyForSave)
		{
			Delegator.I.OnPlayerDataBeforeSave();
			CurrentPlayer.LastGasTick = timeSinceLastFuelOverTime.Ticks;
			// Save gets true only when an upload was asked, more than one level is unlocked, and
			// the server copy is missing or has no more unlocked levels than local. Example: local
			// 5, server 7 gives Save(false).
			if (uploadToServer)
			{
				if (1 < CurrentPlayer.UnlockedLevels.Count)
				{
					if (serverPlayer != null)
					{
						if (serverPlayer.UnlockedLevels.Count <= CurrentPlayer.UnlockedLevels.Count)
						{
							CurrentPlayer.Save(true);
						}
						else
						{
							CurrentPlayer.Save(false);
						}
					}
					else
					{
						CurrentPlayer.Save(true);
					}
				}
				else
				{
					CurrentPlayer.Save(false);
				}
			}
			else
			{
				CurrentPlayer.Save(false);
			}
			PushNotificationsHelper.FuelTankFull();
			uploadToServer = false;
			requireSave = false;
		}
	}

	/// <summary>
	/// A later call replaces the upload flag, so SavePlayer(true) followed by SavePlayer() in the
	/// same frame writes without forcing an upload.
	/// </summary>
	public void SavePlayer(bool upload = false)
	{
		uploadToServer = upload;
		requireSave = true;
	}

	public void SaveDifficulty()
	{
		if (Difficulties != null)
			Difficulties.Save(false);
	}

	public void SaveSettings()
	{
		if (Settings != null)
			Settings.Save(false);
	}

	/// <summary>
	/// Calls the change handlers so the loaded volumes reach the mixers at once.
	/// </summary>
	public void LoadSettings()
	{
		if (Settings != null)
		{
			Settings.Load();
			onSFXVolumeChanged(Settings.SFXVolume);
			onMusicVolumeChanged(Settings.MusicVolume);
		}
	}


	#region RunTime Settings

	public AudioMixer SFX_MIXER;
	public AudioMixer MUSIC_MIXER;


	[Header("Volume curves range from 0f to 1f")]
	public AnimationCurve SFXVolumeCurviture;
	public AnimationCurve MusicVolumeCurviture;

	public void onSFXVolumeChanged(float v)
	{
		//0 to 1 float is passed
		Settings.SFXVolume = v;
		// The parameter name has to match a parameter exposed on the mixer.
		SFX_MIXER.SetFloat("sfxVolume", getSFXVolume(Settings.SFXVolume));
	}

	public void onMusicVolumeChanged(float v)
	{
		//0 to 1 float is passed
		Settings.MusicVolume = v;
		MUSIC_MIXER.SetFloat("musicVol", getMusicVolume(Settings.MusicVolume));
	}

	public void AdMute(bool b)
	{
		// -80 silences the music; the unmuted value is worked out again from the stored setting.
		if(b)
		MUSIC_MIXER.SetFloat("musicVol", -80);
		else
		MUSIC_MIXER.SetFloat("musicVol", getMusicVolume(Settings.MusicVolume));

	}

	/// <summary>
	/// Evaluates the SFX volume curve. Silencing starts just above the curve's first key.
	/// </summary>
	/// <param name="normalizedValue"></param>
	/// <returns></returns>
	float getSFXVolume(float normalizedValue)
	{
		if (SFXVolumeCurviture == null || SFXVolumeCurviture.length == 0)
		{
			Debug.LogError("No SFX volume curve!!!");
			return 0;
		}

		float silencingStart = SFXVolumeCurviture.keys[0].value + 0.05f;

		float volume = SFXVolumeCurviture.Evaluate(normalizedValue);
		if (volume <= silencingStart)
		{
			return -80;
		}
		else
		{
			return volume;
		}
	}

	/// <summary>
	/// Evaluates the music volume curve. Silencing starts just above the curve's first key.
	/// </summary>
	/// <param name="normalizedValue"></param>
	/// <returns></returns>
	float getMusicVolume(float normalizedValue)
	{
		if (MusicVolumeCurviture == null || MusicVolumeCurviture.length == 0)
		{
			Debug.LogError("No music volume curve!!!");
			return 0;
		}

		float silencingStart = MusicVolumeCurviture.keys[0].value + 0.05f;

		float volume = MusicVolumeCurviture.Evaluate(normalizedValue);
		if (volume <= silencingStart)
		{
			return -80;
		}
		else
		{
			return volume;
		}
	}
	#endregion

	#region PlayerData
	/// <summary>
	/// Holds upgradable cars and other things that need upgrade time mechanics and are cumulative of GeneralUpgrade
	///		For example trick level  upgrade might affect all tricks, because trick adds it and only it leaves it.
	/// </summary>
	public List<IGeneralUpgrade> GeneralUpgrades { get; set; }

	public List<PlayerData.Upgradable> InitUpgrades { get; set; }


	/// <summary>
	/// Walks backward so that indices stay valid even if Dispose removes the item from this list.
	/// </summary>
	void InitUpgradesClear()
	{
		for (int i = InitUpgrades.Count - 1; i >= 0; i--)
		{
			InitUpgrades[i].Dispose();
		}
		InitUpgrades.Clear();
	}

	/// <summary>
	/// Every entry is assumed to be an Upgradable, which holds because RegisterUpgrade only adds
	/// Upgradable objects.
	/// </summary>
	void GeneralUpgradesClear()
	{
		for(int i = GeneralUpgrades.Count - 1; i >= 0; i--)
		{
			(GeneralUpgrades[i] as PlayerData.Upgradable).Dispose();
		}
		GeneralUpgrades.Clear();
	}
	#endregion
	#endregion

	#region Local storage of data

	/// <summary>
	/// Retrieves player data from local user directory. If operation isn't successful (i.e, nothing to retrieve),
	///		Tries to ask the values from the connection container.
	/// </summary>
	public void LoadData(bool restoreLocalSave = false)
	{
		if (InitUpgrades == null)
		{
			InitUpgrades = new List<PlayerData.Upgradable>();
		}

		// It might be that the backup player file is corrupted OR old.
		if (restoreLocalSave) // A.K.A backup failed
		{
			InitUpgradesClear();
			GeneralUpgradesClear();
			CurrentPlayer.MaxFuel = null;
			CurrentPlayer.FillrateFuel = null;
			CurrentPlayer.PlayerCars.Clear();
			CurrentPlayer.Scores.Clear();
			CurrentPlayer.UnlockedLevels.Clear();

			CurrentPlayer.placedRotarys.Clear();
			CurrentPlayer.rotaryRewards.Clear();
			CurrentPlayer.questsPack.Clear();
			CurrentPlayer.openQuests.Clear();

			CurrentPlayer.adGroupData.Clear();

			CurrentPlayer.ActiveChallenges.Clear();
			CurrentPlayer.FinishedChallenges.Clear();
			CurrentPlayer.GetDefaultCar();
			CurrentPlayer = DefaultPlayerValues.GetDeepCopy();
			Delegator.I.TryGetCarContainer().CheckForStartingCar();
		}

		playerDataLocalLoadResult = CurrentPlayer.Load();
		if (!restoreLocalSave)
		{
			Connection.I.LocalPlayerDataLoaded();
		}
	}


	/// <summary>
	/// Server data is parsed at most once unless the first-auth flag is set. If parsing throws,
	/// loading ends with the local result and no restore. A failed request, a repeat response, or a
	/// check that does not take over all end in playerWasLoadedHelper.
	/// </summary>
	public void OnTryLoadDataFromServer(bool success, string playerData, bool wasFirstFacebookAuth = false)
	{
		askedPlayerDataFromServer = true;
		if (success)
		{
			if (wasFirstFacebookAuth || !playerDataFromServerLoaded)
			{
				playerDataFromServerLoaded = true;
				try
				{
					serverPlayer = new PlayerData();
					JsonUtility.FromJsonOverwrite(playerData, serverPlayer);
					serverPlayerString = playerData;
				}
				catch(Exception)
				{
					playerWasLoaded(playerDataLocalLoadResult);
					return;
				}
				if (TryShowServerDataLoaded())
				{
					return;
				}
			}
		}
		playerWasLoadedHelper();
	}
	
	/// <summary>
	/// A ServerOverride flag applies the server copy without asking. Otherwise it goes on only when
	/// the local copy is newer than the server stamp plus one minute (600,000,000 ticks) or has no
	/// stamp. A server copy with no stamp or no more unlocked levels returns false; example: server
	/// 8 levels, local 3 asks the player to choose.
	/// </summary>
	public bool TryShowServerDataLoaded()
	{
		if (serverPlayer != null)
		{
			if (serverPlayer.ServerOverride)
			{
				serverPlayer.ServerOverride = false;
				overridePlayerDataFromServer();
				return true;
			}
			if (CurrentPlayer.IsThisNewer(serverPlayer.GetSaveTimeStamp() + TimeSpan.FromMinutes(1).Ticks)
				|| CurrentPlayer.GetSaveTimeStamp() == 0)
			{
				if (serverPlayer.GetSaveTimeStamp() == 0) // New player
				{
					return false;
				}
				if (serverPlayer.UnlockedLevels.Count <= CurrentPlayer.UnlockedLevels.Count)
				{
					return false;
				}
				Delegator.I.TryGiveConfirm("CONFIRM_DEFAULT", "ID_SAVE_PROGRESS_CONFIRMATION", overridePlayerDataFromServer, playerWasLoadedHelper);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// FromJsonOverwrite fills the existing object, so code that holds CurrentPlayer keeps the same
	/// instance.
	/// </summary>
	void overridePlayerDataFromServer()
	{
		JsonUtility.FromJsonOverwrite(serverPlayerString, CurrentPlayer);
		playerWasLoaded(playerDataLocalLoadResult, true);
	}

	/// <summary>
	/// Reloads the local file through the restore path, then finishes loading.
	/// </summary>
	void playerWasLoadedHelper() {
		LoadData(restoreLocalSave: true);
		playerWasLoaded(playerDataLocalLoadResult);
	}

	/// <summary>
	/// Last phase when loading player data from local/server save file
	/// </summary>
	/// <param name="loadResult"></param>
	void playerWasLoaded(bool loadResult, bool serveDataWasUsed = false)
	{
		if (LevelNodeHandler.I != null)
			LevelNodeHandler.I.LoadCampaign(0);
		if (loadResult)
		{
			timeSinceLastFuelOverTime = new DateTime(CurrentPlayer.LastGasTick);
			Delegator.I.TryGetCarContainer().OnPlayerDataLoaded();
			InitUpgradesAfterLoad();
		}
		playerDataIsReadyForSave = true;

		// This is destoyed on load, set it after request.
		timeSinceLastFuelOverTime = new DateTime(CurrentPlayer.LastGasTick);
		TimeSpan ts;
		{
			System.DateTime utcNow = DataMaster.UtcNow;
			ts = utcNow.Subtract(timeSinceLastFuelOverTime);
		}
		// Example: rate 600 s and 1900 s elapsed gives gas 3; the timer moves 1800 s, leaving 100
		// s into the next interval, and fuel 8 of 10 gains clamp(3, 0, 2) = 2.
		int gas = ((int)ts.TotalSeconds / (int)CurrentPlayer.FillrateFuel);
		if (0 < gas)
		{
			timeSinceLastFuelOverTime = timeSinceLastFuelOverTime.AddSeconds(gas * (int)CurrentPlayer.FillrateFuel);
			if (CurrentPlayer.Fuel < (int)CurrentPlayer.MaxFuel)
			{
				Delegator.I.SetFuel(Mathf.Clamp(gas, 0, (int)CurrentPlayer.MaxFuel - CurrentPlayer.Fuel), true);
			}
			else
			{
				timeSinceLastFuelOverTime = DataMaster.UtcNow;
			}
		}
		LoadSettings();
		StartCoroutine(afterDataLoad());
		Delegator.I.OnPlayerDataLoaded();
	}

	/// <summary>
	/// Waits one frame before raising onPlayerLoaded, then 0.1 s more before checking popups.
	/// </summary>
	IEnumerator afterDataLoad()
	{
		yield return null;
		if (onPlayerLoaded != null)
			onPlayerLoaded(1);
		yield return new WaitForSeconds(.1f);
		DataMaster.I.CheckForCustomPopups();
	}

	#region Upgrade init functions
	/// <summary>
	/// Returns null when no upgrade has that ID.
	/// </summary>
	public IGeneralUpgrade GetGeneralUpgrade(string id)
	{
		return GeneralUpgrades.Find(o => o.GetObjectID() == id);
	}

	/// <summary>
	/// Upgrades are keyed by object ID, so a new object with an existing ID replaces the old entry;
	/// a null or empty ID is never stored. The general list takes only IGeneralUpgrade objects
	/// while the singleton exists, and skips those whose special condition holds.
	/// </summary>
	public void RegisterUpgrade(PlayerData.Upgradable upg)
	{
		if (InitUpgrades == null)
		{
			InitUpgrades = new List<PlayerData.Upgradable>();
		}
		if (upg.GetObjectID() != string.Empty && upg.GetObjectID() != null)
		{
			int i = InitUpgrades.FindIndex(o => o.GetObjectID() == upg.GetObjectID());
			if (i < 0)
			{
				InitUpgrades.Add(upg);
			}
			else
			{
				InitUpgrades[i] = upg;
			}
		}
		if (GeneralUpgrades == null)
		{
			GeneralUpgrades = new List<IGeneralUpgrade>();
		}
		if( upg is IGeneralUpgrade && I)
		{
			if (upg is ISpecialCondition && (upg as ISpecialCondition).SpecialCondition())
			{
				return;
			}
			if (upg.GetObjectID() != string.Empty && upg.GetObjectID() != null)
			{
				int i = GeneralUpgrades.FindIndex(o => o.GetObjectID() == upg.GetObjectID());
				if (i < 0)
				{
					GeneralUpgrades.Add(upg as IGeneralUpgrade);
				}
				else
				{
					GeneralUpgrades[i] = upg as IGeneralUpgrade;
				}
			}
		}
	}

	/// <summary>
	/// Removes by reference rather than ID; an upgrade whose special condition holds stays in
	/// GeneralUpgrades.
	/// </summary>
	public void UnregisterUpgrade(PlayerData.Upgradable upg)
	{
		if (InitUpgrades == null)
		{
			return;
		}
		InitUpgrades.Remove(upg);
		if(upg is IGeneralUpgrade && GeneralUpgrades != null)
		{
			if (upg is ISpecialCondition && (upg as ISpecialCondition).SpecialCondition())
			{
				return;
			}

			GeneralUpgrades.Remove(upg as IGeneralUpgrade);
		}
	}

	public void InitUpgradesAfterLoad()
	{
		StartCoroutine(initUpgradesAfterLoad());
	}

	/// <summary>
	/// Waits two frames before scanning, so only upgrades registered by then are resumed. Each one
	/// still upgrading is hooked to UpdateUpgrades and checked at once.
	/// </summary>
	IEnumerator initUpgradesAfterLoad()
	{
		yield return null;
		yield return null;
		foreach (PlayerData.Upgradable i in InitUpgrades)
		{
			if (i.IsUpgrading())
			{
				Delegator.I.UpdateUpgrades += i.CheckProgress;
				i.CheckProgress();
			}
		}
	}
	#endregion

	/// <summary>
	/// Pausing asks for a save with upload. Resuming refetches challenges only when no
	/// single-player manager exists and the player has at least one Gear.
	/// </summary>
	public void OnApplicationPause(bool status)
	{
		if (status)
		{
			SavePlayer(true);
		}
		else if (null == singlePlayerChallenges && 0 < CurrentPlayer.Gears)
			TryGetChallenges();
	}

	/// <summary>
	/// Only the Minutes and Seconds parts are shown. Example: a 600 s interval that started 130 s
	/// ago gives 7 and 50.
	/// </summary>
	public string TimeTillNewGas()
	{
		var timespan = timeSinceLastFuelOverTime.AddSeconds((int)CurrentPlayer.FillrateFuel).Subtract(UtcNow);
		return string.Format(Translation.Translate(MMSS), timespan.Minutes, timespan.Seconds);
	}

	#endregion

	#region High Scoring
	public void AdForRaceWatched()
	{
		adWatched = true;
		Delegator.I.StartRaceAfterAd();
		Game.I.SetPause(false);
	}
	/// <summary>
	/// The value is a change, not a total; example: fuel 2 with -5 gives 0, because the result is
	/// clamped at zero.
	/// </summary>
	public void SetFuel(int value)
	{
		CurrentPlayer.Fuel = Mathf.Clamp(CurrentPlayer.Fuel + value, 0, int.MaxValue);
		SavePlayer();
	}

	/// <summary>
	/// Nothing is recorded until the additional objectives are done; it only saves. Example:
	/// PlacementToQualify 3 needs 1 star, and 1 needs 3 stars. Records are updated whether or not
	/// new levels unlock.
	/// </summary>
	public void SetProgress(int level, int stars, int score = 0)
	{
		if (!AdditionalObjectives.IsCompleted)
		{
			SavePlayer();
			return;
		}
		if (!CurrentCampaign.CurrentNode || CurrentCampaign.CurrentNode.UnlockLevels == null)
			return;

		if (stars >= (4 - PlacementToQualify(level)) && AdditionalObjectives.IsCompleted)
		{
			RemoveLastUnlocks(level);
			foreach (int i in CurrentCampaign.CurrentNode.UnlockLevels)
			{
				UnlockLevel(i);
			}
		}
		UpdateRecords(stars, score, level, CurrentCampaign.ID);
		SavePlayer();
	}

	/// <summary>
	/// Throws when no difficulty data is loaded.
	/// </summary>
	public int GetReward(int placement)
	{
		if (Difficulties != null)
		{
			return Difficulties.GetReward(placement);
		}
		throw new Exception("Son.. I'm dissapoint.");
	}

	#region Sub Game Data
	/// <summary>
	/// Uses the current node's level and falls back to 3 when no difficulty entry exists for it.
	/// </summary>
	public int GetFuelCost()
	{
		int level = I.CurrentCampaign.CurrentNode.LevelNumber;
		if (Difficulties.Difficulties.Exists(o => o.GetLevelID == level))
		{
			return Difficulties.Difficulties.Find(o => o.GetLevelID == level).FuelCost;
		}
		return 3;
	}

	public int PlacementToQualify()
	{
		int level = I.CurrentCampaign.CurrentNode.LevelNumber;
		if (Difficulties.Difficulties.Exists(o => o.GetLevelID == level))
		{
			return Difficulties.Difficulties.Find(o => o.GetLevelID == level).PlacementToQualify;
		}
		return 3;
	}

	/// <summary>
	/// Same lookup and fallback of 3 as the parameterless overload, for a given level.
	/// </summary>
	public int PlacementToQualify(int level)
	{
		if (Difficulties.Difficulties.Exists(o => o.GetLevelID == level))
		{
			return Difficulties.Difficulties.Find(o => o.GetLevelID == level).PlacementToQualify;
		}
		return 3;
	}


	public int LastStarsBeforeResult
	{
		get;
		set;
	}
	/// <summary>
	/// Trophies are given only for stars above the old record. Example: an old record of 1 star and
	/// a new result of 3 gives 2 trophies. Stars and score improve separately, and a first result
	/// gives all its stars.
	/// </summary>
	public void UpdateRecords(int stars, int score, int level, string campaign)
	{
		PlayerData.PlayerLevelScore s = CurrentPlayer.Scores.Find(o => o.LevelNumber == level && o.CampaignID == campaign);
		LastStarsBeforeResult = 0;
		if (s != null)
		{
			LastStarsBeforeResult = s.Stars;
			if (s.Stars < stars)
			{
				int starDif = stars - s.Stars;
				Debug.Log("Trophies earned: " + starDif);
				AddTrophies(starDif);
				s.Stars = stars;
			}
			if (s.HighScore < score)
			{
				s.HighScore = score;
			}
		}
		else
		{
			CurrentPlayer.Scores.Add(new PlayerData.PlayerLevelScore(campaign, level, stars, score));
			AddTrophies(stars);
		}
	}

	/// <summary>
	/// Only raises the trophy count toward the given total; it never lowers it.
	/// </summary>
	public void DebugTrophies(int total)
	{
		int starDif = total - CurrentPlayer.Trophies;
		if(0 < starDif)
		AddTrophies(starDif);
	}

	/// <summary>
	/// Only a positive count is added to UnEarnedtrophies and queued as an unlock, yet the trophy
	/// total changes for any value. The car check uses the requirement of Cars at index
	/// PlayerCars.Count - 1, so at least one owned car is required. The trick check runs whenever
	/// the car container exists.
	/// </summary>
	public void AddTrophies(int stars)
	{
		if (0 < stars)
		{
			UnEarnedtrophies += stars;
			UnlockManager.I.NewUnlock(new PlayerData.StarsEarned(GetCurrentLevel()), true, 0);
		}

		CurrentPlayer.Trophies += stars;
		if (Delegator.I.TryGetCarContainer())
		{
			if (CurrentPlayer.Trophies >= Delegator.I.TryGetCarContainer().Cars[CurrentPlayer.PlayerCars.Count - 1].GetTrophiesToUnlock())
			{
				if (Delegator.I.TryGetCarContainer().CheckForUnlock(CurrentPlayer.Trophies, stars))
				{
					Debug.Log("New car(s) unlocked");
				}
			}
			if (Delegator.I.TryGetTrickDataContainer().CheckForUnlocks(CurrentPlayer.Trophies, stars))
			{
				Debug.Log("New trick(s) unlocked");
			}
		}
		else
		{
			Debug.LogError("Car Container null...");
		}
	}

	/// <summary>
	/// Find conatainers for asset type.
	/// </summary>
	/// <param name="objectID">"p04a" or "tr1"</param>
	/// <returns></returns>
	public bool ForceUnlockByID(string objectID)
	{
		if (Delegator.I.TryGetCarContainer())
		{
			Car car = Delegator.I.TryGetCarContainer().GetCar(objectID);
			if (car != null)
			{
				UnlockCar(car, false);
				return true;
			}
		}
		if (Delegator.I.TryGetTrickDataContainer())
		{
			CheapTrick trick = Delegator.I.TryGetTrickDataContainer().FindTrick(objectID);
			if (trick != null)
			{
				UnlockTrick(trick);
				return true;
			}
		}
		return false;
	}
	
	public int GetTrueTrophies()
	{
		return CurrentPlayer.Trophies;
	}

	int unEarnedtrophies;

	/// <summary>
	/// A negative value is routed back through this setter as 0, so listeners hear two change
	/// events: set -3 first fires for 0, then fires again.
	/// </summary>
	public int UnEarnedtrophies
	{
		get { return unEarnedtrophies; }
		set
		{
			if (value < 0)
			{
				UnEarnedtrophies = 0;
			}
			else
			{
				unEarnedtrophies = value;
			}
			Delegator.I.OnEarnedTrophiesChanged();
		}
	}

	/// <summary>
	/// Used for Challenges to determine if the level can't be done.
	/// </summary>
	/// <returns></returns>
	public int GetFakeTrophies()
	{
		return CurrentPlayer.Trophies - UnEarnedtrophies;
	}

	/// <summary>
	/// An already owned ID is ignored. A normal unlock is announced with the car's priority. A
	/// forced unlock gets no announcement, but is marked bought and selected.
	/// </summary>
	public void UnlockCar(Car c, bool forced = false)
	{
		if (!CurrentPlayer.PlayerCars.Exists(o => o.ObjectID == c.Data.ID))
		{
			if (!forced) UnlockManager.I.NewUnlock(c, true, c.Data.UnlockPriority);
			CurrentPlayer.PlayerCars.Add(c.Data);
			if (forced)
			{
				PlayerData.OwnedCar car = CurrentPlayer.PlayerCars.Find(o => o.ObjectID == c.Data.ID);
				if (car)
					car.AddState(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT);
				CurrentPlayer.SelectedCarID = c.Data.ID;
			}
			QuestMessages.I.UnlockedThing();
		}
	}

	/// <summary>
	/// Does nothing when a trick with that ID is already owned.
	/// </summary>
	public void UnlockTrick(CheapTrick ct)
	{
		if (!CurrentPlayer.OwnedTricks.Exists(o => ct.TrickID == o.ObjectID))
		{
			UnlockManager.I.NewUnlock(ct);
			CurrentPlayer.OwnedTricks.Add(ct);
			QuestMessages.I.UnlockedThing();
		}
	}

	/// <summary>
	/// Counts upgrades in the UPGRADING state and compares them with the player's limit on parallel
	/// upgrades.
	/// </summary>
	public bool HasFreeMechanics()
	{
		return GetUpgradeProcesses() < CurrentPlayer.MaxSimulateniousUpgrades;
	}

	public int GetUpgradeProcesses()
	{
		return InitUpgrades.FindAll(o => o.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING)).Count;
	}

	/// <summary>
	/// Matches by level number only, not campaign, so the first score with that number is used.
	/// </summary>
	public int GetStars(int level)
	{
		if (CurrentPlayer != null && CurrentPlayer.Scores != null)
		{
			PlayerData.PlayerLevelScore s = CurrentPlayer.Scores.Find(o => o.LevelNumber == level);
			if (s != null)
				return s.Stars;
			else
				return 0;
		}
		else
			return 0;
	}

	/// <summary>
	/// Same level-number-only match as GetStars, returning the high score or 0.
	/// </summary>
	public int GetPersonalBest(int level)
	{
		if (CurrentPlayer != null && CurrentPlayer.Scores != null)
		{
			PlayerData.PlayerLevelScore s = CurrentPlayer.Scores.Find(o => o.LevelNumber == level);
			if (s != null)
				return s.HighScore;
			else
				return 0;
		}
		else
			return 0;
	}

	#endregion
	#endregion
	#region Loadout/File data management

	public bool HasCheapTrick(string id)
	{
		return CurrentPlayer.OwnedTricks.Exists(o => o.ObjectID == id);
	}

	/// <summary>
	/// Example: MaxLoadout 3 with tricks in slots 0 and 2 returns true.
	/// </summary>
	public bool HasFreeLoadoutSlots()
	{
		//Be advised: public int MaxLoadout
		for (int i = 0; i < Delegator.I.TryGetTrickDataContainer().MaxLoadout; ++i)
		{
			if (!CurrentPlayer.OwnedTricks.Exists(o => o.LoadoutSlot == i))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// For the same case it returns 1; it returns -1 when every slot is taken.
	/// </summary>
	public int GetNextFreeLoadoutSlot()
	{
		int value = -1;
		//Be advised: public int MaxLoadout
		for (int i = 0; i < Delegator.I.TryGetTrickDataContainer().MaxLoadout; ++i)
		{
			if (!CurrentPlayer.OwnedTricks.Exists(o => o.LoadoutSlot == i))
			{
				value = i;
				break;
			}	
		}
		return value;
	}

	/// <summary>
	/// An unknown ID logs an error and returns 0; a missing player throws.
	/// </summary>
	public int GetTrickCount(string id)
	{
		if (CurrentPlayer != null)
		{
			PlayerData.OwnedTrick t = CurrentPlayer.OwnedTricks.Find(o => o.ObjectID == id);
			if (t != null)
			{

				return t.Amount;
			}
			else
			{
				Debug.LogError("Trick was null @ " + id);
				return 0;
			}
		}
		else
		{
			throw new Exception("CurrentPlayer is null");
		}
	}

	/// <summary>
	/// Adds the amount, which may be negative, to the current count through ChangeValue; no limit
	/// is applied here.
	/// </summary>
	public void ChangeTrickCount(string id, int amount = 1)
	{
		if (CurrentPlayer != null)
		{
			PlayerData.OwnedTrick t = CurrentPlayer.OwnedTricks.Find(o => o.ObjectID == id);
			if (t != null)
			{
				t.ChangeValue(t.Amount + amount);
			}
			else
			{
				Debug.LogError("Trick was null @ " + id);
			}
		}
		else
		{
			throw new Exception("CurrentPlayer is null");
		}
	}

	public PlayerData.OwnedTrick GetOwnedTrickData(string id)
	{
		if (CurrentPlayer == null) return null;
		return CurrentPlayer.OwnedTricks.Find(o => o.ObjectID == id);
	}

	public CheapTrick GetCheapTrickData(string id)
	{
		return Delegator.I.TryGetTrickDataContainer().FindTrick(id);
	}

	/// <summary>
	/// Like GetTrickCount but silent: an unknown ID just gives 0.
	/// </summary>
	public int CheapTrickAmount(string id)
	{
		var trick = CurrentPlayer.OwnedTricks.Find(o => o.ObjectID == id);
		if (trick != null)
			return trick.Amount;
		return 0;
	}

	/// <summary>
	/// Matches on GetObjectID() instead of the ObjectID field used by the other lookups.
	/// </summary>
	public PlayerData.OwnedTrick GetOwnedTrick(string id)
	{
		return CurrentPlayer.OwnedTricks.Find(o => o.GetObjectID() == id);
	}

	public int CheapTrickCost(string id)
	{
		return Delegator.I.TryGetTrickDataContainer().GetCost(id);
	}
	public string GetTrickName(string id)
	{
		return Delegator.I.TryGetTrickDataContainer().GetName(id);
	}
	public string GetTrickDescription(string id)
	{
		return Delegator.I.TryGetTrickDataContainer().GetDescription(id);
	}
	public int GetTrickMaxAmount(string id)
	{
		return Delegator.I.TryGetTrickDataContainer().GetMaxAmount(id);
	}

	#endregion
	#region Race
	/// <summary>
	/// When the selected car is not owned, falls back to the last owned car; this needs at least
	/// one owned car.
	/// </summary>
	public int GetCarPerformance()
	{
		var p = I.CurrentPlayer.PlayerCars.Find(o => o.ObjectID == I.CurrentPlayer.SelectedCarID);
		if (p == null)
		{
			p = I.CurrentPlayer.PlayerCars[I.CurrentPlayer.PlayerCars.Count - 1];
		}
		if (p == null)
		{
			Debug.LogError("Fuck this, I like turtles.");
			return 0;
		}
		return p.CarPerformance;
	}

	public int GetCarPerformance(string id)
	{
		var p = I.CurrentPlayer.PlayerCars.Find(o => o.ObjectID == id);
		if (p != null)
		{			
			return p.CarPerformance;
		}
		return 0;
	}
	#endregion

	/// <summary>
	/// Reloads the current campaign node or the selected challenge; in other modes it does nothing,
	/// and it always returns true.
	/// </summary>
	public bool RestartLevel()
	{
		if (Game.I.GameMode == GAMEMODE.CAMPAIGN)
		{
			Game.I.LoadLevel(CurrentCampaign.CurrentNode);
		}
		else if (Game.I.GameMode == GAMEMODE.CHALLENGE)
		{
			Game.I.LoadChallenge(I.SelectedChallenge, () => { UIHelper.LoadChallengeRivalList(I.SelectedChallenge); });
		}
		return true;
	}

	/// <summary>
	/// When progress is blocked, shows the locked popup and returns false; otherwise it loads the
	/// node's default next level.
	/// </summary>
	public bool LoadNextLevel()
	{
		if (!Delegator.I.CheckProgress())
		{
			Delegator.I.TryGivePopup("POPUP_INFO", Translation.I.GetTranslation(LevelLockedPopup), null, string.Empty);
			return false;
		}
		NodeData n = CurrentCampaign.FindNode(CurrentCampaign.CurrentNode.GetDefaultNextLevel());
		Game.I.LoadLevel(n);
		return true;
	}

	/// <summary>
	/// Returns -1 when there is no campaign or no current node.
	/// </summary>
	public int GetCurrentLevel()
	{
		if (CurrentCampaign != null && CurrentCampaign.CurrentNode)
		{
			return CurrentCampaign.CurrentNode.LevelNumber;
		}
		return -1;
	}

	#region difficulty

	//View, Game - GetSubData
	public Difficulty GetDifficulty(int levelnumber)
	{
		if (Difficulties != null)
		{
			return Difficulties.Difficulties.Find(o => o.GetLevelID == levelnumber);
		}

		Debug.LogWarning("Level difficulty data was null.");
		return null;
	}
	#endregion

	#region Level Data

	/// <summary>
	/// Static so that the static GetLevelData, which is handed to Delegator, can return it.
	/// </summary>
	static BaseLevelData loadedLevelData { get; set; }
	//View, Game - GetSubData
	public bool LevelHasData(int i)
	{
		return (CurrentCampaign.StoredLevelData.Exists(o => o.LevelNumber == i)
			&& !String.IsNullOrEmpty(CurrentCampaign.StoredLevelData.Find(o => o.LevelNumber == i).JSON));
	}

	/// <summary>
	/// Resetting to null first means a level without data clears the previous data and the
	/// Delegator hook. The map type's enum value needs a FileName attribute, because a missing one
	/// makes GetEnumAttribute return null before .Type is read.
	/// </summary>
	public void LoadCurrentLevelData()
	{
		loadedLevelData = null;
		if (LevelHasData(CurrentCampaign.CurrentNode.LevelNumber))
		{
			loadedLevelData = CurrentCampaign.StoredLevelData.Find(o => o.LevelNumber == CurrentCampaign.CurrentNode.LevelNumber)
				.OverWriteData(GetEnumAttribute<FileName>(CurrentCampaign.CurrentNode.MapType).Type);
		}
		if (loadedLevelData != null)
		{
			loadedLevelData.LoadReferences();
			Delegator.I.OnLoadLevelData = GetLevelData;
		}
		else
		{
			Delegator.I.OnLoadLevelData = null;
		}
	}

	public static BaseLevelData GetLevelData()
	{
		return loadedLevelData;
	}
	#endregion
	#region Gas

	/// <summary>
	/// Uses the level's fuel cost, or 3 when it has no difficulty entry; fuel is read through
	/// Delegator.
	/// </summary>
	public bool CheckGasForLevel(int level)
	{
		if (I.GetDifficulty(level) != null)
		{
			return CheckGasAmount(I.GetDifficulty(level).FuelCost);
		}
		else
		{
			return Delegator.I.GetFuel() >= 3;
		}
	}

	/// <summary>
	/// Checks if there is at least the given amount of gas
	/// </summary>
	/// <returns></returns>
	public bool CheckGasAmount(int amount)
	{
		return Delegator.I.GetFuel() >= amount;
	}
	#endregion

	#region Car Stuff
	//View, Game - GetSubData (modified CarHasBeenBought)
	public bool CarHasBeenBought(string id)
	{
		PlayerData.OwnedCar p = CurrentPlayer.PlayerCars.Find(o => o.ObjectID == id);

		if (p == null) return false;

		return p.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT);
	}


	#endregion

	#region Level Progress

	/// <summary>
	/// Returns null when the current node unlocks no levels.
	/// </summary>
	public NodeData GetNextNode()
	{
		if (0 < CurrentCampaign.CurrentNode.UnlockLevels.Count)
		{
			return CurrentCampaign.FindNode(CurrentCampaign.CurrentNode.GetDefaultNextLevel());
		}
		return null;
	}

	// View, Game, GetSubData
	public bool IsNextLevelUnlocked()
	{
		if (0 < CurrentCampaign.CurrentNode.UnlockLevels.Count)
		{
			var nd = CurrentCampaign.FindNode(CurrentCampaign.CurrentNode.GetDefaultNextLevel());
			return (CurrentPlayer.UnlockedLevels.Exists(o => o.LevelNumber == nd.LevelNumber && CurrentCampaign.ID == o.CampaignID));
		}
		return false;
	}
	//View Only?
	public bool IsLevelUnlocked(int level)
	{
		if (CurrentCampaign == null)
		{
			Debug.LogWarning("Campaing was null!");
			return false;
		}
		return (CurrentPlayer.UnlockedLevels == null || CurrentCampaign == null || (CurrentPlayer.UnlockedLevels.Exists(o => o.LevelNumber == level && o.CampaignID == CurrentCampaign.ID)));
	}

	/// <summary>
	/// Challenge unlocks found here are announced, except timed track challenges, which
	/// CheckForCustomPopups announces on the map. The prerequisite check below runs even when the
	/// level was already unlocked.
	/// </summary>
	public void UnlockLevel(int level)
	{
		if (CurrentPlayer.UnlockedLevels == null)
		{
			CurrentPlayer.UnlockedLevels = new List<PlayerData.LevelUnlock>();
		}

		if (CurrentPlayer.UnlockedLevels != null && !CurrentPlayer.UnlockedLevels.Exists(o => o.LevelNumber == level && o.CampaignID == CurrentCampaign.ID))
		{
			PlayerData.LevelUnlock ul = new PlayerData.LevelUnlock(CurrentCampaign.ID, level, true, false);
			CurrentPlayer.UnlockedLevels.Add(ul);
			UnlockManager.I.NewUnlock(ul);

			List<ChallengeUnlock> challs;
			if (challengeManager.CheckForNewUnlocks(level, out challs))
			{
				foreach (var i in challs)
				{
					if (!(i.Challenge is ChalTrackTorTimed))
						UnlockManager.I.NewUnlock(i);
				}
			}
			if (SpinnerTarget.I != null)
				SpinnerTarget.I.InitUnlocker();
		}
		if (challengeManager.UnlockPreRequestMet(level))
			SetChallengeActivity(true);
	}

	/// <summary>
	/// Removes all LastUnlocks from unlocked levels.
	/// </summary>
	/// <param name="level"></param>
	public void RemoveLastUnlocks(int level)
	{
		if (CurrentPlayer.UnlockedLevels == null)
		{
			CurrentPlayer.UnlockedLevels = new List<PlayerData.LevelUnlock>();
		}

		CurrentPlayer.UnlockedLevels.ForEach(o => { if (o.LevelNumber <= level) o.LastUnlock = false; });
	}

	public bool IsLastUnlock(int level)
	{
		return CurrentPlayer.UnlockedLevels != null && (CurrentPlayer.UnlockedLevels.Exists(o => o.LevelNumber == level && o.CampaignID == CurrentCampaign.ID) && CurrentPlayer.UnlockedLevels.Find(o => o.LevelNumber == level && o.CampaignID == CurrentCampaign.ID).LastUnlock);
	}

	/// <summary>
	/// Builds fresh unlock records for display; they are not added to the player's data.
	/// </summary>
	public PlayerData.LevelUnlock[] GetNextLevels()
	{
		if (0 < CurrentCampaign.CurrentNode.UnlockLevels.Count)
		{
			PlayerData.LevelUnlock[] ul = new PlayerData.LevelUnlock[CurrentCampaign.CurrentNode.UnlockLevels.Count];

			for (int i = 0; i < CurrentCampaign.CurrentNode.UnlockLevels.Count; i++)
			{
				ul[i] = new PlayerData.LevelUnlock(CurrentCampaign.ID, CurrentCampaign.CurrentNode.UnlockLevels[i], true, false);
			}
			
			return ul;
		}
		return null;
	}
	#endregion
	#region Utility
	/// <summary>
	/// Adds at most one fuel per frame, so after a long gap the refill catches up one interval per
	/// frame. When the tank is full, the interval restarts at the current time.
	/// </summary>
	IEnumerator TimeKeeper()
	{
		while (true)
		{
			if (timeSinceLastFuelOverTime.AddSeconds((int)CurrentPlayer.FillrateFuel) < UtcNow)
			{
				timeSinceLastFuelOverTime = timeSinceLastFuelOverTime.AddSeconds((int)CurrentPlayer.FillrateFuel);
				if (CurrentPlayer.Fuel < (int)CurrentPlayer.MaxFuel)
				{
					Delegator.I.SetFuel(1, true);
				}
				else
				{
					timeSinceLastFuelOverTime = DataMaster.UtcNow;
				}
			}
			yield return null;
		}
	}
	public void PlayerProgressResetConfirm()
	{
		Delegator.I.TryGiveConfirm("CONFIRM_DEFAULT", "Are you sure you want to reset all progress?", ResetPlayerProgress, null);
	}

	/// <summary>
	/// Mathf.RoundToInt rounds half to even, so 2.5 gives level 2.
	/// </summary>
	public void UnlockNextHACK(float level)
	{
		RemoveLastUnlocks(Mathf.RoundToInt(level));
		UnlockLevel(Mathf.RoundToInt(level));
		LevelNodeHandler.I.RefreshNodes();
	}

	/// <summary>
	/// The parameterless form is the one PlayerProgressResetConfirm passes as the confirm callback.
	/// </summary>
	public void ResetPlayerProgress()
	{
		ResetPlayerProgress(false);
	}

	/// <summary>
	/// Lists are cleared without Dispose, unlike the restore path in LoadData. Cars are rebuilt
	/// from the default trophy count and the starting car is selected, and the reset ends with a
	/// save request.
	/// </summary>
	public void ResetPlayerProgress(bool softReset = false)
	{
		InitUpgrades.Clear();
		GeneralUpgrades.Clear();
		CurrentPlayer = DefaultPlayerValues.GetDeepCopy();
		timeSinceLastFuelOverTime = new DateTime(CurrentPlayer.LastGasTick);
		if (singlePlayerChallenges)
		{
			singlePlayerChallenges.ChallengeIndexers = new List<ChallengeManager.ActiveChallengeIndexer>();
			singlePlayerChallenges.FinishedChallengeIndexers = new List<ChallengeManager.ActiveChallengeIndexer>();
		}

		if (LevelNodeHandler.I)
		{
			LevelNodeHandler.I.Reset();
			LevelNodeHandler.I.RefreshNodes();
		}
		if (SpinnerTarget.I)
		{
			SpinnerTarget.I.ResetData();
		}

		if (Delegator.I.TryGetCarContainer())
		{
			CurrentPlayer.PlayerCars = Delegator.I.TryGetCarContainer().GetAllUnlocks(CurrentPlayer.Trophies);
			CurrentPlayer.SelectedCarID = Delegator.I.TryGetCarContainer().StartingCarID;
		}
		if (Delegator.I.TryGetTrickDataContainer())
		{
			Delegator.I.TryGetTrickDataContainer().CheapTrickInit(CurrentPlayer.Trophies);
		}
		else
		{
			if (String.IsNullOrEmpty(CurrentPlayer.SelectedCarID))
				Debug.LogError("Starting car is null or empty and no cars unlocked.. Prease fix it");
		}

		MyAnalytics.GameAnalytics.I.ResetData();
		SavePlayer();
    }

	public bool IsTitleOpen()
	{
		if (!TitleScreen)
		{
			return false;
		}
		return TitleScreen.activeInHierarchy;
	}
    #endregion

	#region Asset introduction, management and accessing
	/// <summary>
	/// Looks up the enum field with the value's name and returns the first attribute of type T, or
	/// default(T) when there is none.
	/// </summary>
	public static T GetEnumAttribute<T>(System.Enum t)
	{
		object[] atts = t.GetType().GetField(t.ToString()).GetCustomAttributes(typeof(T), false);
		for (int i = 0; i < atts.Length; ++i)
		{
			if (0 < atts.Length)
			{
				T c = (T)atts[i];
				if (c != null)
				{
					return c;
				}
			}
		}
		return default(T);
	}

	/// <summary>
	/// Scans every LevelScenes value and returns the first whose SceneName matches.
	/// </summary>
	public static LevelScenes GetSceneEnumBySceneName(string level)
	{
		Array values = Enum.GetValues(typeof(LevelScenes));
		foreach (object value in values)
		{
			object[] attr = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(SceneName), false);
			for (int i = 0; i < attr.Length; ++i)
			{
				if (0 < attr.Length)
				{
					SceneName c = (SceneName)attr[i];
					if (c != null && c.GetName() == level)
					{
						return (LevelScenes)(value);
					}
				}
			}
        }
		// Default means RaceLevel
		return LevelScenes.RaceLevel;
    }

	/// <summary>
	/// The new scene loads additively before the old active scene is unloaded; ActiveScene is
	/// updated later in OnSceneLoaded. The enum value needs a SceneName attribute. Always returns
	/// true.
	/// </summary>
	public bool LoadLevelScene(LevelScenes lScene)
	{
		IsLoading = true;
		SceneName sn = GetEnumAttribute<SceneName>(lScene);
		Delegator.I.ChangingScene();
		Delegator.I.BeforeLevelChange();
		SceneManager.LoadScene(sn.GetName(), LoadSceneMode.Additive);
		if (ActiveScene.IsValid())
			SceneManager.UnloadScene(ActiveScene);
		return true;
	}

	public bool LoadLastScene()
	{
		if (String.IsNullOrEmpty(LastScene))
		{
			return false;
		}
		IsLoading = true;
		// The name is copied first because unloading the active scene runs OnSceneUnloaded, which
		// can change LastScene.
		string old = string.Copy(LastScene);
		Delegator.I.ChangingScene();
		
		// In challenge mode the selected challenge is reloaded instead of the stored scene.
		if (Game.I.GameMode == GAMEMODE.CHALLENGE && I.SelectedChallenge)
		{
			Game.I.LoadChallenge(I.SelectedChallenge, () => { UIHelper.LoadChallengeRivalList(I.SelectedChallenge); });
		}
		else
		{
			SceneManager.LoadScene(LastScene, LoadSceneMode.Additive);
		}
		if (ActiveScene.IsValid())
			SceneManager.UnloadScene(ActiveScene);
		if (TutorialManager.I.IsTutorialLevelOver()
			&& Game.I.state == GameStates.Garage
			&& old != "MapScene")
		{
			TutorialManager.I.NewLevelLoaded(CurrentLevel);
		}
		return true;
	}

	/// <summary>
	/// Runs for every loaded scene, additive ones included, so the latest loaded scene becomes
	/// ActiveScene and sets the level type.
	/// </summary>
	public void OnSceneLoaded(Scene s, LoadSceneMode mode)
	{
		IsLoading = true;
		Delegator.I.OnSceneLoaded(s);
		ActiveScene = s;
		currentLevelType = DataMaster.GetSceneEnumBySceneName(s.name);
		
		StartCoroutine(SetActiveScene(s));
	}

	/// <summary>
	/// Stores the unloaded scene's name as LastScene, then frees unused assets.
	/// </summary>
	public void OnSceneUnloaded(Scene s)
	{
		Delegator.I.OnSceneUnloaded(s);
		if (LastScene == null && s.isLoaded == false)
		{
			LastScene = s.name;
		}
		else if (s.isLoaded == false && LastScene != s.name)
		{
			LastScene = s.name;
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Waits at most one frame for the scene to finish loading. During the tutorial campaign with
	/// only one level unlocked it waits 2.7 s instead of 0.2 s. It then holds the loading screen
	/// until player data is ready or the server was asked.
	/// </summary>
	IEnumerator SetActiveScene(Scene s)
	{
		if (s.isLoaded == false && s.IsValid())
		{
			yield return null;
		}
		if (s.isLoaded == true && s.IsValid())
		{
			SceneManager.SetActiveScene(s);
			Delegator.I.OnSceneSetActive(s);
		}
		if (TutorialManager.I && TutorialManager.I.TutorialCampaignID == I.CurrentCampaign.ID && I.CurrentPlayer.UnlockedLevels.Count == 1)
		{
			yield return new WaitForSeconds(2.7f);
		}
		else
		{
			yield return new WaitForSeconds(0.2f);
		}
		while (!playerDataIsReadyForSave && !askedPlayerDataFromServer)
		{
			yield return null;
		}
		IsLoading = false;
	}

	/// <summary>
	/// Announces a timed track challenge once, on the map scene of the tutorial campaign, after two
	/// levels are unlocked. The rating request is sent at most once per ShowRating setting, and
	/// only while the tutorial is not blocking.
	/// </summary>
	public void CheckForCustomPopups()
	{
		if (TutorialManager.I && ActiveScene.name == "MapScene" && TutorialManager.I.TutorialCampaignID == I.CurrentCampaign.ID &&
			!TutorialManager.I.CheckTutorialSpecialEvent(TutorialEvent.TrackTorUnlockShown) && 2 <= CurrentPlayer.UnlockedLevels.Count && Challenges != null)
		{
			foreach (Challenge c in Challenges)
			{
				if (c != null && c is ChalTrackTorTimed && !TutorialManager.I.CheckTutorialSpecialEvent(TutorialEvent.TrackTorUnlockShown))
				{
					ChallengeUnlock cu = new ChallengeUnlock();
					cu.Challenge = c;
					cu.State = ChallengeUnlock.CHALLENGE_UNLOCK.READY;
					UnlockManager.I.NewUnlock(cu);
					TutorialManager.I.SetTutorialSpecialEvent(TutorialEvent.TrackTorUnlockShown);
				}
			}
		}

		if (ShowRating && !TutorialManager.I.TutorialIsBlocking)
		{
			ShowRating = false;
			Connection.I.RatingRequest();
		}
	}
	#endregion

	#region Application events and other specifics that might require their own partial classes (if we ever get that high.)

	/// <summary>
	/// Set to false on quit.
	/// </summary>
	public static bool AppRunning = true;

	public void OnApplicationQuit()
	{
		AppRunning = false;
	}

	/// <summary>
	/// Uses the largest non-zero unit; shortening only affects the day and hour forms. Example: 1 d
	/// 2 h 3 m 4 s with shortening gives DDHH filled with 1 and 2, and 45 s gives SS.
	/// </summary>
	public string TimeSpanToText(TimeSpan ts, bool shortenedToTwoLargest = false)
	{
		if (ts.Days != 0)
		{
			if(shortenedToTwoLargest)
			{
				return string.Format(Translation.Translate(DDHH), ts.Days, ts.Hours);
			}
			return string.Format(Translation.Translate(DDHHMMSS), ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
		}
		if (ts.Hours != 0)
		{
			if (shortenedToTwoLargest)
			{
				return string.Format(Translation.Translate(HHMM), ts.Hours, ts.Minutes);
			}
			return string.Format(Translation.Translate(HHMMSS), ts.Hours, ts.Minutes, ts.Seconds);
		}
		if (ts.Minutes != 0)
		{
			return string.Format(Translation.Translate(MMSS), ts.Minutes, ts.Seconds);
		}
		return string.Format(Translation.Translate(SS), ts.Seconds);
	}
	#endregion
}
