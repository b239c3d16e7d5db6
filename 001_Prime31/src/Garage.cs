using UnityEngine;

/// <summary>
/// The garage scene's settings and state: the car preview, the cost colour for prices the player
/// cannot pay, the rush-by-ad numbers, and which tabs the player has looked at.
/// </summary>
public class Garage : MonoBehaviour
{
	public static Garage I;

	public GaragePreviewer Prev;
	public GarageCarInfo CarInfo;
	public Color OutOfMoneyColor = Color.red;

	[Header("Rush by ad")]
	[Tooltip("An upgrade with at least this many minutes left offers the ad button.")]
	public int UpgradeMinutesToShowAdButton = 30;
	[Tooltip("Minutes that a watched ad takes off an upgrade.")]
	public int AdShavesMinutes = 60;

	public bool ClearedCarActivities { get; set; }
	public bool ClearedTrickActivities { get; set; }
	public bool ClearedCustomActivities { get; set; }

	void Awake()
	{
		I = this;
	}

	/// <summary>
	/// Shows the selected car again after the player's cars changed, e.g. a car was bought here.
	/// </summary>
	public void RefreshCars()
	{
		if (CarInfo)
			CarInfo.OnClickCar(DataMaster.I.CurrentPlayer.SelectedCarID);
	}
}
