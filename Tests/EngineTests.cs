using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What the engine stand-in must do for the scripts' scenes to work: a prefab's inspector calls survive a copy.
public class EngineTests
{
	[Fact]
	public void ButtonInsideACopiedPrefabCallsTheCopysMethod()
	{
		var prefab = new GameObject("WebTest");
		prefab.SetActive(false);
		var panel = prefab.AddComponent<WebTestUI>();
		var close = GameHost.Make("Close", prefab.transform).AddComponent<Button>();
		UnityEventTools.AddVoidPersistentListener(close.onClick, panel.ClosePanel);

		var copy = Object.Instantiate(prefab);
		copy.GetComponentInChildren<Button>(true).onClick.Invoke();
		Launch.Frames(1);

		Assert.False(copy);
		Assert.True(prefab);
	}
}
