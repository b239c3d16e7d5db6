using UnityEngine;

// The level tools: the cube editor's cell, kept by the first scene's CubeIndexer (added with the race parts).
public static partial class GameHost
{
	static partial void AddToolParts(GameObject ui)
	{
		Resources.Register("Tools/CubeEater", () => new GameObject("CubeEater", typeof(CubeEater)));
		if (CubeIndexer.Get)
			CubeIndexer.Get.CubeEater = Resources.Load<GameObject>("Tools/CubeEater");
	}
}
