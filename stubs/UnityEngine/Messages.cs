// Stands in for the Unity engine: how the engine finds and calls a script's messages by name (public or
// private, declared in the script's class or a base class) and SendMessage's delivery.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

		// the most derived method of that name taking paramCount parameters, or null
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			MethodInfo found;
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(key, out found)) return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length != paramCount) continue;
					found = m;
					break;
				}
			}
			lock (s_Cache) s_Cache[key] = found;
			return found;
		}

		// calls a message without arguments; an exception is logged, as the engine does
		internal static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return null;
			return Invoke(mb, m, null);
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, mb);
			}
			catch (Exception e)
			{
				Debug.LogException(e, mb);
			}
			return null;
		}

		// SendMessage to every script of one active object; true when one had the method
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				MethodInfo m0 = FindMethod(mb.GetType(), name, 0);
				MethodInfo m1 = FindMethod(mb.GetType(), name, 1);
				MethodInfo m = null;
				object[] args = null;
				if (m1 != null)
				{
					Type p = m1.GetParameters()[0].ParameterType;
					if (value != null && p.IsInstanceOfType(value)) { m = m1; args = new object[] { value }; }
					else if (value == null && m0 == null) { m = m1; args = new object[] { p.IsValueType ? Activator.CreateInstance(p) : null }; }
				}
				if (m == null) m = m0;
				if (m == null && m1 != null)
				{
					received = true;
					Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the parameter does not match");
					continue;
				}
				if (m == null) continue;
				received = true;
				object ret = Invoke(mb, m, args);
				IEnumerator routine = ret as IEnumerator;
				if (routine != null && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			}
			return received;
		}
	}
}
