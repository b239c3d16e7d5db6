using UnityEngine;

[System.Serializable]
public class CarRaceGoalVisual : MonoBehaviour {
	
	// Public variables that are changeable using the Unity GUI, these are declared by public on the top line below the comment.
	public float DeclerationTime = 2f;
	public float StopTime = 2f;
	public Transform SweetSpot;
	
	//Private variables
	private Vector3 hangPoint = Vector3.zero;
	/// <summary>
	/// Race speed captured in Init; the slowdown lerps from this to 0.
	/// </summary>
	private float startSpeed = 1f;
	private float startTime = 1f;
	private Vector3 startPoint;
	private bool inited;
	private bool passed;
	private float m_waitTime = 1f;
	private float m_speed = 1f;
	
	// Use this for initialization
	public virtual void Start () {
		//This has no code, but is here for clarity
	}
	
	// Update is called once per frame
	public virtual void Update () {
		//If the object has been initialised
		if(inited)
		{
			// Phase two: glide on to the adjusted hang point while race speed drops to zero.
			if(passed)//This checks if the object has passed its hangpoint
			{
				//Lerps the goal visual to a new position if it has passed its first position
				float t = (Time.time-startTime)/DeclerationTime;
				this.transform.position = Vector3.Lerp(startPoint, hangPoint, t);
				// Writes the shared race speed every frame until t reaches 1, so the whole race
				// slows with the goal.
				CarRaceVisuals.I.currentSpeed = Mathf.Lerp(startSpeed, 0, t);
				// Stopping here leaves the goal and speed at their final values and lets
				// RemoveSelf destroy it.
				if(t >= 1)
				inited = false;
			}
			else
			{
				//Calculate the speed for the object to travel this frame and store it in a variable
				float thisFrame = m_speed * Time.deltaTime;
				
				//Set the position of this transform to the current position, moving towards the hangpoint (where the car stops) at the thisFrame speed
				this.transform.position = Vector3.MoveTowards(this.transform.position, hangPoint, thisFrame);
				
				//If the position of the goal is the same as the position where the hangpoint will be
				if(transform.position==hangPoint)
				{
					//the new hang point is the hang point plus any position offset between the goal and the hang point
					hangPoint += transform.position - SweetSpot.position;
					
					//store a new start point as the goals current position
					startPoint = transform.position;
					startTime = Time.time;
					//save the goal as having had its go!
					passed = true;
				}
			}
		}

	}
	
	//Initialise the script with a hangpoint for the object to be unpositioned at
	public virtual void Init(Vector3 hang, float waitTime)
	{
		//If the thing to show the car where to go doesnt exist, don't show it
		if(SweetSpot != null)
		{
			passed = false;
			// Resets the stored wait time to 1; the waitTime argument is not stored.
			m_waitTime = 1;
			hangPoint = hang;
			startPoint = this.transform.position;
			// Speed equals the start distance, so phase one takes about one second whatever the
			// distance.
			m_speed = Vector3.Distance(hang, startPoint);
			startSpeed = CarRaceVisuals.I.currentSpeed;
			// Reset here and again on arrival, so phase two measures from arrival.
			startTime = Time.time;
			inited = true;
		}
		else
		{
			Debug.LogError("GoalObject has no SweetSpot set. Deleting Goal.");
			Destroy(this.gameObject);
		}
	}
	
	/// <summary>
	/// Does nothing while the goal is still animating, so a running slowdown is never cut short.
	/// </summary>
	public virtual void RemoveSelf(float t)
	{
		if(!inited)
		Destroy(this.gameObject, t);
	}
}
