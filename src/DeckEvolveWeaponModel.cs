/*
 * Response for the evolve-weapon request at URL. result is created up front, holding an empty
 * weapon and an empty achievements list, so these stay non-null until something replaces them.
 */
using System;
using System.Collections.Generic;

public class DeckEvolveWeaponModel : global::BaseModel
{
	public static string URL = "ajax/deck/evolveweapon";

	public global::DeckEvolveWeaponModel.Param result = new global::DeckEvolveWeaponModel.Param();

	[Serializable]
	public class Param
	{
		public int money;

		public global::WeaponModel.Param weapon = new global::WeaponModel.Param();

		public List<global::AchievementModel.Param> achievements = new List<global::AchievementModel.Param>();
	}
}
