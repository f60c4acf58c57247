/*
 * Request fields for a weapon data lookup; wId starts at -1 and level at 1.
 */
using UnityEngine;

public class DeckGetCompoWeaponDataSendParam
{
	public int wId = -1;

	public int level = 1;
}
