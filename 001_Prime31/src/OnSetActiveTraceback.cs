/*
 * Logs an error on every enable and disable to trace activation.
 */
using UnityEngine;

public class OnSetActiveTraceback : MonoBehaviour
{
	void OnEnable()
	{
		Debug.LogError("TRACE ENABLE");
	}

	void OnDisable()
	{
		Debug.LogError("TRACE DISABLE");
	}
}
