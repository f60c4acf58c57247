/*
 * The bounds a MinMax field may take when an AI asset is edited.
 */
using System;

namespace AISystem
{
	[AttributeUsage(AttributeTargets.Field)]
	public class MinMaxAttribute : Attribute
	{
		public float Min { get; private set; }
		public float Max { get; private set; }

		public MinMaxAttribute(float min, float max)
		{
			Min = min;
			Max = max;
		}
	}
}
