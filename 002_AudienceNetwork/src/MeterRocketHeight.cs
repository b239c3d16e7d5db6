/*
 * Drives a vertical race-progress meter made of a fill bar and one icon per car, all placed under
 * DistanceBarImage. Delegator's ShowRaceDistanceValues calls SetCarPositions with per-car progress
 * values, which the code maps from 0 at the bottom of the bar to 1 at the top. When the car count
 * changes, the icon clones are rebuilt from the player and rival templates. Each Update eases
 * every icon and the fill bar toward their wanted values with SmoothDamp, and the bar follows the
 * car chosen by playerIndex. ReplaceDistanceImage swaps one icon for a prefab taken from Icons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MeterRocketHeight : MonoBehaviour 
{
	/// <summary>
	/// ID-to-prefab pairs searched by ReplaceImage; the first entry with a matching IconID is used.
	/// </summary>
	[SerializeField]
	public List<IconIndexer> Icons = new List<IconIndexer>();
	
	
	private void OnEnable ()
	{
		Delegator.I.ShowRaceDistanceValues += SetCarPositions;
		Delegator.I.ReplaceDistanceImage += ReplaceImage;
	}
	
	private void OnDisable ()
	{
		Delegator.I.ShowRaceDistanceValues -= SetCarPositions;
		Delegator.I.ReplaceDistanceImage -= ReplaceImage;
	}
	
	
	public RectTransform meterBar;
	private Image meterBarImage;
	
	public float meterBarMovementTime = 0.2f;
	public float meterBarMovementSpeedMax = 100;
	
	/// <summary>
	/// Current fill in percent (0..100), eased toward barPositionTargetWanted each frame;
	/// fillAmount is this value divided by 100.
	/// </summary>
	private float barPositionTarget;
	/// <summary>
	/// Fill percent the bar is heading for; Update pulls values outside 0..100 back to the nearer
	/// end.
	/// </summary>
	private float barPositionTargetWanted;

	private float barPositionDebugKeyDelta;

	private float barSpeed;
	
	/// <summary>
	/// Car count the icon set was last built for; SetCarPositions rebuilds the icons only when the
	/// incoming list has a different length.
	/// </summary>
	private int meterNumberOfCars;
	
	/// <summary>
	/// Displayed progress per car, index-aligned with carPositionMovementSpeeds and
	/// meterCarPositionImages.
	/// </summary>
	private List<float> meterCarPositionsTarget;
	/// <summary>
	/// The caller's list itself, kept by reference from SetCarPositions, so later edits to that
	/// list also move the icons.
	/// </summary>
	private List<float> meterCarPositionsTargetWanted;
	
	private float carPositionMovementTime = 0.2f;
	private float carPositionMovementSpeedMax = 100;
	
	public GameObject DistanceBarImage;
	public Image PlayerCarPositionImage;
	public Image[] RivalCarPostionImages;

	/// <summary>
	/// Icon clones under DistanceBarImage, with slot 0 for the player template; a slot holds null
	/// when there is no template, so indices still line up with car positions.
	/// </summary>
	private List<GameObject> meterCarPositionImages;

	private float barHeight;
	
	private float carPositionMovementSpeed;
	private List<float> carPositionMovementSpeeds;

	[System.Serializable]
	public struct IconIndexer
	{
		public string IconID;
		public GameObject IconPrefab;
	}
	
	/// <summary>
	/// Index of the car whose progress sets the fill bar, taken from playerIndex.
	/// </summary>
	private int FUCKME;
	
	
	private void Awake ()
	{
		meterCarPositionsTarget = new List<float>();
		carPositionMovementSpeeds = new List<float>();
		meterCarPositionImages = new List<GameObject>();
	}
	
	
	private void Start ()
	{
		barPositionTarget = 0;
		barPositionTargetWanted = 0;
		
		barPositionDebugKeyDelta = 10;
		
		meterBarImage = meterBar.gameObject.GetComponent<Image>();
		meterBarImage.fillAmount = 0;

		// Height used to map progress to icon y; Update retries reading it while it is still zero.
		if(DistanceBarImage != null)
		{
			barHeight = DistanceBarImage.GetComponent<RectTransform>().rect.height;
		}
	}
	
	
	private void Update ()
	{
		// Out-of-range wanted values snap to the nearer end, so -5 becomes 0 and 130 becomes 100.
		if(barPositionTargetWanted < 0f || barPositionTargetWanted > 100f)
		{
			if(barPositionTargetWanted < 50)
			{
				barPositionTargetWanted = 0;
			}
			else
			{
				barPositionTargetWanted = 100;
			}
		}
		
		if(meterNumberOfCars > 0)
		{
			// Progress is scaled by 100 into the bar's percent range, then clamped by
			// SetBarPosition.
			SetBarPosition(meterCarPositionsTarget[FUCKME] * 100);
			for(int i = 0; i < meterNumberOfCars; i++)
			{
				if(barHeight == 0 && DistanceBarImage != null)
				{
					barHeight = DistanceBarImage.GetComponent<RectTransform>().rect.height;
				}
				
				float TargetX = meterCarPositionsTarget[i];
				float speed = carPositionMovementSpeeds[i];
				// The SmoothDamp velocity is kept per car, read from and written back to
				// carPositionMovementSpeeds, so each icon keeps its own easing state across
				// frames.
				TargetX = Mathf.SmoothDamp(TargetX, meterCarPositionsTargetWanted[i], ref speed, carPositionMovementTime, carPositionMovementSpeedMax);
				{
					carPositionMovementSpeeds[i] = speed;
					meterCarPositionsTarget[i] = TargetX;
					// The y value maps progress onto the bar centred on the parent origin: with
					// barHeight 400, progress 0 gives -200, 0.25 gives -100 and 1 gives 200. The x
					// and z values are left unchanged.
					if(meterCarPositionImages[i] != null)
					meterCarPositionImages[i].transform.localPosition = new Vector3(
					meterCarPositionImages[i].transform.localPosition.x,
					(barHeight * meterCarPositionsTarget[i]) - (barHeight - barHeight / 2),
					meterCarPositionImages[i].transform.localPosition.z);
				}
			}
		}
		
		// The fill bar eases separately with its own timing fields; barSpeed carries the
		// SmoothDamp velocity from frame to frame.
		float newTargetX = barPositionTarget;
		newTargetX = Mathf.SmoothDamp(newTargetX, barPositionTargetWanted, ref barSpeed, meterBarMovementTime, meterBarMovementSpeedMax);
		barPositionTarget = newTargetX;
		meterBarImage.fillAmount = barPositionTarget/100;
	}
	
	
	private void SetBarPosition (float barPositionValueWanted)
	{
		barPositionTargetWanted = Mathf.Clamp(barPositionValueWanted, 0f, 100f);
	}
	
	/// <summary>
	/// A change in car count rebuilds the icons; otherwise only the wanted positions are replaced.
	/// setCarPositionsInstantly also snaps the displayed positions, so the icons jump instead of
	/// easing.
	/// </summary>
	public void SetCarPositions (List<float> carPositionsWanted, bool setCarPositionsInstantly = false, int playerIndex = 0)
	{
		FUCKME = playerIndex;
		if(meterNumberOfCars != carPositionsWanted.Count)
		{
			// The position and speed lists only grow; entries past the new count stay but are not
			// read, because the loops stop at meterNumberOfCars.
			while(meterCarPositionsTarget.Count < carPositionsWanted.Count)
			{
				meterCarPositionsTarget.Add(0f);
			}
			while(carPositionMovementSpeeds.Count < carPositionsWanted.Count)
			{
				carPositionMovementSpeeds.Add(0f);
			}
			foreach(GameObject oldImage in meterCarPositionImages)
			{
				if(oldImage != null)
				{
					Destroy(oldImage);
				}
			}
			meterCarPositionImages.Clear();
			
			// Slot 0 is the player icon. Each template is switched on only while it is cloned, so
			// the clone starts active, and is then hidden again so that only the clones show.
			if (PlayerCarPositionImage != null)
			{
				PlayerCarPositionImage.gameObject.SetActive(true);
				addImageToList(PlayerCarPositionImage.gameObject);
				PlayerCarPositionImage.gameObject.SetActive(false);
			}
			else
			{
				meterCarPositionImages.Add(null);
			}
			
			// Each rival gets one slot: rival template i when it exists, otherwise the last rival
			// template, reused for every extra car. With no rival templates, the slot is null.
			for(int i = 0; i < carPositionsWanted.Count - 1; i++)
			{
				if(RivalCarPostionImages.Length > 0)
				{
					if(RivalCarPostionImages.Length > i)
					{
						RivalCarPostionImages[i].gameObject.SetActive(true);
						addImageToList(RivalCarPostionImages[i].gameObject);
						RivalCarPostionImages[i].gameObject.SetActive(false);
					}
					else
					{
						RivalCarPostionImages[RivalCarPostionImages.Length - 1].gameObject.SetActive(true);
						addImageToList(RivalCarPostionImages[RivalCarPostionImages.Length - 1].gameObject);
					}
				}
				else
				{
					meterCarPositionImages.Add(null);
				}
			}
			
			
			// The last template stays on while the loop above reuses it, so it is hidden once here
			// afterwards.
			if(RivalCarPostionImages.Length > 0)
			{
				RivalCarPostionImages[RivalCarPostionImages.Length - 1].gameObject.SetActive(false);
			}
			// Walking from the last slot down to 0 leaves the player icon as the final sibling,
			// drawn above the rival icons.
			for(int i = meterCarPositionImages.Count-1; i >= 0; i--)
			{
				if(meterCarPositionImages[i] != null)
				{
					meterCarPositionImages[i].transform.SetAsLastSibling();
				}
			}
			meterNumberOfCars = carPositionsWanted.Count;
		}
		
		meterCarPositionsTargetWanted = carPositionsWanted;
		if(setCarPositionsInstantly)
		{
			for(int i = 0; i < carPositionsWanted.Count; i++)
			{
				meterCarPositionsTarget[i] = carPositionsWanted[i];
			}
		}
	}
	
	/// <summary>
	/// Clones org under DistanceBarImage at the parent's local origin; a null clone is still
	/// appended so that slot indices match car indices.
	/// </summary>
	void addImageToList(GameObject org)
	{
		GameObject clon = GameObject.Instantiate(org, DistanceBarImage.transform.position, DistanceBarImage.transform.rotation) as GameObject;
		if(clon != null)
		{
			clon.transform.position = Vector3.zero;
			clon.transform.SetParent(DistanceBarImage.transform, false);
		}
		
		meterCarPositionImages.Add(clon);
	}
	
	
	
	/// <summary>
	/// Replaces the icon at index with a new instance of the Icons prefab matching ID. An unknown
	/// ID changes nothing, and Update positions the new icon on the next frame like any other slot.
	/// </summary>
	public void ReplaceImage(int index, string ID)
	{
		if(index < meterCarPositionImages.Count)
		{
			if(Icons.Exists (o => o.IconID == ID )) //does it have this ID?
			{
				GameObject newlyMade = GameObject.Instantiate( Icons.Find( o => o.IconID == ID ).IconPrefab , DistanceBarImage.transform , false );
				
				if(meterCarPositionImages[index])
				{
					Destroy(meterCarPositionImages[index]);
				}
				
				meterCarPositionImages[index] = newlyMade;
			}
		}
		else
		{
			Debug.LogError("Tried to replace index out of range :D");
		}
		
	}
	
}
