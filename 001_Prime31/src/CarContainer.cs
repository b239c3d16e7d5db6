/*
 * Holds the Car definitions and answers lookups by id, falling back to default assets for unknown
 * ids or empty slots. OnEnable publishes the container through Delegator.I.OnGetCarContainer.
 * Awake keeps the object across scene loads, grants the starting car if the player lacks it, and
 * registers with UnlockManager each car not marked coming soon. Start then notifies DataMaster.
 * The unlock helpers compare each car's TrophiesToUnlock with a trophy count.
 * UpdateNextUnlockCount stores the lowest threshold among the cars the player does not own.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarContainer : MonoBehaviour {
    [Header("FallBack Objects")]
	public Sprite PerformanceIcon;
	public Sprite FallBackUnlocked;
	public Sprite FallBackLocked;

	[Header("The game starts with this car")]
	public string StartingCarID;

    public GameObject FallbackPreviewPrefab;

	public GameObject FallbackPlayerPrefab;
	public GameObject FallbackRivalPrefab;
	public string FallBackFlavor;

	public string UpgradeStepFormatting = "+{0}";
    
    [Header("Cars say wroom wroom")]
    public List<Car> Cars = new List<Car>();

    private void OnEnable()
    {
        // Other code reaches the container through this delegate, and OnDisable clears it again.
        Delegator.I.OnGetCarContainer = GetThis;
    }

    private void OnDisable()
    {
        Delegator.I.OnGetCarContainer = null;
    }

    private void Awake()
    {
		DontDestroyOnLoad(gameObject);
		// If StartingCarID matches nothing, CheckForStartingCar is skipped, because it
		// dereferences the found car without a null check.
		var currentcar = Cars.Find(o => o.Data.ID == this.StartingCarID);
        if (currentcar == null){
            Debug.LogError("Starting car id is null");
        }
        else{
			CheckForStartingCar();
        }

        foreach (var e in Cars)
        {
			if (!e.GetComingSoon())
				UnlockManager.RegisterUnlockable(e);
        }
    }

	private void Start()
	{
        DataMaster.I.AfterCarContainerWasLoaded();
	}

    public void OnPlayerDataLoaded()
    {
        // A saved selection that no longer matches any car is replaced by the starting car's id.
        if (!Cars.Exists(o => o.Data.ID == DataMaster.I.CurrentPlayer.SelectedCarID))
        {
            DataMaster.I.CurrentPlayer.SelectedCarID = GetStartCarID();
        }
    }

    public Sprite GetCarUnlockedImage(string id){
        var i = Cars.Find(o => o.Data.ID == id);
        if (i != null && i.CarUnlockedImage)
            return i.CarUnlockedImage;
        return FallBackUnlocked;
    }

    public GameObject GetCarPreview(string id)
    {
        var i = Cars.Find(o => o.Data.ID == id);
        if (i != null && i.CarPreviewPrefab)
            return i.CarPreviewPrefab;
        return FallbackPreviewPrefab;
    }

    public void CheckForStartingCar(){
        var car = Cars.Find(o => o.Data.ID == StartingCarID);
		// The car is added and selected only if the player does not yet own it, with its ACTIVITY
		// flag cleared first.
		if (!DataMaster.I.CurrentPlayer.PlayerCars.Exists(o => o.ObjectID == car.Data.ID))
		{
			var c = (PlayerData.OwnedCar)car.Data;
			c.RemoveStateFlag(PlayerData.Upgradable.OC_STATE_FLAGS.ACTIVITY);
            DataMaster.I.CurrentPlayer.PlayerCars.Add(c);
            DataMaster.I.CurrentPlayer.SelectedCarID = c.ObjectID;
		}
    }

	public string GetStartCarID(){
		var car = Cars.Find(o => o.Data.ID == StartingCarID);
		if (car == null){
			// An empty Cars list makes Cars[0] throw here. GetStartingCar below checks Count and
			// returns null in that case.
			Debug.LogWarning("Starting car not defined correctly.. Returning index 0 car");
			car = Cars[0];
		}
		return car.Data.ID;
	}

	public Car GetStartingCar()
	{
		var car = Cars.Find(o => o.Data.ID == StartingCarID);
		if(car == null && 0 < Cars.Count)
		{
			car = Cars[0];
		}
		return car;
	}

	public Car GetCar(string id)
	{
		var car = Cars.Find(o => o.Data.ID == id);
		return car;
	}

	public GameObject GetPlayerPrefab(string id){
        var car = GetCar(id);
        if (car != null && car.CarPlayerPrefab != null)
            return car.CarPlayerPrefab;
        return FallbackPlayerPrefab;
    }

	public Material GetPlayerMaterial(string id){
		var car = GetCar(id);
        if (car != null)
			return car.CarPlayerMaterial;
		return null;
	}

	public GameObject GetRivalPrefab(string id){
        var car = GetCar(id);
        if (car != null && car.CarRivalPrefab != null )
        {
            return car.CarRivalPrefab;
        }
        return FallbackRivalPrefab;
    }

	public bool CheckForUnlock(int trophies, int stars)
    {
        bool hasAnyUnlocks = false;
        // Every car at or below the trophy count is passed to UnlockCar. The result is true when
        // some threshold lies above trophies minus stars. Example: trophies 12 and stars 3 give 9,
        // so a car needing 10 sets true and a car needing 5 does not.
        var DISPLAYlist = Cars.FindAll(o => o.Data.TrophiesToUnlock <= trophies).ToArray();
        for (int i = 0; i < DISPLAYlist.Length; i++)
        {
            DataMaster.I.UnlockCar(DISPLAYlist[i], false);
            hasAnyUnlocks |= ((trophies - stars) < DISPLAYlist[i].Data.TrophiesToUnlock);
        }
        return hasAnyUnlocks;
    }

	public List<PlayerData.OwnedCar> GetAllUnlocks(int trophies)
	{
		// Returns the cars whose threshold is at or below trophies, each with its ACTIVITY flag
		// removed.
		var list = new List<PlayerData.OwnedCar>();
        foreach (var e in Cars)
        {
            if (e.Data.TrophiesToUnlock <= trophies)
            {
                list.Add((PlayerData.OwnedCar)e.Data);
            }
        }

        foreach (var e in list)
        {
            e.RemoveStateFlag(PlayerData.Upgradable.OC_STATE_FLAGS.ACTIVITY);
        }
        Debug.Log("Start Unlocks @ " + list.Count);
        return list;
    }

    public int GetMaxPerformance(string id){
		// Matches by GetObjectID, unlike the other lookups, which compare Data.ID. The sum is base
		// performance plus every upgrade's Performance; base 100 with upgrades 5 and 10 gives 115.
		// An unknown id gives 0.
		var car = Cars.Find(o => o.GetObjectID() == id);
        if (car != null){
            int val = car.Data.BasePerformance;
            if (car.Data.Upgrades != null){
                for (int i = 0; i < car.Data.Upgrades.Count; i++)
                {
                    val += car.Data.Upgrades[i].Performance;
                }
            }
            return val;
        }
        return 0;
    }

    public int GetCarUpgradeCost(string id, int step, CURRENCY_TYPE currency){
		var car = GetCar(id);
        if (car != null){
            // step indexes Upgrades directly. An unknown id returns a cost of 1000000.
            return currency == CURRENCY_TYPE.COINS ? car.Data.Upgrades[step].CoinUpgradeCost : car.Data.Upgrades[step].GearUpgradeCost;
        }
        return 1000000;
    }

    public void UpdateNextUnlockCount()
    {
        // Works on a copy so that RemoveAll leaves Cars untouched.
        var temp = new List<Car>(Cars.ToArray());
        temp.RemoveAll(o => DataMaster.I.CurrentPlayer.PlayerCars.Exists(u => u.ObjectID == o.Data.ID));
        Car smallestTrophyCount = null;

        foreach (var e in temp)
        {
            // Keeps the first car with the lowest threshold, since ties do not replace it. With no
            // unowned cars left, the result is int.MaxValue.
            if (smallestTrophyCount == null)
            {
                smallestTrophyCount = e;
            }
            else if (e.Data.TrophiesToUnlock < smallestTrophyCount.Data.TrophiesToUnlock)
            {
                smallestTrophyCount = e;
            }
        }

        if (smallestTrophyCount != null)
        {
            NextUnlockTrophies = smallestTrophyCount.Data.TrophiesToUnlock;
        }
        else
        {
            NextUnlockTrophies = int.MaxValue;
        }
    }

    public int NextUnlockTrophies{
        get; set;
    }

	CarContainer GetThis()
	{
		return this;
	}
}
