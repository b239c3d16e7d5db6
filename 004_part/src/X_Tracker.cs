/*
 * Keeps this object's x equal to ObjectToTrack's x every frame. On InitGame it raises a record
 * marker to Game's record distance and sets its text label.
 */
using UnityEngine;


[System.Serializable]
public class X_Tracker : MonoBehaviour
{
    public Transform ObjectToTrack;
	public Transform MyRecordObject;
	
	public string RecordText= "Your personal Record: ";
	public TextMesh MyText;
	
	private Game g;
	
    //record
    private int prec;

    private Transform mt;

    public void Start()
    {
        // Start needs Game.I to exist already, and InitGame reuses this reference.
        g = Game.I;
        prec = g.atRecDist;
        mt = gameObject.transform;
		
		
    }

    public void Update()
    {
		if(ObjectToTrack)
		{
        mt.position = new Vector3(ObjectToTrack.position.x,mt.position.y,mt.position.z);
		}
    }
	
	public void InitGame()
	{
		 prec = g.atRecDist;
        // A record of zero or less leaves the marker and text unchanged.
        if (MyRecordObject && prec > 0)
        {
            MyRecordObject.position = new Vector3(MyRecordObject.position.x, prec,MyRecordObject.position.z);
            if(MyText)MyText.text = RecordText+prec;
        }
	}
}
