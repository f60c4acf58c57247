/*
 * What conditions, actions and triggers share: the runtime controller that owns them and the calls
 * it makes to them. OnAwake runs once, when the runtime controller is set up; OnEnter runs each
 * time the state (or trigger) that holds the node is entered.
 */
using System;

namespace AISystem
{
	[Serializable]
	public abstract class BaseNode
	{
		[NonSerialized]
		public AIRuntimeController owner;

		public virtual void OnAwake()
		{
		}

		public virtual void OnEnter()
		{
		}

		/// <summary>
		/// A copy for one runtime controller: fields are copied as they stand.
		/// </summary>
		internal BaseNode Clone()
		{
			return (BaseNode)MemberwiseClone();
		}
	}
}
