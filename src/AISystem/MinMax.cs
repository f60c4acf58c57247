/*
 * A range of floats; GetRandom draws a value between min and max (both included).
 */
using System;
using UnityEngine;

namespace AISystem
{
	[Serializable]
	public class MinMax
	{
		public float min;
		public float max;

		public float GetRandom()
		{
			return UnityEngine.Random.Range(min, max);
		}
	}
}
