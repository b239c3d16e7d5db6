// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction, persistent calls) and UnityEngine.EventSystems.UIBehaviour.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

	/// <summary>
	/// A call set in the inspector: a target object, a method name and at most one fixed argument. It is serialized, so a
	/// copy of the object keeps it, pointed at the copy's target when the target is copied too.
	/// </summary>
	[Serializable]
	public class PersistentCall
	{
		public Object m_Target;
		public string m_MethodName;
		public PersistentListenerMode m_Mode;
		public Object m_ObjectArgument;
		public int m_IntArgument;
		public float m_FloatArgument;
		public string m_StringArgument;
		public bool m_BoolArgument;

		internal void Invoke(object[] eventArgs)
		{
			if (Object.IsNull(m_Target)) return;
			object[] args;
			switch (m_Mode)
			{
				case PersistentListenerMode.Void: args = new object[0]; break;
				case PersistentListenerMode.Object: args = new object[] { Object.IsNull(m_ObjectArgument) ? null : m_ObjectArgument }; break;
				case PersistentListenerMode.Int: args = new object[] { m_IntArgument }; break;
				case PersistentListenerMode.Float: args = new object[] { m_FloatArgument }; break;
				case PersistentListenerMode.String: args = new object[] { m_StringArgument }; break;
				case PersistentListenerMode.Bool: args = new object[] { m_BoolArgument }; break;
				default: args = eventArgs; break;
			}
			MethodInfo m = Find(m_Target.GetType(), m_MethodName, args);
			if (m == null) { Debug.LogError("Missing method " + m_MethodName + " on " + m_Target.GetType().Name); return; }
			try { m.Invoke(m_Target, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		static MethodInfo Find(Type t, string name, object[] args)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name != name || ps.Length != args.Length) continue;
				if (ps.Length == 0 || args[0] == null || ps[0].ParameterType.IsInstanceOfType(args[0])) return m;
			}
			return null;
		}
	}

	/// <summary>Persistent calls are serialized and copied; listeners added at run time are not, as in Unity.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] List<Delegate> calls;

		protected void AddCall(Delegate call) { if (call == null) return; (calls ??= new List<Delegate>()).Add(call); }
		protected void RemoveCall(Delegate call) { calls?.Remove(call); }
		/// <summary>A copy, so a listener may remove itself while the event runs.</summary>
		protected Delegate[] Calls() { return calls == null ? Array.Empty<Delegate>() : calls.ToArray(); }
		/// <summary>The persistent calls run first, then the run-time listeners.</summary>
		protected void InvokePersistent(object[] args) { foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke(args); }
		public void RemoveAllListeners() { calls?.Clear(); }
		public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
		public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].m_Target; }
		public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].m_MethodName; }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { InvokePersistent(new object[0]); foreach (UnityAction a in Calls()) a(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (UnityAction<T0> a in Calls()) a(arg0); }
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
