/*
 * Trick handling for races: TrickContainer holds price and unlock data, TrickVisuals holds sprites
 * per trick ID, and TrickButtonHandler joins them to fill race buttons from the player's owned
 * tricks. Both components hand a getter for themselves to Delegator, visuals in Awake and the
 * container in Start. When it starts, TrickContainer grants the tricks whose trophy threshold the
 * player has reached. Most lookups match by trick ID string and return a default value or sprite
 * when no entry matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Fills the assigned buttons in order, so the button at position n shows the owned trick whose
/// LoadoutSlot is n.
/// </summary>
public class TrickButtonHandler : MonoBehaviour
{
	public Transform Parent;
	public List<CheapTrickButton> TrickButtons = new List<CheapTrickButton>();

	// Use this for initialization
	void Start()
	{
		SetupButtons();
	}

	public void SetupButtons()
	{
		TrickVisuals visuals = Delegator.I.TryGetTrickVisuals();

		RaceScene raceScene = Delegator.I.CurrentScene.gameObject.GetComponent<RaceScene>();

		// Without visuals no button can get its sprites, so setup stops and leaves every button as
		// it is.
		if (!visuals)
		{
			Debug.LogError("failed to setup buttons");
			return;
		}

		if (DataMaster.I.CurrentPlayer.OwnedTricks == null)
		{
			Debug.LogError("owned tricks is null :|");
			return;
		}

		int index = 0;
		foreach (CheapTrickButton button in TrickButtons)
		{
			// Null entries are skipped without advancing index, so the next real button takes that
			// slot number.
			if (!button)
			{
				continue;
			}

			// With fewer owned tricks than slots, the remaining buttons are hidden; for example,
			// two owned tricks and three buttons hides the third.
			if (DataMaster.I.CurrentPlayer.OwnedTricks.Count <= index)
			{
				button.gameObject.SetActive(false);
				continue;
			}

			// An empty slot or a missing visual leaves the button untouched, but index still
			// advances.
			PlayerData.OwnedTrick theTrick = DataMaster.I.CurrentPlayer.OwnedTricks.Find(o => o.LoadoutSlot == index);
			if (theTrick != null)
			{
				string trickID = theTrick.ObjectID;
				TrickVisual vis = visuals.FindVisual(trickID);
				if (vis != null)
				{
					button.Setup(vis, raceScene, DataMaster.I.GetTrickCount(trickID));
				}
				else
				{
					Debug.LogError("Couldn't find visual for " + trickID);
				}

			}

			index++;
		}
	}
}

/// <summary>
/// Holds trick pricing and unlock thresholds from TrickPriceData; each query finds its entry by
/// TrickID.
/// </summary>
public class TrickContainer : MonoBehaviour
{
	[Header("For Garage Potency bar")]
	public int AbsoluteMaxTrickPotency = 15;
	public int RelativeZeroTrickPotency;

	public int MaxLoadout = 3;

	/// <summary>
	/// Set by UpdateNextUnlockCount to the lowest trophy threshold among tricks the player does not
	/// own.
	/// </summary>
	public int NextUnlockTrophiesCount
	{
		get;
		set;
	}
	public CheapTrickData TrickPriceData;

	public string TrickBuyPopupTitle = "ID_TRICK_BUY_CONFIRM";
	public string TrickRushPopupTitle = "ID_TRICK_RUSH_CONFIRM";
	public string TrickUpgradePopupTitle = "ID_TRICK_UPGRADE_CONFIRM";

	/// <summary>
	/// Adds each trick the player lacks whose TrophiesToUnlock is at most stars, converted to an
	/// owned trick; Start passes the player's trophies here.
	/// </summary>
	public void CheapTrickInit(int stars)
	{

		foreach (CheapTrick data in TrickPriceData.Tricks)
		{
			if (stars >= data.TrophiesToUnlock && !DataMaster.I.HasCheapTrick(data.TrickID))
			{
				DataMaster.I.CurrentPlayer.OwnedTricks.Add((PlayerData.OwnedTrick)data);
			}
		}
	}
	/// <summary>
	/// Registers every price entry with UnlockManager in Awake, which runs before Start.
	/// </summary>
	void Awake()
	{
		foreach (CheapTrick data in TrickPriceData.Tricks)
		{
			UnlockManager.RegisterUnlockable(data);
		}
	}

	// Use this for initialization
	void Start()
	{
		// Set on the singleton instance, whereas TrickVisuals sets a static member.
		Delegator.I.OnGetTrickDataContainer = GetThis;
		CheapTrickInit(DataMaster.I.CurrentPlayer.Trophies);
	}

	public int GetCost(string id)
	{
		CheapTrick theIDPrice = TrickPriceData.Tricks.Find(o => o.TrickID == id);
		if (theIDPrice != null)
		{
			return theIDPrice.Cost;
		}
		else
		{
			// Unknown IDs return 1000000 instead of a listed price.
			return 1000000;
		}
	}

	public int GetMaxAmount(string id)
	{
		CheapTrick theIDPrice = TrickPriceData.Tricks.Find(o => o.TrickID == id);
		if (theIDPrice != null)
		{
			return theIDPrice.MaxAmount;
		}
		else
		{
			return 0;
		}
	}

	public string GetName(string id)
	{
		CheapTrick theIDPrice = TrickPriceData.Tricks.Find(o => o.TrickID == id);
		if (theIDPrice != null)
		{
			return theIDPrice.TrickName;
		}
		else
		{
			// Unknown IDs give the literal text NULL, not a null reference.
			return "NULL";
		}
	}

	public string GetDescription(string id)
	{
		CheapTrick theIDPrice = TrickPriceData.Tricks.Find(o => o.TrickID == id);
		if (theIDPrice != null)
		{
			return theIDPrice.TrickDescription;
		}
		else
		{
			return "NULL";
		}
	}

	public void UpdateNextUnlockCount()
	{
		// Works on a copy, so removing owned tricks leaves TrickPriceData unchanged.
		List<CheapTrick> theList = new List<CheapTrick>(TrickPriceData.Tricks.ToArray());
		theList.RemoveAll(o => DataMaster.I.CurrentPlayer.OwnedTricks.Exists(u => u.ObjectID == o.TrickID));

		CheapTrick lowestTier = null;
		// Linear minimum search; on equal thresholds the earlier entry is kept, because only a
		// strictly lower value replaces it.
		foreach (var trick in theList)
		{
			if (lowestTier == null)
			{ // first
				lowestTier = trick;
			}
			else if (trick.TrophiesToUnlock < lowestTier.TrophiesToUnlock)
			{
				//lower than
				lowestTier = trick;
			}
		}

		if (lowestTier != null)
		{
			NextUnlockTrophiesCount = lowestTier.TrophiesToUnlock;
		}
		else
		{
			// When every trick is owned, int.MaxValue is used, since no int trophy count can
			// exceed it.
			NextUnlockTrophiesCount = int.MaxValue;
		}
	}

	public CheapTrick FindTrick(string id)
	{
		return TrickPriceData.Tricks.Find(o => o.TrickID == id);
	}

	/// <summary>
	/// Returns every trick with a threshold at most trophies, owned or not; for example, thresholds
	/// 0, 5 and 10 with trophies 5 give the first two.
	/// </summary>
	public List<PlayerData.OwnedTrick> GetListOfUnlocks(int trophies)
	{
		List<PlayerData.OwnedTrick> theResult = new List<PlayerData.OwnedTrick>();

		for (int i = 0; i < TrickPriceData.Tricks.Count; i++)
		{
			if (TrickPriceData.Tricks[i].TrophiesToUnlock <= trophies)
			{
				theResult.Add((PlayerData.OwnedTrick)TrickPriceData.Tricks[i]);
			}
		}

		return theResult;
	}

	/// <summary>
	/// Unlocks every trick reached by trophies and returns true if any has AmountOnUnlock above
	/// trophies minus stars; for example, trophies 12, stars 4 and AmountOnUnlock 10 gives 8 &lt;
	/// 10, so true.
	/// </summary>
	public bool CheckForUnlocks(int trophies, int stars)
	{
		bool theResult = false;
		var theOnes = TrickPriceData.Tricks.FindAll(o => o.TrophiesToUnlock <= trophies).ToArray();
		for (int i = 0; i < theOnes.Length; i++)
		{
			DataMaster.I.UnlockTrick(theOnes[i]);

			theResult |= (trophies - stars < theOnes[i].AmountOnUnlock);

		}
		return theResult;
	}

	TrickContainer GetThis()
	{
		return this;
	}
}

/// <summary>
/// One trick's sprites and race-effect settings, found by TrickVisuals through CheapTrickID.
/// </summary>
[Serializable]
public class TrickVisual
{
	[Header("Ingame Icon")]
	public Sprite IngameButton;
	[Header("Prerace Buy")]
	public Sprite Thumbnail;
	[Header("Garage Icon")]
	public Sprite GarageThumb;
	[Header("Garage Locked")]
	public Sprite GarageLockedThumb;
	[Header("Next unlock image")]
	public Sprite NextUnlockImage;
	[Header("Descriptive Image")]
	public Sprite Descriptive;

	public string CheapTrickID = "TRICK_XXX";

	[Header("For race effects.")]
	public string MessageID = "MSG_XXX";
	public float UpdateCarPositionsDelay = 2.0f;
	public List<ScriptableObject> Steps = new List<ScriptableObject>();
}

/// <summary>
/// Lookups by CheapTrickID: FindVisual returns null when nothing matches, while the thumb getters
/// return the fallback sprites.
/// </summary>
public class TrickVisuals : MonoBehaviour
{

	public Sprite FallbackLocked;
	public Sprite FallbackImage;
	public Sprite FallbackNextUnlockImage;
	public string FallbackDescriptionText = "ID_GENERIC_TRICK_DESCRIPTION";
	public List<TrickVisual> Tricks = new List<TrickVisual>();
	TrickVisuals GetThis()
	{
		return this;
	}
	void Awake()
	{
		Delegator.OnGetTrickVisuals = GetThis;
	}

	public TrickVisual FindVisual(string id)
	{
		TrickVisual vis = Tricks.Find(o => o.CheapTrickID == id);
		return vis;
	}

	public Sprite GetGarageThumb(string id)
	{
		TrickVisual vis = Tricks.Find(o => o.CheapTrickID == id);
		// The sprite test uses Unity object truthiness, so an unassigned or destroyed sprite also
		// returns the fallback.
		if (vis != null && vis.GarageThumb)
		{
			return vis.GarageThumb;
		}
		else
		{
			return FallbackImage;
		}
	}

	public Sprite GetPreraceThumb(string id)
	{
		TrickVisual vis = Tricks.Find(o => o.CheapTrickID == id);
		if (vis != null && vis.Thumbnail)
		{
			return vis.Thumbnail;
		}
		else
		{
			return FallbackImage;
		}
	}
	public Sprite GetLockedThumb(string id)
	{
		TrickVisual vis = Tricks.Find(o => o.CheapTrickID == id);
		if (vis != null && vis.GarageLockedThumb)
		{
			return vis.GarageLockedThumb;
		}
		else
		{
			return FallbackLocked;
		}
	}
}

/// <summary>
/// Attaches a name string to a class or struct; GetName returns what the constructor received.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class VisualObjectAttribute : Attribute
{
	string name;
	public VisualObjectAttribute(string _name)
	{
		name = _name;
	}
	public string GetName()
	{
		return name;
	}
}
