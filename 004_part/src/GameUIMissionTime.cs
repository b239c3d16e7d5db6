/*
 * Each frame, shows the prefix plus the current scene's mission time string, if a text is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GameUIMissionTime : MonoBehaviour {
	public Text MissionTimeText;
	public string MissionTimeTextPrefix = "Mission time: ";
	public void Update() {
		if (MissionTimeText) MissionTimeText.text = MissionTimeTextPrefix + Delegator.I.CurrentScene.GetMissionTimeString();
	}
}
