// Stand-in for the NGUI plug-in's EventDelegate: a method named on a MonoBehaviour (called by
// reflection, without arguments), that lists of handlers run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public bool Execute()
	{
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null)
			{
				m.Invoke(mTarget, null);
				return true;
			}
		}
		return false;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		// A handler may change the list while it runs.
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null) del.Execute();
		}
	}
}
