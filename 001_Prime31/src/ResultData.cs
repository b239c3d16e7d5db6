using UnityEngine;

[System.Serializable]
public class ResultData
{
	public string ChallengeID;
	public string CarID;
	public int Performance;
	public float Score;

	public ResultData() { }

	public WWWForm GetForm()
	{
		WWWForm form = new WWWForm();
		form.AddField("ChallengeID", ChallengeID);
		form.AddField("CarID", CarID);
		form.AddField("Performance", Performance);
		// Score is sent as text formatted with the invariant culture.
		form.AddField("Score", Score.ToString(System.Globalization.CultureInfo.InvariantCulture));
		return form;
	}
}
