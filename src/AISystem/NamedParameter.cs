/*
 * A value of an AI controller that is stored and read by name (owner.GetParameter(name)). The
 * typed parameters derived from it hold the Value; it keeps from frame to frame for as long as the
 * runtime controller that owns it lives.
 */
using System;

namespace AISystem
{
	[Serializable]
	public abstract class NamedParameter
	{
		public string name;

		/// <summary>
		/// A copy for one runtime controller, so that owners of the same asset keep their own values.
		/// </summary>
		public NamedParameter Clone()
		{
			return (NamedParameter)MemberwiseClone();
		}
	}
}
