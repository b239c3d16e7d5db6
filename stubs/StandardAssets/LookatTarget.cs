// Stand-in for the Standard Assets camera LookatTarget (UnityStandardAssets.Cameras): holds its target.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
	public class LookatTarget : MonoBehaviour
	{
		public Transform Target { get; private set; }

		public void SetTarget(Transform newTransform) => Target = newTransform;
	}
}
