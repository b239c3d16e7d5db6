// Stand-in for the UnityEditor namespace: the Editor* level editors name it but call nothing in it.
namespace UnityEditor
{
	public static class EditorApplication { }
}
