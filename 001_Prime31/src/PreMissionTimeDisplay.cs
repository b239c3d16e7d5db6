/*
 * Shows the timed level's mission time on this object's Text after a translated label; nothing is
 * written when the time is zero or less.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class PreMissionTimeDisplay : MonoBehaviour
{
    public string PreMissionTimeString = "ROBIN_PRE_MISSION_TIME";
    void Start()
    {
        var text = GetComponent<Text>();
        TimedLevelData level = Delegator.I.CurrentScene.LevelData as TimedLevelData;
        var time = level.MissionTime;
        if (text != null && time > 0)
        {
            // The int cast drops any fraction of a second.
            TimeSpan duration = new TimeSpan(0, 0, (int)time);
            text.text = Translation.Translate(PreMissionTimeString) + string.Empty + DataMaster.I.TimeSpanToText(duration, false);
        }
    }
}
