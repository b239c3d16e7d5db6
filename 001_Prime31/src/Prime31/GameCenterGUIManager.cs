/*
 * Declares an empty Prime31 class deriving from MonoBehaviourGUI, adding no members.
 */
namespace Prime31
{
	public class GameCenterGUIManager : MonoBehaviourGUI
	{
	}
}
