/*
 * Serializable campaign description holding a name, per-level JSON overrides and node data for the
 * campaign map. DumpData replaces Nodes with a snapshot taken from every LevelNode in a handler,
 * and FindNode looks one up by level number. The interface methods supply its resource folder,
 * version and checksum key, and its level data is read from a subfolder named after its ID.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class CampaignData 
    : BaseData, IDataFolder, IChecksum, IVersioning
{
    [Serializable]
    public class LevelDataPair
    {
        public int LevelNumber;

        [Multiline]
        public string JSON;

        public LevelDataPair()
        {

        }

        public LevelDataPair(int level)
        {
            LevelNumber = level;
        }

        public BaseLevelData OverWriteData(Type t)
        {
            // Deserializes the stored JSON into the given type; the result is null when that type
            // is not a BaseLevelData.
            return JsonUtility.FromJson(JSON, t) as BaseLevelData;
        }

        public override string ToString()
        {
            return string.Format("#{0} Level", LevelNumber);
        }
    }

    const string D_PATH = "CAMPAIGNS";

    public string Version = "1.0";

    [Header("Make sure this is unique, or else... fe. CHECK_ENGLAND")]
    public string ChecksumID = "CHECK_ENGLAND";

    [Header("Campaign Data")]
    public string Name = string.Empty;

    public List<LevelDataPair> StoredLevelData = new List<LevelDataPair>();

    public List<NodeData> Nodes = new List<NodeData>();

    public NodeData CurrentNode { get; set; }


    public string GetVersion()
    {
        return Version;
    }

    public void DumpData(LevelNodeHandler handler)
    {
        Nodes.Clear();

        foreach (LevelNode node in handler.Nodes)
        {

            Nodes.Add(node.GetNodeData());
        }
    }

    public NodeData FindNode(int i)
    {
        return Nodes.Find(o => o.LevelNumber == i);
    }

    public string GetFolder()
    {
        return D_PATH;
    }

    public string GetLevelDataFolder()
    {
        return string.Format("{0}/", ID);
    }
    public string GetPrefID()
    {
        return ChecksumID;
    }
}
