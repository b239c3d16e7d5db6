using UnityEngine;
[System.Serializable]
public class SpriteSheetAnimator : MonoBehaviour
{
	//SpriteSheetAnimator.cs For sprite sheets
	public int colCount   = 4; //Number of images in the sheet (columns)
	public int rowCount   = 4; // number of rows
	public int rowNumber  = 0; //Zero Indexed - Use it if you have more then one animation in one sheet
	public int colNumber  = 0; //Zero Indexed
	public int totalCells = 4; //Useful
	public int fps        = 10; //frames per second
	public Vector2 offset;

	public void Update () => SetSpriteAnimation(colCount,rowCount,rowNumber,colNumber,totalCells,fps); //for testing

	public void SetSpriteAnimation(int colCount , int rowCount , int rowNumber , int colNumber , int totalCells , int fps)
	{
		// Calculate index
		int index  = (int)(Time.time * fps);
		// repeat when exhausting all cells (Texture2D)
		index = index % totalCells;

		// Size of every cell
		float sizeX = 1.0f / colCount;
		float sizeY = 1.0f / rowCount;
		var   uv          = new Vector2(sizeX, sizeY);

		// Split into horizontal and vertical index
		var uIndex = index % colCount;
		// vIndex counts whole rows. For example, with 4 columns, index 6 gives column 2 and row 1.
		var vIndex = index / colCount;

		// Build offset
		// v coordinate is the bottom of the image in opengl so we need to invert.
		offset = new Vector2((uIndex+colNumber)*uv.x,1.0f - uv.y - (vIndex+rowNumber)*uv.y);

		// Using .material gives this renderer its own material instance.
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex",offset);
		GetComponent<Renderer>().material.SetTextureScale ("_MainTex",uv);
	}
}
