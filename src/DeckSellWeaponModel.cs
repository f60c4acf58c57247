/*
 * Sell-weapon response: sellMoney and money amounts, plus a weapons list that starts empty.
 */
using System;
using System.Collections.Generic;

public class DeckSellWeaponModel : global::BaseModel
{
	public static string URL = "ajax/deck/sellweapon";

	public global::DeckSellWeaponModel.Param result = new global::DeckSellWeaponModel.Param();

	[Serializable]
	public class Param
	{
		public int sellMoney;

		public int money;

		public List<global::WeaponModel.Param> weapons = new List<global::WeaponModel.Param>();
	}
}
