/*
 * A state of an AI controller: its actions run while it is current, and its transitions are tried
 * in list order every frame.
 */
using System.Collections.Generic;

namespace AISystem
{
	public class State
	{
		public string name;
		public List<BaseAction> actions = new List<BaseAction>();
		public List<Transition> transitions = new List<Transition>();
	}
}
