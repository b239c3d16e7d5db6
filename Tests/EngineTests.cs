using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What the engine stand-in must do for the scripts' scenes to work: a prefab's inspector calls survive a copy; bodies
// move, meet triggers and stop at solid colliders.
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

	[Fact]
	public void BodyMovesThroughATriggerAndStopsAtAWall()
	{
		var body = new GameObject("Body");
		body.AddComponent<BoxCollider>();
		var rb = body.AddComponent<Rigidbody>();
		rb.useGravity = false;
		rb.velocity = new Vector3(0f, 0f, 6f);
		var gate = new GameObject("Gate");
		gate.transform.position = new Vector3(0f, 0f, 3f);
		gate.AddComponent<BoxCollider>().isTrigger = true;
		var events = new System.Collections.Generic.List<string>();
		var trigger = gate.AddComponent<DelegateTrigger>();
		trigger.onTriggerEnter = (c, p) => events.Add("enter " + c.name);
		trigger.onTriggerExit = (c, p) => events.Add("exit " + c.name);
		var wall = new GameObject("Wall");
		wall.transform.position = new Vector3(0f, 0f, 8f);
		wall.AddComponent<BoxCollider>();

		Launch.Frames(90);

		Assert.Equal(new[] { "enter Body", "exit Body" }, events);
		Assert.Equal(7f, body.transform.position.z, 2);
		Assert.Equal(0f, rb.velocity.z);
	}
}
