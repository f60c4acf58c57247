// Stands in for the Unity engine: coroutines and what they wait on (YieldInstruction, Coroutine,
// WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation). Engine.Step runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;

		public bool isDone { get { return m_IsDone; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Coroutine, Until }

		internal readonly MonoBehaviour m_Owner;
		internal readonly string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal Wait m_Wait;
		internal float m_Until;            // Seconds: the time to go on at
		internal Coroutine m_WaitFor;      // Coroutine: the one waited for
		internal Func<bool> m_Ready;       // Until: WWW, AsyncOperation
		internal int m_YieldFrame;         // the frame of the last yield
		internal bool m_YieldedAtEnd;      // yielded while the frame's end-of-frame waits ran

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
		}
	}
}
