/*
 * A named parameter of an AI controller holding a bool.
 */
using System;

namespace AISystem
{
	[Serializable]
	public class BoolParameter : NamedParameter
	{
		public bool Value;
	}
}
