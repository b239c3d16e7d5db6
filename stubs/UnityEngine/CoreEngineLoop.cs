// Stand-in for Unity's player loop: the host API that the start program and tests drive (Frame, RunFrames, Reset), and the object lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// One Frame(): Time advances by FrameStep (scaled by timeScale); pending scene loads finish; Start of new scripts;
	/// FixedUpdate for each fixed step due (with WaitForFixedUpdate coroutines); Update; coroutines; Invoke timers;
	/// LateUpdate; WaitForEndOfFrame coroutines; Destroy calls take effect.
	/// </summary>
	public static class EngineLoop
	{
		/// <summary>
		/// Every frame advances game time by exactly this step, where Unity uses the measured time
		/// between frames, so game time here follows only the frames run and timeScale.
		/// </summary>
		public const float FrameStep = 1f / 30f;

		/// <summary>Set by Application.Quit; RunFrames stops and OnApplicationQuit is sent.</summary>
		public static bool QuitRequested { get; internal set; }
		/// <summary>URLs passed to Application.OpenURL.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<ScriptableObject> s_Scriptables = new List<ScriptableObject>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Type[]> s_Required = new Dictionary<Type, Type[]>();
		internal static int s_AssetDepth, s_DeferDepth;
		static bool s_QuitSent;

		public static void Frame()
		{
			Time.Advance(FrameStep);
			Input.NextFrame();
			SceneManager.ProcessPending();
			RunStarts();
			float fdt = Time.fixedDeltaTime;
			while (fdt > 0f && Time.s_FixedTime + fdt <= Time.s_Time + 1e-5f)
			{
				Time.s_FixedTime += fdt;
				Time.s_InFixedStep = true;
				try { CallAll(m => m.FixedUpdate); Physics.Simulate(fdt); Coroutines.RunPhase(Coroutines.FixedPhase); }
				finally { Time.s_InFixedStep = false; }
			}
			CallAll(m => m.Update);
			Coroutines.RunPhase(Coroutines.UpdatePhase);
			Coroutines.RunInvokes();
			CallAll(m => m.LateUpdate);
			Coroutines.RunPhase(Coroutines.EndOfFramePhase);
			RunDestroyQueue();
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			if (QuitRequested && !s_QuitSent) SendApplicationQuit();
		}

		/// <summary>Runs up to n frames, fewer if Application.Quit is called; returns the number run.</summary>
		public static int RunFrames(int n)
		{
			int i = 0;
			while (i < n && !QuitRequested) { Frame(); i++; }
			if (QuitRequested && !s_QuitSent) SendApplicationQuit();
			return i;
		}

		/// <summary>Drops every object, scene, coroutine and timer without callbacks; time back to 0; PlayerPrefs re-read from
		/// the file; scene builders and Resources builders stay registered, sceneLoaded/… subscribers are cleared.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects) { go.m_Destroyed = true; foreach (Component c in go.m_Components) c.m_Destroyed = true; }
			foreach (ScriptableObject so in s_Scriptables) so.m_Destroyed = true;
			s_Objects.Clear(); s_Behaviours.Clear(); s_Scriptables.Clear(); s_StartQueue.Clear(); s_Deferred.Clear(); s_DestroyQueue.Clear();
			s_AssetDepth = s_DeferDepth = 0;
			Coroutines.Reset();
			Time.Reset();
			SceneManager.Reset();
			Resources.Reset();
			Physics.Reset();
			PlayerPrefs.Reload();
			// Unity instead seeds Random from a varying value at startup.
			Random.InitState(1); // each launch draws the same sequence, so runs repeat
			OpenedUrls.Clear();
			QuitRequested = false;
			s_QuitSent = false;
		}

		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Awoken && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
					Messages.Call(mb, mb.m_Messages.OnApplicationPause, new object[] { paused });
		}

		/// <summary>OnApplicationQuit on every script, PlayerPrefs saved, then every object destroyed (OnDisable, OnDestroy), as when Unity quits.</summary>
		public static void SendApplicationQuit()
		{
			QuitRequested = true;
			s_QuitSent = true;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Awoken && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
					Messages.Call(mb, mb.m_Messages.OnApplicationQuit);
			PlayerPrefs.Save();
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.transform.parent == null) DestroyNow(go);
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			if (s_AssetDepth > 0) { go.m_IsAsset = true; return; }
			go.m_Scene = SceneManager.SceneForNewObject();
			s_Objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (!go.m_Destroyed) yield return go;
		}

		internal static int RootIndex(GameObject go)
		{
			int i = 0;
			foreach (GameObject g in s_Objects)
			{
				if (g == (object)go) return i;
				if (!g.m_Destroyed && g.m_Scene == go.m_Scene && g.transform.parent == null) i++;
			}
			return 0;
		}

		/// <summary>Objects of a type for FindObject(s)OfType: components of active objects (enabled or not), and live ScriptableObjects.</summary>
		internal static IEnumerable<Object> LiveObjects(Type type)
		{
			foreach (GameObject go in LiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
			foreach (ScriptableObject so in s_Scriptables.ToArray()) if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
		}

		internal static Type[] RequiredComponents(Type type)
		{
			if (s_Required.TryGetValue(type, out Type[] r)) return r;
			var l = new List<Type>();
			foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true)) if (a.m_Type0 != null) l.Add(a.m_Type0);
			return s_Required[type] = l.ToArray();
		}

		// ---- lifecycle ----

		internal static void Track(Component c)
		{
			if (c is Rigidbody rb && !c.m_GameObject.m_IsAsset) Physics.s_Bodies.Add(rb);
			if (!(c is MonoBehaviour mb) || c.m_GameObject.m_IsAsset) return;
			mb.m_Messages = Messages.For(mb.GetType());
			s_Behaviours.Add(mb);
		}

		internal static void ComponentAdded(Component c)
		{
			Track(c);
			if (c is MonoBehaviour mb && mb.m_Messages != null && c.m_GameObject.activeInHierarchy) Activate(mb);
		}

		/// <summary>A ScriptableObject comes alive: Awake, OnEnable.</summary>
		internal static void Enliven(ScriptableObject so)
		{
			s_Scriptables.Add(so);
			Messages m = Messages.For(so.GetType());
			Messages.Call(so, m.Awake);
			Messages.Call(so, m.OnEnable);
		}

		/// <summary>While a scene is built, Awake/OnEnable wait until the build returns.</summary>
		internal static void BeginDefer() { s_DeferDepth++; }
		internal static void EndDefer()
		{
			if (--s_DeferDepth > 0) return;
			MonoBehaviour[] list = s_Deferred.ToArray();
			s_Deferred.Clear();
			foreach (MonoBehaviour mb in list)
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Activate(mb);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				if (s_DeferDepth > 0) { s_Deferred.Add(mb); return; }
				mb.m_Awoken = true;
				Messages.Call(mb, mb.m_Messages.Awake);
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
			}
			if (mb.m_Enabled && !mb.m_EnabledCalled)
			{
				mb.m_EnabledCalled = true;
				Messages.Call(mb, mb.m_Messages.OnEnable);
				if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (!mb.m_EnabledCalled) return;
			mb.m_EnabledCalled = false;
			Messages.Call(mb, mb.m_Messages.OnDisable);
		}

		/// <summary>The object's active-in-hierarchy state changed: OnEnable (Awake first if new) or OnDisable through the subtree.</summary>
		internal static void Propagate(GameObject go, bool active)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_Messages == null) continue;
				if (active) { if (go.activeInHierarchy) Activate(mb); }
				else { Deactivate(mb); Coroutines.Stop(mb, co => true); }
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf && (!active || child.m_GameObject.activeInHierarchy)) Propagate(child.m_GameObject, active);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb.m_Messages == null || !mb.m_Awoken || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled) Activate(mb); else Deactivate(mb);
		}

		static void RunStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				MonoBehaviour[] batch = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started || !mb.m_EnabledCalled || mb.m_PendingDestroy || mb.m_GameObject.m_PendingDestroy) continue;
					mb.m_Started = true;
					if (Messages.Call(mb, mb.m_Messages.Start) is IEnumerator routine) Coroutines.Start(mb, routine, "Start");
				}
			}
		}

		static void CallAll(Func<Messages, MethodInfo> pick)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				MethodInfo m = pick(mb.m_Messages);
				if (m != null && mb.m_Started && mb.m_EnabledCalled && !mb.m_Destroyed) Messages.Call(mb, m);
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float t)
		{
			if (t <= 0f) obj.m_PendingDestroy = true;
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}

		static void RunDestroyQueue()
		{
			while (true)
			{
				List<KeyValuePair<Object, float>> due = s_DestroyQueue.FindAll(kv => kv.Value <= Time.time);
				if (due.Count == 0) return;
				s_DestroyQueue.RemoveAll(kv => kv.Value <= Time.time);
				foreach (KeyValuePair<Object, float> kv in due) if (!kv.Key.m_Destroyed) DestroyNow(kv.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			switch (obj)
			{
				case GameObject go: DestroyGameObject(go); break;
				case Transform t: Debug.LogError("Can't destroy Transform component of '" + t.name + "'."); break;
				case Component c: DestroyComponent(c); break;
				case ScriptableObject so:
					Messages m = Messages.For(so.GetType());
					Messages.Call(so, m.OnDisable);
					Messages.Call(so, m.OnDestroy);
					so.m_Destroyed = true;
					s_Scriptables.Remove(so);
					break;
				default: obj.m_Destroyed = true; break;
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.activeInHierarchy) Propagate(go, false);
			var all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed)
					{
						Coroutines.Stop(mb, co => true);
						Coroutines.CancelInvoke(mb, null);
						if (mb.m_Awoken) Messages.Call(mb, mb.m_Messages.OnDestroy);
					}
			go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
			foreach (GameObject g in all)
			{
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components) c.m_Destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.m_Transform.m_Children) Collect(c.m_GameObject, into);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.m_GameObject.activeInHierarchy) Deactivate(mb);
				Coroutines.Stop(mb, co => true);
				Coroutines.CancelInvoke(mb, null);
				if (mb.m_Awoken) Messages.Call(mb, mb.m_Messages.OnDestroy);
			}
			c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
		}
	}
}
