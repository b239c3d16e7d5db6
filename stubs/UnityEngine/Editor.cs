// Stand-in for the UnityEditor namespace: the Editor* level editors name it but call nothing in it; UnityEventTools
// sets a button's inspector calls, as the scene files hold them, for the start's composition.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEditor
{
	public static class EditorApplication { }
}

namespace UnityEditor.Events
{
	/// <summary>Adds persistent calls: the method of a target object, with at most one fixed argument.</summary>
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEventBase ev, Delegate call) { Add(ev, call, PersistentListenerMode.EventDefined, null); }
		public static void AddVoidPersistentListener(UnityEventBase ev, UnityAction call) { Add(ev, call, PersistentListenerMode.Void, null); }
		public static void AddIntPersistentListener(UnityEventBase ev, UnityAction<int> call, int argument)
		{ Add(ev, call, PersistentListenerMode.Int, null).m_IntArgument = argument; }
		public static void AddFloatPersistentListener(UnityEventBase ev, UnityAction<float> call, float argument)
		{ Add(ev, call, PersistentListenerMode.Float, null).m_FloatArgument = argument; }
		public static void AddStringPersistentListener(UnityEventBase ev, UnityAction<string> call, string argument)
		{ Add(ev, call, PersistentListenerMode.String, null).m_StringArgument = argument; }
		public static void AddBoolPersistentListener(UnityEventBase ev, UnityAction<bool> call, bool argument)
		{ Add(ev, call, PersistentListenerMode.Bool, null).m_BoolArgument = argument; }
		public static void AddObjectPersistentListener<T>(UnityEventBase ev, UnityAction<T> call, T argument) where T : UnityEngine.Object
		{ Add(ev, call, PersistentListenerMode.Object, argument); }

		static PersistentCall Add(UnityEventBase ev, Delegate call, PersistentListenerMode mode, UnityEngine.Object argument)
		{
			if (!(call.Target is UnityEngine.Object target))
				throw new ArgumentException("Could not register callback " + call.Method.Name + ": its target is not a UnityEngine.Object");
			var p = new PersistentCall { m_Target = target, m_MethodName = call.Method.Name, m_Mode = mode, m_ObjectArgument = argument };
			ev.m_PersistentCalls.Add(p);
			return p;
		}
	}
}
