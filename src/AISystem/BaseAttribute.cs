/*
 * A named value of a GameObject (a component on it) that AI conditions read through
 * owner.GetAttribute(attributeName).
 */
using UnityEngine;

namespace AISystem
{
	public class BaseAttribute : MonoBehaviour
	{
		public string attributeName;

		public float CurValue { get; set; }
	}
}
