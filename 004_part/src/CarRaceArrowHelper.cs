using UnityEngine;

[System.Serializable]
public class CarRaceArrowHelper : MonoBehaviour {
	
	// Public variables that are changeable using the Unity GUI, these are declared by public on the top line below the comment.
	public  Renderer MyRenderer;
	public  Animation MyAnimation;
	public  Transform MyTransform;
	/// <summary>
	/// Shift applied per unit of aspect change: at height/width 4:3 (1.333) the offset is 0, at
	/// 16:9 (1.778) it is the full -0.4.
	/// </summary>
	public float BacktrackNumberForThinScreen = -0.4f;
	
	// Use this for initialization
	public virtual void Start () 
	{
		//Because the game is scalable vertically, we need to recalibrate the arrow indication lights for a singular width!
		
		//Grab the x position from the transform, its our only number to change
		float xPos = this.transform.localPosition.x;
		
		//Adds the multiplied value of the current screen height/width to the initial position
		xPos += BacktrackNumberForThinScreen*(((Screen.height/(Screen.width*1f))-1.3333334f)/0.44444445f);
		
		//Assigns this value to the position, changing the localPosition vector of the arrow to get the correct orientation
		Vector3 pos = this.transform.localPosition;
		// Only x is adjusted so the arrow keeps its authored y and z.
		pos.x = xPos;
		// The offset is applied once in Start; resizing the screen later does not move the arrow
		// again.
		this.transform.localPosition = pos;
		
		//If the instance of the script is not null
		if(CarRaceVisuals.I != null)
		{
			//Call the register arrow function passing in the required parameters
			CarRaceVisuals.I.RegisterArrow(MyAnimation, MyRenderer, MyTransform);
		}
		else
		//Otherwise say the arrow wasn't registered
		Debug.LogError("CarRaceArrowHelper can't find CarRaceVisuals.I");
	}
}
