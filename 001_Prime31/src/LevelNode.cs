/*
 * Level-select map node that shows a level's lock state and starts that level from its button. It
 * registers with LevelNodeHandler while enabled. On Start it writes the unlock for a start node
 * into saved data, wires the button, reads the unlock state back and places the flag. Setting
 * Unlocked sends Refresh to the object's components and marks the node as the handler's latest
 * unlocked one. GetNodeData packs the race design and the numbers of the levels it unlocks into
 * Data before Game loads the level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;


public class LevelNode : MonoBehaviour {

    public bool StartNode;
    public RaceLevelDesign RaceDesign;

    [Header("Unlocked levels")]
    public List<LevelNode> UnlockLevels;

    [Header("Next level index is for the \"next race\"button")]
    public int DefaultNextLevelIndex;

    [SoundGroup]
    public string OnClickSound = "select_01";

    public GameObject button;
    public NodeData Data;

    public bool Unlocked {
        get { return unlocked; }
        set {
            // A start node is never locked; each unlock also records this node as the handler's
            // last unlocked node, so when several nodes unlock in one pass the last setter wins.
            unlocked = value || StartNode;
            if(unlocked) {
                LevelNodeHandler.I.LastUnlockedNode = this;
                gameObject.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
            }
            else {
                gameObject.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private GameObject flagObj;

    private bool unlocked;

    void OnEnable() {
        LevelNodeHandler.I.RegisterNode(this);
    }

    void OnDisable() {
        LevelNodeHandler.I.UnregisterNode(this);
    }

    // Use this for initialization
    public void Start() {

        // Unlock is written to the saved data first so the lookup below returns true for the start
        // node. Data still loading is replaced by the loaded data, in which RefreshNodes unlocks it.
        if(StartNode && DataMaster.I.PlayerDataFinalized && !DataMaster.I.IsLevelUnlocked(Data.LevelNumber)) {
            DataMaster.I.UnlockLevel(Data.LevelNumber);
        }

        Button b = gameObject.GetComponentInChildren<Button>(); ;
        if(b) {
            b.onClick.AddListener(LoadLevel);
        }
        else {
            Debug.LogError("No button??? :((");
        }
        gameObject.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        Unlocked = DataMaster.I.IsLevelUnlocked(Data.LevelNumber);

        UpdateFlag();
    }


    public void LoadLevel() {
        // Clicks on a locked node are ignored without sound or feedback.
        if(Unlocked) {
            MasterAudio.PlaySound(OnClickSound);
            Game.I.LoadLevel(GetNodeData());
        }
    }
    
    public NodeData GetNodeData() {
        // Data is changed in place and returned, so its unlock list persists across calls; the
        // Contains check keeps each level number once, so calling twice with nodes 3 and 4 still
        // leaves 3 and 4.
        Data.Design = RaceDesign;
        
        if(Data.UnlockLevels == null) {
            Data.UnlockLevels = new List<int>();

        }
        foreach(LevelNode node in UnlockLevels) {
            if(!Data.UnlockLevels.Contains(node.Data.LevelNumber)) {
                Data.UnlockLevels.Add(node.Data.LevelNumber);
            }
        }

        return Data;
    }

    public void LoadNode(NodeData data) {
        // The lock state is read from DataMaster by this node's own level number.
        Unlocked = DataMaster.I.IsLevelUnlocked(Data.LevelNumber) || StartNode;
    }

    /// <summary>
    /// Makes sure the flag is on the latest unlocked node.
    /// </summary>
    public void UpdateFlag() {
        bool isLastUnlock = DataMaster.I.IsLastUnlock(Data.LevelNumber);
        // A flag is taken from the handler only when this node holds none; otherwise the held flag
        // is just shown, re-parented and moved here.
        if(isLastUnlock && !flagObj) {
            flagObj = LevelNodeHandler.I.TakeFlag();
            flagObj.SetActive(true);
            flagObj.transform.SetParent(transform);
            flagObj.transform.position = transform.position;
        }
        else if(isLastUnlock) {
            flagObj.SetActive(true);
            flagObj.transform.SetParent(transform);
            flagObj.transform.position = transform.position;
        }
        // Returning the flag and clearing the field lets the next last-unlocked node take it.
        if(!isLastUnlock && flagObj) {
            flagObj.SetActive(false);
            LevelNodeHandler.I.ReturnFlag(flagObj);
            flagObj = null;
        }
    }
}
