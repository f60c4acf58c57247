/*
 * A named parameter of an AI controller holding a GameObject.
 */
using System;
using UnityEngine;

namespace AISystem
{
	[Serializable]
	public class GameObjectParameter : NamedParameter
	{
		public GameObject Value;
	}
}
