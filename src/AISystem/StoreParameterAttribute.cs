/*
 * Marks a string field of a condition or action that holds the name of a parameter of the given
 * type. With parameterOnly false the field may instead hold defaultName (such as "Owner" or
 * "Value"), which the node reads as its own built-in choice rather than a parameter.
 */
using System;

namespace AISystem
{
	[AttributeUsage(AttributeTargets.Field)]
	public class StoreParameterAttribute : Attribute
	{
		public bool ParameterOnly { get; private set; }
		public string DefaultName { get; private set; }
		public Type ParameterType { get; private set; }

		public StoreParameterAttribute(bool parameterOnly, Type parameterType)
			: this(parameterOnly, null, parameterType)
		{
		}

		public StoreParameterAttribute(bool parameterOnly, string defaultName, Type parameterType)
		{
			ParameterOnly = parameterOnly;
			DefaultName = defaultName;
			ParameterType = parameterType;
		}
	}
}
