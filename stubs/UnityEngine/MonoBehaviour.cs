// Stands in for the Unity engine: MonoBehaviour, the base of the game's scripts. The engine calls its
// messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, ...) by reflection; it runs
// coroutines (see Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs and stops coroutines by routine or by method name, with the engine state kept in the
	/// internal fields; unlike Unity's MonoBehaviour, this stub has no Invoke, InvokeRepeating,
	/// CancelInvoke, print, or StopCoroutine overloads taking an IEnumerator or a Coroutine.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_Running;     // OnEnable called, OnDisable not yet
		[NonSerialized] internal bool m_Started;
		[NonSerialized] internal bool m_Destroying;
		[NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		// --- coroutines -----------------------------------------------------------------------

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (m == null && value == null) m = Messages.FindMethod(GetType(), methodName, 1);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			IEnumerator routine = (IEnumerator)m.Invoke(this, args);
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, methodName);
			m_Coroutines.Add(co);
			Engine.StartCoroutine(co);
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in m_Coroutines.ToArray())
				if (co.m_MethodName == methodName) co.Stop();
		}


		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_Coroutines.ToArray()) co.Stop();
		}

	}
}
