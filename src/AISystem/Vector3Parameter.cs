/*
 * A named parameter of an AI controller holding a Vector3.
 */
using System;
using UnityEngine;

namespace AISystem
{
	[Serializable]
	public class Vector3Parameter : NamedParameter
	{
		public Vector3 Value;
	}
}
