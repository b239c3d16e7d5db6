// Stand-in for Unity's MonoBehaviour: coroutines, Invoke timers, print; lifecycle messages are found by name (Messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_EnabledCalled, m_Started, m_StartQueued;
		internal Messages m_Messages;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return Coroutines.Start(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_Root == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_MethodName == methodName); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		public void Invoke(string methodName, float time) { Coroutines.AddInvoke(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Coroutines.AddInvoke(this, methodName, time, repeatRate > 0f ? repeatRate : 0.0001f); }
		public void CancelInvoke() { Coroutines.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Coroutines.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return Coroutines.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Coroutines.IsInvoking(this, methodName); }
	}

	/// <summary>The message methods of one script type, found by name (private ones and base classes' too), cached per type.</summary>
	internal sealed class Messages
	{
		public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit;
		static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		public static Messages For(Type t)
		{
			if (s_Cache.TryGetValue(t, out Messages m)) return m;
			m = new Messages
			{
				Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
				Update = Find(t, "Update", 0), LateUpdate = Find(t, "LateUpdate", 0), FixedUpdate = Find(t, "FixedUpdate", 0),
				OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0),
				OnApplicationPause = Find(t, "OnApplicationPause", 1), OnApplicationQuit = Find(t, "OnApplicationQuit", 0),
			};
			s_Cache[t] = m;
			return m;
		}

		static MethodInfo Find(Type t, string name, int argc)
		{
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argc && !m.IsAbstract) return m;
			return null;
		}

		/// <summary>A method by name taking 0 or 1 parameter, for SendMessage, Invoke and StartCoroutine(string).</summary>
		public static MethodInfo FindMethod(Type t, string name)
		{
			var key = new KeyValuePair<Type, string>(t, name);
			if (s_Methods.TryGetValue(key, out MethodInfo m)) return m;
			m = Find(t, name, 0) ?? Find(t, name, 1);
			s_Methods[key] = m;
			return m;
		}

		/// <summary>Calls a message; an exception is logged, as Unity does, and the frame goes on.</summary>
		public static object Call(Object target, MethodInfo m, object[] args = null)
		{
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
			return null;
		}

		/// <summary>SendMessage and Invoke: a method that returns IEnumerator runs as a coroutine of that script, as in Unity.</summary>
		public static void CallOrStart(MonoBehaviour mb, MethodInfo m, object[] args = null)
		{
			if (Call(mb, m, args) is IEnumerator routine) Coroutines.Start(mb, routine, m.Name);
		}

		/// <summary>An engine callback to script delegates (sceneLoaded, AsyncOperation.completed): an exception is logged.</summary>
		public static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
