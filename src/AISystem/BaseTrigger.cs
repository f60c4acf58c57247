/*
 * An event node of an AI controller, outside the states: when its event comes (InvokeDamage for
 * OnDamage), the runtime calls OnEnter and then takes the first of its transitions whose
 * conditions hold, whatever state is current.
 */
using System;
using System.Collections.Generic;

namespace AISystem.Action
{
	[Serializable]
	public abstract class BaseTrigger : BaseNode
	{
		public List<Transition> transitions = new List<Transition>();
	}
}
