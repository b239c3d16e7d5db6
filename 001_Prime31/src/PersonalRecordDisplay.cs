/*
 * Shows the player's high score for the current campaign and level as text such as "120m". It
 * leaves the text blank if the score is missing or zero. Outside standard mode it shows ERROR and
 * logs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PersonalRecordDisplay : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (Game.I.GameMode == GAMEMODE.STANDARD)
        {
            var txt = GetComponent<Text>();
            if (txt != null)
            {
                var score = DataMaster.I.CurrentPlayer.Scores.Find(o => o.CampaignID == DataMaster.I.CurrentPlayer.CurrentCampaignID &&
                                                                                o.LevelNumber == DataMaster.I.CurrentLevel);
                // A missing score entry counts as 0, which produces an empty text.
                var highscore = score != null ? score.HighScore : 0;

                txt.text = highscore > 0 ? highscore + "m" : string.Empty;
            }
        }
        else
        {
            var txt = GetComponent<Text>();
            if (txt != null)
            {
                txt.text = "ERROR";
                Debug.LogError("PersonalRecordDisplay shouldn't be used in multiplayer mode");
            }
        }
    }
}
