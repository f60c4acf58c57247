/*
 * A named parameter of an AI controller holding an int.
 */
using System;

namespace AISystem
{
	[Serializable]
	public class IntParameter : NamedParameter
	{
		public int Value;
	}
}
