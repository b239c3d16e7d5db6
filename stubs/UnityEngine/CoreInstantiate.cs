// Stand-in for Unity's Object.Instantiate copying: same components and serialized field values, references inside the copied tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies as Unity's serialization would: script fields that Unity serializes are copied (nested serializable
	/// classes, arrays and lists deeply; references to objects of the copied tree point to their copies); other
	/// script fields keep their constructor values. Engine stand-in classes copy all their fields except [NonSerialized].
	/// </summary>
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 10;

		public static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)SerialRules.Create(so.GetType());
				CopyFields(so, copy, map, 0);
				copy.name = so.name + "(Clone)";
				EngineLoop.Enliven(copy);
				return copy;
			}
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// In this stub, any other object gets a shallow field-by-field copy that keeps the
				// original's name. Unity's Instantiate appends (Clone) to the name of every copy.
				Object copy = original.RawClone();
				copy.m_InstanceID = Object.NextId();
				return copy;
			}

			GameObject clone = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, 0);
			clone.name = src.name + "(Clone)";

			var all = new List<GameObject>();
			Collect(clone, all);
			foreach (GameObject go in all)
			{
				EngineLoop.Register(go);
				foreach (Component c in go.m_Components) EngineLoop.Track(c);
			}
			Transform t = clone.m_Transform;
			if (parent != null && !parent.m_Destroyed)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
				t.SetScene(parent.root.m_GameObject.m_Scene);
			}
			else t.SetScene(clone.m_Scene);
			if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
			else if (parent != null && worldSpace) { t.position = src.m_Transform.position; t.rotation = src.m_Transform.rotation; }

			if (clone.activeInHierarchy) EngineLoop.Propagate(clone, true);
			return original is GameObject ? clone : map[original];
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.m_Transform.m_Children) Collect(c.m_GameObject, into);
		}

		/// <summary>New objects and components (made by their constructors) for the whole tree, not yet registered.</summary>
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, m_ActiveSelf = src.m_ActiveSelf };
			Transform st = src.m_Transform;
			Transform t = st is RectTransform ? new RectTransform() : new Transform();
			go.AttachTransform(t);
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (st is RectTransform sr) { var r = (RectTransform)t; r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot; r.sizeDelta = sr.sizeDelta; }
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				var copy = (Component)SerialRules.Create(c.GetType());
				copy.m_GameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children)
			{
				GameObject cc = CloneTree(child.m_GameObject, map);
				cc.m_Transform.m_Parent = t;
				t.m_Children.Add(cc.m_Transform);
			}
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			(src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			for (Type t = src.GetType(); t != null && !SerialRules.IsEngineBase(t); t = t.BaseType)
			{
				bool engine = SerialRules.IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsLiteral || f.IsNotSerialized) continue;
					if (!engine && !SerialRules.IsSerialized(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
			}
			(dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth >= MaxDepth) return v;
			if (v is Array a)
			{
				Array b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(CopyValue(e, map, depth + 1));
				return l;
			}
			if (t.Namespace == "System.Collections.Generic")
			{
				// other collections held by engine stand-ins: a copy with the same entries
				foreach (ConstructorInfo c in t.GetConstructors())
				{
					ParameterInfo[] ps = c.GetParameters();
					if (ps.Length == 1 && ps[0].ParameterType != typeof(object) && ps[0].ParameterType.IsAssignableFrom(t)) return c.Invoke(new[] { v });
				}
				return v;
			}
			if (SerialRules.IsEngineType(t) || SerialRules.IsSerializableType(t, false))
			{
				object copy = SerialRules.Create(t);
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return v;
		}
	}
}
