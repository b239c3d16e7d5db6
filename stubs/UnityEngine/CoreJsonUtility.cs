// Stand-in for Unity's JsonUtility and ISerializationCallbackReceiver: Unity's field rules handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = UnityContractResolver.Instance,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			Culture = CultureInfo.InvariantCulture,
		});

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
				s_Serializer.Serialize(w, obj);
			return sw.ToString();
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			using (var r = new JsonTextReader(new StringReader(json))) return s_Serializer.Deserialize(r, type);
		}

		/// <summary>Sets the fields named in the JSON; the others keep their values. Works on scripts and ScriptableObjects too.</summary>
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			// In this stub, a null target returns without error. Unity throws
			// ArgumentNullException here. Unity also throws ArgumentException for engine objects
			// other than MonoBehaviour and ScriptableObject, and this stub does not.
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			using (var r = new JsonTextReader(new StringReader(json))) s_Serializer.Populate(r, objectToOverwrite);
		}
	}

	/// <summary>Unity's serialization rules, shared by JsonUtility and Instantiate.</summary>
	internal static class SerialRules
	{
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }
		public static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(ValueType);
		}

		/// <summary>Public or [SerializeField] fields of a serializable type, not static, readonly or [NonSerialized]; base classes first.</summary>
		public static List<FieldInfo> Fields(Type type)
		{
			if (s_Fields.TryGetValue(type, out List<FieldInfo> list)) return list;
			var chain = new List<Type>();
			for (Type b = type; b != null && !IsEngineBase(b); b = b.BaseType) chain.Insert(0, b);
			list = new List<FieldInfo>();
			foreach (Type b in chain)
				foreach (FieldInfo f in b.GetFields(Declared))
					if (IsSerialized(f)) list.Add(f);
			s_Fields[type] = list;
			return list;
		}

		public static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType, true);
		}

		public static bool IsSerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
			if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (IsEngineType(t)) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		public static bool HoldsObjectRefs(Type t)
		{
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			return typeof(Object).IsAssignableFrom(t);
		}

		static readonly Dictionary<Type, List<FieldInfo>> s_FillFields = new Dictionary<Type, List<FieldInfo>>();
		const int FillDepth = 10;

		/// <summary>As Unity's loading of a scene or asset: every serialized field gets a value (null strings "", arrays and
		/// lists empty, serializable classes and UnityEvents new, recursively to Unity's depth limit); object references stay null.</summary>
		public static void Fill(object obj) { Fill(obj, 0); }
		static void Fill(object obj, int depth)
		{
			Type type = obj.GetType();
			if (!s_FillFields.TryGetValue(type, out List<FieldInfo> fields))
			{
				fields = Fields(type).FindAll(f => !IsEngineType(f.DeclaringType) && !typeof(Object).IsAssignableFrom(f.FieldType)
					&& (f.FieldType == typeof(string) || f.FieldType.IsArray || f.FieldType.IsGenericType || Fillable(f.FieldType)));
				s_FillFields[type] = fields;
			}
			foreach (FieldInfo f in fields)
			{
				object v = f.GetValue(obj), n = FillValue(f.FieldType, v, depth);
				if (n != v || f.FieldType.IsValueType) f.SetValue(obj, n);
			}
		}
		static object FillValue(Type t, object v, int depth)
		{
			if (t == typeof(string)) return v ?? "";
			bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
			if (t.IsArray || list)
			{
				Type e = list ? t.GetGenericArguments()[0] : t.GetElementType();
				var l = (System.Collections.IList)(v ?? (list ? Activator.CreateInstance(t) : Array.CreateInstance(e, 0)));
				if (e == typeof(string) || Fillable(e)) for (int i = 0; i < l.Count; i++) l[i] = FillValue(e, l[i], depth + 1);
				return l;
			}
			if (!Fillable(t) || depth >= FillDepth) return v;
			if (v == null) v = Create(t);
			if (!IsEngineType(t)) Fill(v, depth + 1);
			return v;
		}
		/// <summary>Script [Serializable] classes and structs; of the engine's classes those Unity serializes.</summary>
		static bool Fillable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t)) return false;
			if (IsEngineType(t)) return !t.IsAbstract && (typeof(Events.UnityEventBase).IsAssignableFrom(t) || t == typeof(AnimationCurve) || t == typeof(RectOffset));
			return IsSerializableType(t, false);
		}

		/// <summary>A new instance: by its parameterless constructor (field initializers run), else blank.</summary>
		public static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return FormatterServices.GetUninitializedObject(t);
		}
	}

	/// <summary>Serializes exactly the fields Unity would (no properties, no dictionaries); references to engine objects are left out.</summary>
	internal sealed class UnityContractResolver : DefaultContractResolver
	{
		public static readonly UnityContractResolver Instance = new UnityContractResolver();
		UnityContractResolver() { IgnoreSerializableInterface = true; IgnoreSerializableAttribute = true; }

		protected override JsonContract CreateContract(Type t)
		{
			bool plain = t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsGenericType
				|| (t.Namespace != null && t.Namespace.StartsWith("System"));
			return plain ? base.CreateContract(t) : CreateObjectContract(t);
		}

		protected override List<MemberInfo> GetSerializableMembers(Type t)
		{
			var l = new List<MemberInfo>();
			// Fields holding object references are dropped from the JSON here, whether alone or in
			// arrays or lists. Unity's JsonUtility writes each such reference as its instance id.
			foreach (FieldInfo f in SerialRules.Fields(t)) if (!SerialRules.HoldsObjectRefs(f.FieldType)) l.Add(f);
			return l;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty p = base.CreateProperty(member, memberSerialization);
			p.Readable = true; p.Writable = true; p.Ignored = false;
			return p;
		}

		protected override JsonObjectContract CreateObjectContract(Type t)
		{
			JsonObjectContract c = base.CreateObjectContract(t);
			if (c.DefaultCreator == null && !t.IsAbstract && !t.IsInterface) c.DefaultCreator = () => SerialRules.Create(t);
			if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(t))
			{
				c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
				c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
			}
			return c;
		}
	}
}
