/*
 * Send parameter carrying one weapon unique id, defaulting to "-1" as text.
 */
using UnityEngine;

public class DeckCompoWeaponSendParam{

	// ユニークID
	public string uwId = (-1).ToString();
}
