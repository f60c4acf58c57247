/*
 * Writes the configured message to the Unity console when the action is entered.
 */
using UnityEngine;
using AISystem;

namespace AISystem.Actions {
[System.Serializable]
[Category("Misc")]
public class Log : BaseAction {

	public string message;
	
	public Log() {}
	
	public override void OnEnter()
	{
		Debug.Log(message);
	}
}
}
