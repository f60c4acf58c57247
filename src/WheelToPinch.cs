/*
 * Declares a MonoBehaviour component whose body holds only an empty constructor.
 */
using UnityEngine;

public class WheelToPinch : MonoBehaviour
{
	public WheelToPinch ()
	{
	}
}
