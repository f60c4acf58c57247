/*
 * Marks a string field that names one of the owner's attributes (BaseAttribute components).
 */
using System;

namespace AISystem
{
	[AttributeUsage(AttributeTargets.Field)]
	public class AttributePopupAttribute : Attribute
	{
	}
}
