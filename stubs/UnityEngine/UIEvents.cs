// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction) and UnityEngine.EventSystems.UIBehaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Listeners added at run time; not copied by serialization, as in Unity.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> calls;

		protected void AddCall(Delegate call) { if (call == null) return; (calls ??= new List<Delegate>()).Add(call); }
		protected void RemoveCall(Delegate call) { calls?.Remove(call); }
		/// <summary>A copy, so a listener may remove itself while the event runs.</summary>
		protected Delegate[] Calls() { return calls == null ? Array.Empty<Delegate>() : calls.ToArray(); }
		public void RemoveAllListeners() { calls?.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { foreach (UnityAction a in Calls()) a(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components: lifecycle methods as overridable hooks.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnRectTransformDimensionsChange() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}
