/*
 * Holds game data that outlives scene loads: the car list, the current car index, scene names and
 * registered level starters. Awake keeps the first instance in inst and destroys any later one,
 * and Start then normalises the car data and plugs the loaders and the upgrade-bar responder into
 * Delegator.I, so those delegates exist only after this Start has run. The scene callbacks and
 * loadCubeLogic share cubeObject, creating or destroying the cube logic instance so that at most
 * one exists. carData is the serialised per-car record these methods read and update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameDataHack : MonoBehaviour {
	public GameObject CubeLogicPrefab;
	public string MainMenuSceneName = "MainScene";
	public string GarageSceneName = "Garage";
	public string MapSceneName = "MapScene";
	public string[] GameLevelSceneNames;
	public Camera ParticleCamera;
	[HideInInspector]
	public bool mml;
	public int CurrentCar;
	public carData[] cars;
	[HideInInspector] public List<LevelStarterObject> LevelStarters = new List<LevelStarterObject>();
	[HideInInspector] public RaceResultData RaceResult;
	[System.NonSerialized]
	public static GameDataHack inst;
	private GameObject cubeObject;

	public void Awake() {
		if (inst) Destroy(gameObject);
		else inst = this;
	}
	
	public void Start() {
		DontDestroyOnLoad(gameObject);
		// The first car is always owned.
		if (cars.Length>0) cars[0].owned = true;
		for (int i = 0; i<cars.Length; ++i) {
			// An upgradeCost of zero becomes 100, and an unlock level below the car's index is
			// raised to it; for example, car 3 with level 1 becomes 3.
			if (cars[i].upgradeCost==0) cars[i].upgradeCost = 100;
			if (cars[i].GameLevelToUnlock<i) cars[i].GameLevelToUnlock = i;
		}
		Delegator.I.UpgradeBarValueResponder = RespondWithUpgradeBarValues;
		Delegator.I.LoadMainMenu = loadMainMenu;
		Delegator.I.LoadGarage = loadGarage;
		Delegator.I.LoadMapScene = loadMapScene;
		Delegator.I.LoadCubeLogic = loadCubeLogic;
	}
	
	public void loadMapScene() {
		if (cubeObject) Destroy(cubeObject);
	}
	
	public void loadMainMenu() {
		if (cubeObject) Destroy(cubeObject);
	}
	
	public void loadGarage() {
		if (cubeObject) Destroy(cubeObject);
	}
	
	public bool loadLevelScene(LevelScenes levelSceneIndex) {
		// An index outside the name array loads nothing and returns false; otherwise the level
		// scene is added to the open scenes.
		if ((int)levelSceneIndex<GameLevelSceneNames.Length) { // make sure the string array is filled accordingly
			if (cubeObject) Destroy(cubeObject);
			Delegator.I.ChangingScene();
			UnityEngine.SceneManagement.SceneManager.LoadScene(GameLevelSceneNames[(int)levelSceneIndex],UnityEngine.SceneManagement.LoadSceneMode.Additive);
			return true;
		}
	return false;
	}

	public void loadCubeLogic(bool loadIt) {
		if (loadIt) {
			if (CubeLogicPrefab && !cubeObject) cubeObject = Instantiate(CubeLogicPrefab);
		} else {
			if (cubeObject) Destroy(cubeObject);
		}
	}

	/// <summary>
	/// A bad index or a missing car list returns null through the catch.
	/// </summary>
	public GameObject GetCarPrefab(bool garage) {
		try {
			if (garage) return cars[CurrentCar].garagePrefab;
			return cars[CurrentCar].racePrefab;
		} catch(Exception) {}
		return null;
	}

	public void ScrollCar(int i) {
		SetCar(CurrentCar+i);
	}

	/// <summary>
	/// Wraps around: any negative index becomes the last car, and any index at or past the count
	/// becomes zero; with 4 cars, ScrollCar(-1) from car 0 selects car 3.
	/// </summary>
	public void SetCar(int i) {
		CurrentCar = i;
		if (CurrentCar<0) CurrentCar = cars.Length-1;
		if (CurrentCar>=cars.Length) CurrentCar = 0;
	}
	
	/// <summary>
	/// Slots are one-based by LevelToLoad and padded with nulls; LevelToLoad 3 on an empty list
	/// gives [null, null, level].
	/// </summary>
	public void RegisterLevel(LevelStarterObject level) {
		while(LevelStarters.Count<level.LevelToLoad) LevelStarters.Add(null);
		LevelStarters[level.LevelToLoad-1] = level;
	}

	/// <summary>
	/// Only the first car whose unlock level is lvl+1 is checked, because the loop breaks after it
	/// whether or not it unlocks, so at most one car unlocks per call.
	/// </summary>
	public bool CheckCarUnlock(int lvl) {
		for (int i = 0; i<cars.Length; ++i) if (cars[i].GameLevelToUnlock==lvl+1) {
			if (!cars[i].owned && cars[i].StarsToUnlock<=Delegator.I.TryGetLevelStars(lvl)) {
				cars[i].owned = true;
				return true;
			} else break;
		}
		return false;
	}

	/// <summary>
	/// Sends the current car's amount and maximum for upgrade slot i; i must fit both arrays, which
	/// hold four entries by default.
	/// </summary>
	public void RespondWithUpgradeBarValues(int i) {
		Delegator.I.UpdatedCarUpgrades(i, cars[CurrentCar].upgradeAmounts[i], cars[CurrentCar].upgradeAmountsMax[i], true);
	}
}

[System.Serializable]
public class carData {
	public string name;
	public GameObject racePrefab;
	public GameObject garagePrefab;
	public Texture2D icon;
	public bool owned = false;
	public int GameLevelToUnlock;
	public int StarsToUnlock;
	public int level = 0;
	public int maxLevel = 0;
	public int upgradeCost = 0;
	public float[] upgradeAmounts = new float[4];
	public float[] upgradeAmountsMax = new float[4];
	public int upgradeMaxLevel = 0;
	public int[] upgradeLevels = new int[6];
	public GameObject CarBoostCubePrefab;
	public int CarBoostFillRate = 8;
	[HideInInspector] public int currentBoostFill = 0;
	[HideInInspector] public bool bonusWaiting = false;
	public int MaxSpeed = 200;
}
