/*
 * Says whether a trigger may be added to an AI asset when it is edited.
 */
using System;

namespace AISystem
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CanCreateAttribute : Attribute
	{
		public bool CanCreate { get; private set; }

		public CanCreateAttribute(bool canCreate)
		{
			CanCreate = canCreate;
		}
	}
}
