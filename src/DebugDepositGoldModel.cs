/*
 * Reply to the debug gold deposit at URL, carrying a message string.
 */
using UnityEngine;

public class DebugDepositGoldModel : BaseModel {

	public string message = string.Empty;

	// URL
	public static string URL = "ajax/debug/depositgold";
}
