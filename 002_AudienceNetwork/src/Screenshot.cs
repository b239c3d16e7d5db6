/*
 * Renders the main camera into a 2048x2048 offscreen target and reads the result back into a
 * texture, which can also be written to disk as PNG. The instance part shows one car from
 * CarsToShoot at a time, and the "a" key saves a shot named after the active car and the current
 * time.
 */
using UnityEngine;

public class Screenshot : MonoBehaviour {

	public GameObject[] CarsToShoot;

	private Vector3 orgPos;
	private GameObject curCar;
	private int curIndex = -1;

	public static Texture2D TakeScreenShot()
	{
		return workScreenshot();
	}
	
	private static Texture2D workScreenshot()
	{
		int width = 2048;  
		int height = 2048;
		Camera cam = Camera.main;
		RenderTexture targetTexture = new RenderTexture (width, height, 32);
		cam.targetTexture = targetTexture;
		Texture2D screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false);
		cam.Render();
		// ReadPixels copies from RenderTexture.active, so the target must be made active after
		// rendering and before reading.
		RenderTexture.active = targetTexture;
		screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		screenShot.Apply();
		
		// Returns the camera to screen output and releases the temporary render texture.
		cam.targetTexture = null;
		RenderTexture.active = null;
		Destroy(targetTexture);
		
		return screenShot;
	}
	
	public static Texture2D SaveScreenshotToFile(string fileName)
	{
		
		Texture2D s2d = workScreenshot();
	    byte[] bytes = s2d.EncodeToPNG();
	    System.IO.File.WriteAllBytes(fileName, bytes);
		return s2d;
	}


	public void takeSnap()
	{
		string name = CarsToShoot[curIndex].name;
		SaveScreenshotToFile("GUI_Car_" + name + "_" + System.DateTime.Now.Hour + "_" +  System.DateTime.Now.Minute + "_"  + System.DateTime.Now.Second + ".png");
	}

	/// <summary>
	/// Steps through the cars with wrap-around: with 3 cars, index 2 plus 1 becomes 0, and the
	/// initial -1 plus 1 shows car 0. The previous car is hidden before the new one is shown.
	/// </summary>
	public void changeCar(int dir)
	{
		if(CarsToShoot.Length > 0)
		{
			int oldIndex = curIndex;
			curIndex += dir;
			if(curIndex < 0)
			{
				curIndex = CarsToShoot.Length - 1;
			}
			
			if(curIndex >= CarsToShoot.Length)
			{
				curIndex = 0;
			}
			
			if(oldIndex >= 0)
			{
				CarsToShoot[oldIndex].SetActive(false);
				Debug.Log("DERP I = " + oldIndex + " CarsToShoot [i] = " + CarsToShoot[oldIndex].activeSelf);
			}
			CarsToShoot[curIndex].SetActive(true);
		}
	}

	void Start()
	{
		changeCar(1);
	}


	void Update () 
	{
		if(Input.GetKeyDown("a"))
		{
			takeSnap();
		}
	}
}
