/*
 * Request body naming the weapon to evolve; uwId defaults to the string "-1".
 */
using UnityEngine;

public class DeckEvolveWeaponSendParam
{
	public string uwId = (-1).ToString();
}
