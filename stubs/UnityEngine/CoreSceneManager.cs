// Stand-in for Unity's UnityEngine.SceneManagement: scenes are builder actions registered by the start program; loads finish at the next frame boundary.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	internal sealed class SceneData
	{
		public string Name;
		public int BuildIndex = -1;
		public bool Loaded;
	}

	public struct Scene : IEquatable<Scene>
	{
		internal readonly SceneData m_Data;
		internal Scene(SceneData data) { m_Data = data; }

		public string name { get { return m_Data?.Name; } }
		public int buildIndex { get { return m_Data?.BuildIndex ?? -1; } }
		public bool isLoaded { get { return m_Data != null && m_Data.Loaded; } }
		public bool IsValid() { return m_Data != null; }
		/// <summary>
		/// An invalid scene gives an empty array in this stub, while Unity throws an
		/// ArgumentException for a scene that is not loaded.
		/// </summary>
		public GameObject[] GetRootGameObjects()
		{
			var l = new List<GameObject>();
			if (m_Data != null)
				foreach (GameObject go in EngineLoop.LiveGameObjects())
					if (go.m_Scene == m_Data && go.transform.parent == null) l.Add(go);
			return l.ToArray();
		}

		public bool Equals(Scene other) { return m_Data == other.m_Data; }
		public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
		public override int GetHashCode() { return m_Data == null ? 0 : m_Data.GetHashCode(); }
		public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
	}

	public static class SceneManager
	{
		sealed class Pending { public string Name; public LoadSceneMode Mode; public AsyncOperation Op; public SceneData Unload; }

		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		static readonly List<string> s_BuildOrder = new List<string>();
		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<Pending> s_Pending = new List<Pending>();
		static SceneData s_Active, s_Building, s_DontDestroy;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		/// <summary>Start program: what a scene holds. build creates its GameObjects (Awake/OnEnable run after build returns,
		/// so fields set in build are seen in Awake). Build indexes follow the order of registration.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Builders.ContainsKey(name)) s_BuildOrder.Add(name);
			s_Builders[name] = build;
		}

		public static int sceneCount { get { return s_Loaded.Count; } }
		public static Scene GetActiveScene() { return new Scene(s_Active); }
		public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.Find(s => s.Name == name)); }
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded || scene.m_Data == s_DontDestroy) return false;
			SetActive(scene.m_Data);
			return true;
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { var op = new AsyncOperation(); return Queue(sceneName, mode, op) ? op : null; }

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!CanUnload(scene)) return null;
			var op = new AsyncOperation();
			s_Pending.Add(new Pending { Unload = scene.m_Data, Op = op });
			return op;
		}
		[Obsolete("Use SceneManager.UnloadSceneAsync.")]
		public static bool UnloadScene(string sceneName) { return UnloadScene(GetSceneByName(sceneName)); }
		/// <summary>Unloads at once, as Unity's old synchronous call did.</summary>
		[Obsolete("Use SceneManager.UnloadSceneAsync.")]
		public static bool UnloadScene(Scene scene)
		{
			if (!CanUnload(scene)) return false;
			UnloadNow(scene.m_Data);
			return true;
		}

		static bool CanUnload(Scene scene)
		{
			if (!scene.isLoaded || !s_Loaded.Contains(scene.m_Data)) { Debug.LogError("Scene to unload is invalid"); return false; }
			if (s_Loaded.Count <= 1) { Debug.LogWarning("Unloading the last loaded scene " + scene.name + " is not supported"); return false; }
			return true;
		}

		static bool Queue(string name, LoadSceneMode mode, AsyncOperation op)
		{
			if (name == null || !s_Builders.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return false;
			}
			s_Pending.Add(new Pending { Name = name, Mode = mode, Op = op });
			return true;
		}

		/// <summary>EngineLoop, at the start of a frame: finishes the loads and unloads asked for before it.</summary>
		internal static void ProcessPending()
		{
			int n = s_Pending.Count;
			for (int i = 0; i < n && s_Pending.Count > 0; i++)
			{
				Pending p = s_Pending[0];
				if (p.Unload == null && p.Op != null && !p.Op.allowSceneActivation) { p.Op.progress = 0.9f; return; }
				s_Pending.RemoveAt(0);
				if (p.Unload != null) { if (p.Unload.Loaded && s_Loaded.Contains(p.Unload)) UnloadNow(p.Unload); }
				else Load(p.Name, p.Mode);
				p.Op?.Complete();
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData old in s_Loaded.ToArray()) UnloadNow(old);
				Time.s_LevelLoadTime = Time.s_Time;
			}
			var sd = new SceneData { Name = name, BuildIndex = s_BuildOrder.IndexOf(name) };
			s_Loaded.Add(sd);
			SceneData before = s_Active;
			if (mode == LoadSceneMode.Single || s_Active == null) s_Active = sd;
			SceneData outer = s_Building;
			s_Building = sd;
			EngineLoop.BeginDefer();
			try { s_Builders[name](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_Building = outer; }
			sd.Loaded = true;
			EngineLoop.EndDefer();
			if (s_Active != before && activeSceneChanged != null) Messages.Guard(() => activeSceneChanged(new Scene(before), new Scene(s_Active)));
			if (sceneLoaded != null) Messages.Guard(() => sceneLoaded(new Scene(sd), mode));
		}

		static void UnloadNow(SceneData sd)
		{
			foreach (GameObject go in new Scene(sd).GetRootGameObjects()) EngineLoop.DestroyNow(go);
			sd.Loaded = false;
			s_Loaded.Remove(sd);
			if (s_Active == sd) SetActive(s_Loaded.Count > 0 ? s_Loaded[0] : null);
			if (sceneUnloaded != null) Messages.Guard(() => sceneUnloaded(new Scene(sd)));
		}

		static void SetActive(SceneData sd)
		{
			if (s_Active == sd) return;
			SceneData before = s_Active;
			s_Active = sd;
			if (activeSceneChanged != null) Messages.Guard(() => activeSceneChanged(new Scene(before), new Scene(sd)));
		}

		/// <summary>The scene a new GameObject belongs to: the one being built, else the active one (an empty one is made if none).</summary>
		internal static SceneData SceneForNewObject()
		{
			if (s_Building != null) return s_Building;
			if (s_Active == null)
			{
				// When no scene is active or being built, a new object gets an empty scene named
				// Untitled, made on the spot with build index -1. In a Unity player some scene is
				// always loaded.
				s_Active = new SceneData { Name = "Untitled", Loaded = true };
				s_Loaded.Add(s_Active);
			}
			return s_Active;
		}

		internal static void MoveToDontDestroy(GameObject root)
		{
			if (s_DontDestroy == null) s_DontDestroy = new SceneData { Name = "DontDestroyOnLoad", Loaded = true };
			root.transform.SetScene(s_DontDestroy);
		}

		/// <summary>EngineLoop.Reset: no scenes, nothing pending; registered builders stay.</summary>
		internal static void Reset()
		{
			s_Loaded.Clear(); s_Pending.Clear();
			s_Active = s_Building = s_DontDestroy = null;
			sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
		}
	}
}
