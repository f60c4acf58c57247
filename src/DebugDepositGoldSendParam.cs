/*
 * Send parameter holding a single item id string, empty by default.
 */
using UnityEngine;

public class DebugDepositGoldSendParam {
	
	public string itemId = string.Empty;
}
