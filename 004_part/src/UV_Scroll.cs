/*
 * Scrolls texture offsets on one of the renderer's materials each frame while it is visible, for
 * the main texture, bump map and cube map slots as enabled. Unless Standalone is set, the speed is
 * scaled by CarRaceVisuals' current speed whenever that instance exists.
 */
using UnityEngine;

[System.Serializable]
public class UV_Scroll : MonoBehaviour
{
    public float scrollSpeedX=0.5f;
    public float scrollSpeedY=0.5f;
    
    public bool ScrollMainTexture=true;
    public bool ScrollBumpMap;
    public bool ScrollCubeMap;
    
    public int MaterialNumber;
	public bool Standalone;

    private Renderer r;
    Vector2 offset;

    public  void Start()
    {
        // MaterialNumber must be below the renderer's material count; when it is not, this only
        // logs.
        if(gameObject.GetComponent<Renderer>().materials.Length<=MaterialNumber)Debug.LogError("Object "+name+" doesn't have "+MaterialNumber+" materials!");
        r = GetComponent<Renderer>();
        // offset starts from the material's current offset, so scrolling continues from whatever
        // offset was already set.
        offset = r.materials[MaterialNumber].mainTextureOffset;
    }

    // Update is called once per frame
    public void Update()
    {
        if (!r.isVisible) return;
        
        // apply offset animation
		if(CarRaceVisuals.I && !Standalone)
		{
			offset.x +=  (Time.deltaTime * scrollSpeedX) * CarRaceVisuals.I.currentSpeed;
	       	offset.y += (Time.deltaTime * scrollSpeedY) * CarRaceVisuals.I.currentSpeed;
		}
		else
		{
			offset.x +=  (Time.deltaTime * scrollSpeedX);
	       	offset.y += (Time.deltaTime * scrollSpeedY);
		}
        
   
        
       //Update Texture
        if(ScrollMainTexture)r.materials[MaterialNumber].SetTextureOffset("_MainTex", offset);
        if(ScrollBumpMap)r.materials[MaterialNumber].SetTextureOffset("_BumpMap", offset);
        if(ScrollCubeMap)r.materials[MaterialNumber].SetTextureOffset("_Cube", offset);
			
    }
}
