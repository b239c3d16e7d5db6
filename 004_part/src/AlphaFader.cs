using UnityEngine;

/* This script is for objects that need to fade. First it checks if the object has a material, and only fades if there is a
 * material. Then it will use that material for editing. There is a change box for tint because tinted
 * objects have a  "_TintColor" value and unlit objects have a "_Color" value.
 */

[System.Serializable]
public class AlphaFader : MonoBehaviour {
	
	// Public variables that are changeable using the Unity GUI, these are declared by public on the top line below the comment.
	public float FadeDuration = 1;
	/// <summary>
	/// Clamped to 0..1 in Start, so values set here outside that range never reach the material.
	/// </summary>
	public float MaxAlpha = 1;
	/// <summary>
	/// Forced down to MaxAlpha in Start if it is not below it, so the fade can never invert.
	/// </summary>
	public float MinAlpha;
	/// <summary>
	/// Used only in the error message; the fade always edits the renderer's first material.
	/// </summary>
	public int MaterialNumber; //this variable is not set because it has its default value (0)
	public bool FadeTint;
	
	//Private variables, using the private keyword again. These are not accessable to the end user.
	private bool HasMaterial = true; //this time we do set the value (true);
	/// <summary>
	/// Renderer.material gives this object its own material instance, so fading it leaves other
	/// objects sharing the asset untouched.
	/// </summary>
	private Material m;
	
	// Start is called to activate the script
	public virtual void Start () {
		//we carry on from before, this time setting the max alpha variable and clamping it between 0 and the max of 1
		MaxAlpha = Mathf.Clamp(MaxAlpha,0,1f);
		
		//and the same for the minimum alpha, a minimum of 0 maximum of 1
		MinAlpha = Mathf.Clamp(MinAlpha,0,1f);
		
		//as before this is a mini if statement
		MinAlpha = (MinAlpha >= MaxAlpha) ? MaxAlpha : MinAlpha;
		
		//Get the material from the renderer on this object
		m = this.gameObject.GetComponent<Renderer>().material as Material;
		
		//If there is no material
		if(!m)
		{			
			//Log the error and stop fading
			Debug.LogError("Object " + this.name + " doesn't have " + MaterialNumber + " materials!");
			// Once false, Update skips all work for the rest of this object's life.
			HasMaterial = false;
		}
	}
	
	// Update is called once per frame if the gameObject is active
	public virtual void Update () {
		// If the material has neither property that FadeTint selects, nothing changes and no error
		// is logged.
		if (HasMaterial)
		{
			//This line checks if the material has a property called "_Color", which is an unlit material
			if (!FadeTint && m.HasProperty("_Color"))
			{
				//Assign the math to a temporary variable so the code looks cleaner and we can understand it
				float t = Mathf.PingPong(Time.time, FadeDuration)/FadeDuration;
				
				//Assign the math to a temporary variable so the code looks cleaner and we can understand it
				float a = Mathf.Lerp(MaxAlpha, MinAlpha, t);
				
				//call the material and set it to whatever the current color is
				Color i = m.color;
				
				// Only alpha is replaced; the material's RGB stays as it was.
				i.a = a;
				
				//returns and assigns this to the material color, the reference
				m.color = i;
			}
			else if (FadeTint && m.HasProperty("_TintColor"))
			{	
				//This sets the color of the current element to white with the lerped alpha between max and min with a ping pong time, creating a blinking effect
				m.SetColor("_TintColor", new Color(1, 1, 1, Mathf.Lerp(MaxAlpha, MinAlpha, Mathf.PingPong(Time.time, FadeDuration)/FadeDuration)));
			}
		}
	}
}
