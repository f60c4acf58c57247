/*
 * Names the group a condition or action is listed under when an AI asset is edited.
 */
using System;

namespace AISystem
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CategoryAttribute : Attribute
	{
		public string Category { get; private set; }

		public CategoryAttribute(string category)
		{
			Category = category;
		}
	}
}
