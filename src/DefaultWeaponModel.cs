/*
 * Response for the default-weapon request: a weapons list of WeaponModel.Param that starts empty
 * until filled.
 */
using System;
using System.Collections.Generic;

public class DefaultWeaponModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public List<global::WeaponModel.Param> weapons = new List<global::WeaponModel.Param>();
	}

	public static string URL = "ajax/deck/defaultweapon";

	public global::DefaultWeaponModel.Param result = new global::DefaultWeaponModel.Param();
}
