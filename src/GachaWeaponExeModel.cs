/*
 * Weapon gacha pull response: crystal and present counts, the weapon received, and presentFlag;
 * weapon starts null.
 */
using System;

public class GachaWeaponExeModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public int crystal;

		public int presentNum;

		public global::WeaponModel.Param weapon;

		public bool presentFlag;
	}

	public static string URL = "ajax/gacha/weaponexe";

	public global::GachaWeaponExeModel.Param result = new global::GachaWeaponExeModel.Param();
}
