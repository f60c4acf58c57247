/*
 * A way from a state (or a trigger) to the state "to", guarded by conditions that must all hold.
 */
using System.Collections.Generic;

namespace AISystem
{
	public class Transition
	{
		public State to;
		public List<BaseCondition> conditions = new List<BaseCondition>();

		/// <summary>
		/// Enters every condition, in list order.
		/// </summary>
		public void DoEnter()
		{
			foreach (var condition in conditions)
			{
				condition.OnEnter();
			}
		}

		/// <summary>
		/// True when every condition holds; they are asked in list order up to the first that fails.
		/// </summary>
		public bool Validate()
		{
			foreach (var condition in conditions)
			{
				if (!condition.Validate())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A copy whose conditions are copied and whose target is looked up in states (old to new).
		/// </summary>
		internal Transition Clone(Dictionary<State, State> states)
		{
			var copy = new Transition();
			State target;
			copy.to = to != null && states.TryGetValue(to, out target) ? target : null;
			foreach (var condition in conditions)
			{
				copy.conditions.Add((BaseCondition)condition.Clone());
			}
			return copy;
		}
	}
}
