/*
 * A condition guarding a transition: Validate is asked every frame while its state is current,
 * after OnEnter has run on entering that state.
 */
using System;

namespace AISystem
{
	[Serializable]
	public abstract class BaseCondition : BaseNode
	{
		public abstract bool Validate();
	}
}
