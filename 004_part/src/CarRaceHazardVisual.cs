using UnityEngine;

[System.Serializable]
public class CarRaceHazardVisual : MonoBehaviour {
	
	//Private variables, using the private keyword again. These are not accessable to the end user.
	private Vector3 hangPoint = Vector3.zero;
	private Vector3 escapePoint = Vector3.zero;
	private float mySpeed = 1f;
	private float myPosition;
	
	// Use this for initialization
	public virtual void Start () {
		//This has no code, but is here for clarity
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if(myPosition >=0)
		{
			// Lane target is hangPoint.x plus the lane index times twice RivalSpacing; lane 2 with
			// spacing 1 sits 4 units right.
			float xPos = Mathf.Lerp(this.transform.position.x, hangPoint.x+myPosition*(CarRaceVisuals.I.RivalSpacing*2f), Time.deltaTime);
			// Lerping by deltaTime each frame eases in exponentially, so the hazard approaches the
			// lane without exactly reaching it.
			Vector3 pos = this.transform.position;
			pos.x = xPos;
			this.transform.position = pos;
		}
		else
		this.transform.position = Vector3.Lerp(this.transform.position, escapePoint, Time.deltaTime);
	}

	public virtual void Init(Vector3 hang, Vector3 escape, float speed, int pos)
	{
		hangPoint = hang;
		// Stored but not read by the movement in Update.
		mySpeed = speed;
		myPosition = pos;
		escapePoint = escape;
	}
	
	public virtual void SetHazardPosition(int p)
	{
		myPosition = p;
	}
	
	public virtual void RemoveSelf(float t)
	{
		// A negative position switches Update to sliding toward the escape point until destruction
		// after t seconds.
		myPosition = -1;
		Destroy(this.gameObject, t);
	}
}
