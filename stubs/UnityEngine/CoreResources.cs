// Stand-in for Unity's Resources: assets read from the repository's Resources/ folder (JSON/text), or made by builders the start program registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Load(path) looks first for a builder registered with Register(path, ...), then for Resources/path.(json|txt|bytes|csv|xml):
	/// text loads as TextAsset; a ScriptableObject type (or JSON with "m_Script": "ClassName") is filled by JsonUtility;
	/// a GameObject is built from {"name":..,"components":[{"type":"ClassName","fields":{..}}],"children":[..]}.
	/// Loaded assets are cached per path, as Unity returns the same asset each time.
	/// </summary>
	public static class Resources
	{
		static readonly string[] s_Extensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };
		static readonly Dictionary<string, Func<Object>> s_Builders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static string s_FoundRoot;

		/// <summary>Start program: how the asset at path is made, e.g. a prefab. Objects created inside build are assets:
		/// they get no Awake, belong to no scene, and are copied into the scene by Instantiate.</summary>
		public static void Register(string path, Func<Object> build)
		{
			path = Norm(path);
			s_Builders[path] = build;
			s_Cache.Remove(path);
		}

		/// <summary>The Resources folder: $UNITY_RESOURCES_PATH, else "Resources" beside Assembly-CSharp.csproj found upwards from the program.</summary>
		internal static string Root
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
				if (!string.IsNullOrEmpty(env)) return env;
				if (s_FoundRoot != null) return s_FoundRoot;
				for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj")))
						return s_FoundRoot = Path.Combine(d.FullName, "Resources");
				return s_FoundRoot = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		/// <summary>
		/// Reads loose files from the Resources folder on disk, trying each extension in a fixed
		/// order. Unity instead loads only assets imported into the build. A missing path gives
		/// null in both.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			string key = s_Builders.ContainsKey(path) ? path : path + "|" + Kind(systemTypeInstance);
			if (!s_Cache.TryGetValue(key, out Object asset) || Object.IsNull(asset))
			{
				asset = Build(path, systemTypeInstance);
				if (asset == null) return null;
				s_Cache[key] = asset;
			}
			if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
			return null;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			var names = new SortedSet<string>(StringComparer.Ordinal);
			string root = Path.GetFullPath(Root), dir = Path.Combine(root, path);
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
					if (Array.IndexOf(s_Extensions, Path.GetExtension(f).ToLowerInvariant()) >= 0)
					{
						string rel = f.Substring(root.Length).Replace('\\', '/').Trim('/');
						names.Add(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
					}
			foreach (string b in s_Builders.Keys) if (path.Length == 0 || b.StartsWith(path + "/")) names.Add(b);
			var list = new List<Object>();
			foreach (string n in names)
			{
				Object o = Load(n, systemTypeInstance);
				if (o != null) list.Add(o);
			}
			return Object.TypedArray(systemTypeInstance, list);
		}

		/// <summary>
		/// Unloads nothing and returns an operation that is already complete. Unity instead frees
		/// unreferenced assets and finishes the operation later.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		internal static void Reset() { s_Cache.Clear(); }

		static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }
		static string Kind(Type t) { return typeof(ScriptableObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject) || t == typeof(TextAsset) ? t.FullName : "any"; }

		static Object Build(string path, Type type)
		{
			if (s_Builders.TryGetValue(path, out Func<Object> builder))
			{
				Object made;
				EngineLoop.s_AssetDepth++;
				try { made = builder(); }
				finally { EngineLoop.s_AssetDepth--; }
				return made;
			}
			string file = null;
			foreach (string ext in s_Extensions)
				if (File.Exists(Path.Combine(Root, path + ext))) { file = Path.Combine(Root, path + ext); break; }
			if (file == null) return null;
			string assetName = Path.GetFileNameWithoutExtension(file);
			if (type == typeof(TextAsset) || Path.GetExtension(file) != ".json") return new TextAsset(File.ReadAllBytes(file)) { name = assetName };
			string text = File.ReadAllText(file);
			JObject json = null;
			try { json = JToken.Parse(text) as JObject; } catch (Newtonsoft.Json.JsonException) { }
			// Here a .json file that has m_Script, or that is asked for as a ScriptableObject,
			// becomes a filled ScriptableObject, and the next check can turn one into a
			// GameObject. In Unity a .json file in Resources is only ever a TextAsset.
			if (json != null && (typeof(ScriptableObject).IsAssignableFrom(type) || json["m_Script"] != null))
			{
				Type concrete = json["m_Script"] != null ? FindType((string)json["m_Script"]) : type;
				if (concrete == null || concrete.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(concrete) || !type.IsAssignableFrom(concrete)) return null;
				var so = (ScriptableObject)SerialRules.Create(concrete);
				JsonUtility.FromJsonOverwrite(text, so);
				SerialRules.Fill(so);
				so.name = assetName;
				EngineLoop.Enliven(so);
				return so;
			}
			if (json != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || json["components"] != null))
			{
				EngineLoop.s_AssetDepth++;
				try { return BuildGameObject(json, assetName, null); }
				finally { EngineLoop.s_AssetDepth--; }
			}
			return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllBytes(file)) { name = assetName } : null;
		}

		static GameObject BuildGameObject(JObject json, string defaultName, Transform parent)
		{
			var go = new GameObject((string)json["name"] ?? defaultName);
			if (parent != null) go.transform.SetParent(parent, false);
			if (json["components"] is JArray comps)
				foreach (JObject c in comps)
				{
					Type t = FindType((string)c["type"]);
					if (t == null) { Debug.LogError("Resources: unknown component type " + c["type"]); continue; }
					Component comp = go.GetComponent(t) ?? go.AddComponent(t);
					if (c["fields"] != null) { JsonUtility.FromJsonOverwrite(c["fields"].ToString(), comp); SerialRules.Fill(comp); }
				}
			if (json["children"] is JArray children)
				foreach (JObject child in children) BuildGameObject(child, "GameObject", go.transform);
			return go;
		}

		/// <summary>A class by name (or full name) from any loaded assembly.</summary>
		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (s_Types.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && (t.FullName == name || t.Name == name)) { found = t; break; }
				if (found != null) break;
			}
			return s_Types[name] = found;
		}
	}
}
