// Stand-in for Unity's UnityEngine.Rendering enums that the scripts name (AmbientMode, held by RenderSettings).
namespace UnityEngine.Rendering
{
	public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
