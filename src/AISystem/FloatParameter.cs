/*
 * A named parameter of an AI controller holding a float.
 */
using System;

namespace AISystem
{
	[Serializable]
	public class FloatParameter : NamedParameter
	{
		public float Value;
	}
}
