// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout): nothing is shown and no button is ever pressed.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption(string kind, float value) { }
	}

	public static class GUI
	{
		public static Color color = Color.white;
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) => false;
		public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
		public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
	}
}
