/*
 * Singleton MonoBehaviour that runs the game's flow: loading a challenge, a campaign level or the
 * world map, starting play, pausing, draining attribute values each frame and handling game over.
 * Each state change is written to state and then announced through Delegator.I.GameStateChanged. A
 * load method sets loadState first. LoadingDone, called from elsewhere once a scene is ready,
 * reads loadState to choose between the main menu and a level start. SetGo then sets gogo, which
 * turns on the per-frame drain in Update. GameOver clears gogo again and, for a positive delay,
 * schedules the result screen through waitForResult.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour
{
	/// <summary>
	/// Helps to track down changes to GameState.
	/// </summary>
	private bool debugGameState = false;

	/// <summary>
	/// Backing field for state; while debugGameState is true, the setter logs every assignment as
	/// an error so it stands out in the log.
	/// </summary>
	private GameStates _s;

	public GameStates state
	{
		get
		{
			return _s;
		}
		set
		{
			if (debugGameState)
			{
				Debug.LogError(value);
			}

			_s = value;
		}
	}

	/// <summary>
	/// Holds 0 for the world map, the level number for a campaign level, and -1 for a challenge;
	/// LoadingDone treats any non-zero value as a level start.
	/// </summary>
	public int loadState;
	public curLevel lvl;
	public GAMEMODE GameMode;
	[HideInInspector]public int lastLevel;
	[HideInInspector]public int curDist;
	[HideInInspector]public int recDist;
	[HideInInspector]public int atRecDist;
    [HideInInspector]public bool paused;
    /// <summary>
    /// Gates the attribute drain in Update; every load and GameOver clear it, and only SetGo sets
    /// it.
    /// </summary>
    [HideInInspector]public bool gogo;
	public static Game I;
	[HideInInspector]public int lastPlayed;
	[HideInInspector]public string gameOverText = string.Empty;

	public bool playerCanPick { get; set; }

	public void Awake()
	{
		Application.targetFrameRate = 60;

		// The first instance becomes I; any later one destroys its whole GameObject.
		if(!I)
		{
			I = this;
		}
		else
		{
			Debug.Log("Game.js in " + gameObject.name + " found out that there is already Game.js in " + I.gameObject.name + " that handles this stuff.");
			Destroy(gameObject);
		}
	}

	public void Start()
	{
		Delegator.I.AddBasicCubes += AddBasicCubes;

		StartCoroutine(AfterStart());
	}

	/// <summary>
	/// yield return null resumes on the next frame, so the map load runs after every Start call of
	/// the current frame.
	/// </summary>
	private IEnumerator AfterStart()
	{
		//because DataMaster was not supposed to be here...
		yield return null;

		Delegator.I.TryLoadMapScene();
	}

	public void Update()
	{
		if(state == GameStates.GameLevel && gogo)
		{
			foreach(attribute attr in lvl.attributes)
			{
				if(attr.ConsumeTime > 0)
				{
					// A full bar empties in ConsumeTime seconds: with MaxValue 20 and ConsumeTime
					// 20, curValue drops by 1 per second, clamped at 0; a ConsumeTime of 0 skips
					// the drain and avoids a division by zero.
					attr.curValue = Mathf.Max(0, attr.curValue - (attr.MaxValue / attr.ConsumeTime) * Time.deltaTime);
				}
			}
		}
	}

	public void LoadChallenge(Challenge challenge, Delegator.Action onLoad = null)
	{
		//back button event
		if(!BackController.IsInTransition)
		{
			BackController.RegisterBackEvent(new BackController.BackButtonEventRace(challenge, new BackController.BackButtonEventRace.RaceInfoChallenge(challenge, onLoad)));
		}

		GameMode = GAMEMODE.CHALLENGE;
		gogo = false;
		SetPause(false);
		loadState = -1;
		DataMaster.I.CurrentCampaign.CurrentNode = null;

		// The challenge is stored and onLoad runs right away only if the scene load call
		// succeeded. CurrentNode was cleared above, so LoadingDone charges the challenge's fuel
		// cost.
		if(!Delegator.I.TryLoadLevelScene(challenge.GetLevelType()))
		{
			Debug.LogError("Unknown level type = " + challenge.GetLevelType());
		}
		else
		{
			DataMaster.I.CurrentLevel = -1;
			Delegator.I.OnLoadLevelData = null;

			DataMaster.I.SelectedChallenge = challenge;

			if(onLoad != null)
			{
				onLoad();
			}
		}
	}

	public void LoadLevel(NodeData node)
	{
		//back button event
		if(!BackController.IsInTransition && node != null)
		{
			BackController.RegisterBackEvent(new BackController.BackButtonEventRace(node.LevelNumber, new BackController.BackButtonEventRace.RaceInfoStandard(node)));
		}

		gogo = false;

		if(MessageSystem.I)
		{
			MessageSystem.I.Clear();
		}

		curDist = 0;
		SetPause(false);

		// A positive level number starts a campaign level; zero or less sends the player to the
		// world map.
		if(0 < node.LevelNumber)
		{
			GameMode = GAMEMODE.STANDARD;
			DataMaster.I.CurrentCampaign.CurrentNode = node;
			DataMaster.I.CurrentLevel = node.LevelNumber;
			DataMaster.I.CurrentPlayer.LastPlayedLevel = node.LevelNumber;
			DataMaster.I.LoadCurrentLevelData();

			if(!Delegator.I.TryLoadLevelScene(node.MapType))
			{
				// If the node's MapType scene can't be loaded, this falls back to the world map
				// through the int overload.
				LoadLevel(0);
			}

			TutorialManager.I.NewLevelLoaded(node.LevelNumber);
			lastLevel = node.LevelNumber;
			loadState = node.LevelNumber;
		}
		else
		{
			Delegator.I.TrySetHighlight(false);
			loadState = 0;

			Delegator.I.TryLoadMapScene();
			state = GameStates.MainLoad;
			Delegator.I.GameStateChanged();
		}
	}

	/// <summary>
	/// Only levelID &lt;= 0, the world map, is handled here; any positive ID just logs an error.
	/// </summary>
	public void LoadLevel(int levelID)
	{
		gogo = false;

		if(MessageSystem.I)
		{
			MessageSystem.I.Clear();
		}

		SetPause(false);
		gameOverText = string.Empty;

		if(levelID <= 0)
		{
			Delegator.I.TrySetHighlight(false);
			loadState = 0;
			Delegator.I.TryLoadMapScene();
			state = GameStates.MainLoad;
			Delegator.I.GameStateChanged();
			redrawMap();
		}
		else
		{
			Debug.LogError("No level data defined in Levels for the level id " + levelID);
		}
	}

	public void GameOver(float f)
	{
		if(ObjectiveAnchorUI.I)
			ObjectiveAnchorUI.I.ClearObjectiveIngameUIs();

		gogo = false;
		playerCanPick = false;
		MusicManager.I.PlayMapMenuMusic();
		lvl.BasicCubeData = null;
		state = GameStates.GameOver;
		Delegator.I.GameStateChanged();
		Delegator.I.ShowOrHideCubeEmitters(true);

		// With f <= 0 no result screen is scheduled, and state stays at GameOver.
		if(f > 0)
		{
			StartCoroutine(waitForResult(f));
		}
	}

	public IEnumerator waitForResult(float f)
	{
		// WaitForSeconds uses scaled time, so a pause (timeScale 0) holds back the result screen.
		yield return new WaitForSeconds(f);

		DataMaster.I.SavePlayer(false);

		MessageSystem.I.Clear();

		state = GameStates.GameOverResult;
		TutorialManager.I.ShowInGameTutorialMessage(TutorialEventTypes.Post_Race, 0);

		Delegator.I.LevelFinished();
		Delegator.I.GameStateChanged();

		Delegator.I.ChangingScene();
	}

	public void LoadingDone(bool canGoGo = true)
	{
		playerCanPick = false;

		if(loadState == 0)
		{
			state = GameStates.MainMenu;
			redrawMap();

			//now when the World Map is loaded check if the player can choose the first galaxy
			if(DataMaster.I.CurrentPlayer.UnlockedLevels.Count == 1)
			{
				LoadLevel(DataMaster.I.CurrentCampaign.FindNode(1));
			}
		}
		else
		{
			state = GameStates.GameLevel;
			recDist = 0;
			Difficulty diff = null;

			if(DataMaster.I.CurrentCampaign.CurrentNode)
			{
				diff = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber);
			}

			// Fuel is charged unless an ad was watched: the difficulty's cost for a campaign node,
			// else the selected challenge's cost, else 3. The flag is cleared each time.
			if(!DataMaster.I.adWatched)
			{
				if(diff != null)
				{
					Delegator.I.SetFuel(-diff.FuelCost, true);
				}
				else if(DataMaster.I.SelectedChallenge != null)
				{
					Delegator.I.SetFuel(-DataMaster.I.SelectedChallenge.FuelCost, true);
				}
				else
				{
					Delegator.I.SetFuel(-3, true);
				}
			}

			DataMaster.I.adWatched = false;
		}
		Delegator.I.GameStateChanged();
	}

	public void SetGo(bool canGoGo)
	{
		// Runs only while gogo is false. Passing false still enables picking and starts gameplay
		// but leaves gogo false, so SetGo can run again.
		if(!gogo)
		{
			playerCanPick = true;
			gogo = canGoGo;

			if(gogo)
			{
				Delegator.I.CurrentScene.LevelLaunched();
			}

			Delegator.I.StartGameplay();

			if(Delegator.I.OldLaunchVisual != null)
			{
				Delegator.I.OldLaunchVisual();
			}

			Delegator.I.GameStateChanged();
		}
	}

	private void OnApplicationPause(bool b)
	{
		// Going to background pauses unless this is the first tutorial level. On resume, the game
		// unpauses only when gogo is false, so a running level stays paused.
		if(b)
		{
			if(!TutorialManager.I.IsFirstTutorialLevel())
			{
				SetPause(b);
			}
		}
		else if(!I.gogo)
		{
			SetPause(b);
		}
	}

	public void SetPause(bool b)
	{
		// Does nothing when the value is unchanged, so the Delegator events fire only on a real
		// change. timeScale 0 also zeroes Time.deltaTime and freezes the drain in Update.
		if (b != paused)
		{
			paused = b;

			if(b)
			{
				Time.timeScale = 0;
			}
			else
			{
				Time.timeScale = 1;
			}

			Delegator.I.GamePauseChange(b);
			Delegator.I.ShowOrHideCubeEmitters(b);
			Delegator.I.GameStateChanged();
		}
	}

	public void SetProgress(int doneLevel, int starsUnlocked)
	{
		Delegator.I.TrySetProgress(doneLevel, starsUnlocked, 0);
		lastPlayed = doneLevel;
	}

	public void redrawMap()
	{
		Delegator.I.TryRedrawMap();
	}

	/// <summary>
	/// Subscribed to Delegator.I.AddBasicCubes in Start; the array reference is kept in lvl until
	/// GameOver sets it to null.
	/// </summary>
	public void AddBasicCubes(CubeData[] c)
	{
		lvl.BasicCubeData = c;
	}
}
