/*
 * An action of a state: OnEnter runs when the state is entered, then OnUpdate once a frame until
 * the action calls Finish. Once every action of a state has finished, the state's transitions that
 * have no conditions may be taken.
 */
using System;

namespace AISystem
{
	[Serializable]
	public abstract class BaseAction : BaseNode
	{
		[NonSerialized]
		bool finished;

		public bool IsFinished
		{
			get { return finished; }
		}

		public virtual void OnUpdate()
		{
		}

		public void Finish()
		{
			finished = true;
		}

		/// <summary>
		/// Called by the runtime on entering the state: the action starts again unfinished.
		/// </summary>
		internal void Begin()
		{
			finished = false;
			OnEnter();
		}
	}
}
