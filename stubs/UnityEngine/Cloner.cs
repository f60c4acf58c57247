// Stands in for the Unity engine: what the engine serializes (public or [SerializeField] fields, not static,
// readonly or [NonSerialized]; no dictionaries, delegates or interfaces) and Instantiate, which copies the
// serialized fields into a new object tree (references inside the copied tree point to the copies; other
// fields keep their initialisers), then makes it live (Awake, OnEnable).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// the serialized instance fields of a class, base classes included; the engine's own classes keep all
		// of their state but what is marked [NonSerialized]
		internal static FieldInfo[] Fields(Type type)
		{
			lock (s_Fields)
			{
				FieldInfo[] found;
				if (s_Fields.TryGetValue(type, out found)) return found;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (IsEngineType(t)) { list.Add(f); continue; }
						if (f.IsInitOnly) continue;
						Type ft = f.FieldType;
						if (ft.IsInterface || ft == typeof(object) || typeof(Delegate).IsAssignableFrom(ft) || ft.IsPointer) continue;
						if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
					}
				}
				found = list.ToArray();
				s_Fields[type] = found;
				return found;
			}
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		// a plain class of the game marked [Serializable]: serialized by value
		internal static bool IsSerializableClass(Type t)
		{
			if (!t.IsClass || t.IsAbstract || t.IsArray || t == typeof(string) || !t.IsDefined(typeof(SerializableAttribute), false)) return false;
			if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsGenericType) return false;
			string ns = t.Namespace ?? "";
			return !(ns == "System" || ns.StartsWith("System.") || ns.StartsWith("Microsoft."));
		}

		internal static object Create(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// copies the serialized fields of src into dst, references to objects of the map replaced by their copies
		internal static void CopyFields(object src, object dst, IDictionary<Object, Object> map, int depth)
		{
			bool engine = IsEngineType(src.GetType());
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object value;
				if (Copy(f.GetValue(src), map, engine || IsEngineType(f.DeclaringType), depth, out value))
					f.SetValue(dst, value);
			}
		}

		// false: a value the engine does not serialize (the copy keeps its own)
		static bool Copy(object v, IDictionary<Object, Object> map, bool engine, int depth, out object result)
		{
			result = v;
			// A null stays null here, even for an array, a list or a [Serializable] class; Unity's
			// serializer has no null for these, so in a Unity copy such fields come out as an
			// empty collection or a new instance.
			if (v == null) return true;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				if (map != null && map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			// Any struct is copied whole, whereas Unity serializes only its built-in structs and
			// those marked [Serializable].
			if (t.IsValueType) return true;
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (!Copy(a.GetValue(i), map, engine, depth, out e)) { if (!engine) return false; e = a.GetValue(i); }
					copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (IsList(t))
			{
				IList l = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in l)
				{
					object e;
					if (!Copy(item, map, engine, depth, out e)) { if (!engine) return false; e = item; }
					copy.Add(e);
				}
				result = copy;
				return true;
			}
			if (IsSerializableClass(t))
			{
				// Past MaxDepth levels of nested classes, the copy gets null here; Unity also
				// stops serializing nested classes at a depth limit, but its limit is 10 levels.
				if (depth >= MaxDepth) { result = null; return true; }
				object copy = Create(t);
				CopyFields(v, copy, map, depth + 1);
				result = copy;
				return true;
			}
			return engine;
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.m_GameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			var all = new List<GameObject>();
			GameObject root = CopyTree(source, null, map, pairs, all);
			foreach (var pair in pairs) Serialization.CopyFields(pair.Key, pair.Value, map, 0);
			root.m_Name = source.m_Name + "(Clone)";
			if (position.HasValue) root.m_Transform.position = position.Value;
			if (rotation.HasValue) root.m_Transform.rotation = rotation.Value;
			foreach (GameObject g in all) Engine.AddLive(g);
			Engine.RefreshTree(root);
			return go != null ? root : map[comp];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map,
			List<KeyValuePair<Component, Component>> pairs, List<GameObject> all)
		{
			GameObject dst = new GameObject(src.m_Name, false);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.m_Placeholder = src.m_Placeholder;
			all.Add(dst);
			map[src] = dst;
			map[src.m_Transform] = dst.m_Transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.m_Transform, dst.m_Transform));
			if (parent != null) dst.m_Transform.Attach(parent);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.m_GameObject = dst;
				dst.m_Components.Add(d);
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (Transform child in src.m_Transform.m_Children)
				if (!child.m_Destroyed) CopyTree(child.m_GameObject, dst.m_Transform, map, pairs, all);
			return dst;
		}
	}
}
