/*
 * A debug panel for a burnout challenge holds a time in seconds, lets callers add seconds or
 * minutes, and shows the time as minutes, seconds and hundredths. Toggling the menu pauses or
 * resumes game time. Posting builds a result scored as the challenge's failure time minus the held
 * time and sends it to the server.
 */
using UnityEngine;
using UnityEngine.UI;

public class DunsfoldIngameDebug : MonoBehaviour
{
    public GameObject MenuRoot;

    private string minFormat = "{0}", secFormat = "{0}", msFormat = "{0}";
    public Text Min, Sec, MSec;

    public float DefaultTimeInSeconds = 30f;

    public float SetValue
    {
        get 
        { 
            return DefaultTimeInSeconds;
        }

        set
        {
            DefaultTimeInSeconds = value;
            // The time is split across the three labels, so 75.5 shows as "1", "15" and "50".
            Sec.text = string.Format(secFormat, Mathf.Floor(DefaultTimeInSeconds % 60).ToString("F0"));
            Min.text = string.Format(minFormat, Mathf.FloorToInt(DefaultTimeInSeconds / 60));
            MSec.text = string.Format(msFormat, Mathf.Floor((DefaultTimeInSeconds % 1) * 100).ToString("F0"));
            Debug.Log(DefaultTimeInSeconds);
        }
    }





    void Start() 
    {
        gameObject.SetActive(false);
    }

    public void ToggleMenu()
    {
        MenuRoot.SetActive(!MenuRoot.activeSelf);
        // A time scale of zero freezes time-scaled updates while the menu is open.
        Time.timeScale = MenuRoot.activeSelf == true ? 0f : 1f;
    }

    public void AddSeconds(float value)
    {
        SetValue += value;
    }

    public void AddMinutes(float value)
    {
        SetValue += value * 60;
    }

    public void PostScore()
    {
        ResultData result = new ResultData();
        result.Performance = DataMaster.I.GetCarPerformance();
        result.CarID = DataMaster.I.CurrentPlayer.SelectedCarID;
        result.ChallengeID = DataMaster.I.SelectedChallenge._id;
        ChalDunsBurnout chall = DataMaster.I.SelectedChallenge as ChalDunsBurnout;
        // With a failure time of 60 and a held time of 45, the score is 15.
        result.Score = chall.BurnoutLevelData.FailureTime - DefaultTimeInSeconds;

        Connection.I.PostResult(result.GetForm(), onResultPost);
    }

    private void onResultPost(bool conOK, string reply)
    {
        if (conOK)
        {
            Debug.LogError("Connection OK @ " + reply);
        }
        else
        {
            Debug.LogError("Failed to contact server. @ " + reply);
        }
    }
}
