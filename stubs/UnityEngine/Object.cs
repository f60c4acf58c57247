// Stands in for the Unity engine: Object, the base of every engine object (destroyed objects compare equal
// to null), with Instantiate, Destroy, DestroyImmediate and FindObject(s)OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID = 1;

		[NonSerialized] internal int m_InstanceID = s_NextInstanceID++;
		[NonSerialized] internal string m_Name = "";
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal bool m_IsAsset;

		public virtual string name
		{
			// A destroyed object still gives its name here; Unity throws a
			// MissingReferenceException when the name of a destroyed object is read.
			get { return m_Name; }
			set { m_Name = value; }
		}

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString()
		{
			if (m_Destroyed) return "null";
			return name + " (" + GetType().FullName + ")";
		}

		// --- creation -------------------------------------------------------------------------

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, null);
		}

		// a plain copy of a non-scene object (material, texture, ...): the engine's own state is copied
		internal virtual Object CloneObject()
		{
			Object o = (Object)MemberwiseClone();
			o.m_InstanceID = s_NextInstanceID++;
			o.m_IsAsset = false;
			o.m_Destroyed = false;
			return o;
		}

		// --- destruction ----------------------------------------------------------------------

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (IsAssetObject(obj))
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss: " + obj.name);
				return;
			}
			Engine.QueueDestroy(obj, Time.time + Mathf.Max(0f, t));
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			if (!allowDestroyingAssets && IsAssetObject(obj))
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss: " + obj.name);
				return;
			}
			Engine.DestroyNow(obj);
		}

		static bool IsAssetObject(Object obj)
		{
			if (obj.m_IsAsset) return true;
			Component c = obj as Component;
			return c != null && c.m_GameObject != null && c.m_GameObject.m_IsAsset;
		}

		// --- search (live, active scene objects only) -----------------------------------------

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindLive(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindLive(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}
}
