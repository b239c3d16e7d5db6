using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's campaign: gives DataMaster the current campaign and its difficulties, keeps the level nodes
/// of the map and the flags that mark the latest unlocked levels.
/// </summary>
public class LevelNodeHandler : MonoBehaviour
{
	public static LevelNodeHandler I;

	[Serializable]
	public class CampaignEntry
	{
		public CampaignData Data;
		public DifficultyData Difficulties;
	}

	public List<CampaignEntry> Campaigns = new List<CampaignEntry>();
	public GameObject FlagPrefab;

	public CampaignEntry Campaign { get; private set; }
	[NonSerialized]
	public List<LevelNode> Nodes = new List<LevelNode>();
	public LevelNode LastUnlockedNode { get; set; }

	List<GameObject> freeFlags = new List<GameObject>();

	void Awake()
	{
		I = this;
		LoadCampaign(0);
	}

	/// <summary>
	/// Makes campaign i current; a saved copy of its data or difficulties is taken as BaseData.Load decides.
	/// </summary>
	public void LoadCampaign(int i)
	{
		if (i < 0 || Campaigns.Count <= i)
			return;
		Campaign = Campaigns[i];
		Campaign.Data.Load();
		Campaign.Difficulties.Load();
		DataMaster.I.Difficulties = Campaign.Difficulties;
		DataMaster.I.CurrentCampaign = Campaign.Data;
		RefreshNodes();
	}

	public void RegisterNode(LevelNode node)
	{
		if (!Nodes.Contains(node))
			Nodes.Add(node);
	}

	public void UnregisterNode(LevelNode node)
	{
		Nodes.Remove(node);
	}

	/// <summary>
	/// Re-reads every node's unlock state and flag from the player data, in which a start node is unlocked as
	/// LevelNode.Start does (the data loaded since may lack it).
	/// </summary>
	public void RefreshNodes()
	{
		foreach (LevelNode node in Nodes.ToArray())
		{
			if (node.StartNode && !DataMaster.I.IsLevelUnlocked(node.Data.LevelNumber))
				DataMaster.I.UnlockLevel(node.Data.LevelNumber);
			node.LoadNode(node.Data);
			node.UpdateFlag();
		}
	}

	/// <summary>
	/// After a progress reset: the start nodes are unlocked again, as LevelNode.Start does.
	/// </summary>
	public void Reset()
	{
		LastUnlockedNode = null;
		foreach (LevelNode node in Nodes.ToArray())
		{
			if (node.StartNode)
				DataMaster.I.UnlockLevel(node.Data.LevelNumber);
		}
	}

	public GameObject TakeFlag()
	{
		if (freeFlags.Count == 0)
			return FlagPrefab ? Instantiate(FlagPrefab) : new GameObject("Flag");
		GameObject flag = freeFlags[freeFlags.Count - 1];
		freeFlags.RemoveAt(freeFlags.Count - 1);
		return flag;
	}

	public void ReturnFlag(GameObject flag)
	{
		flag.transform.SetParent(transform);
		freeFlags.Add(flag);
	}
}
