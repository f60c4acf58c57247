/*
 * Reply to the weapon composition request at URL, carrying a money amount and a weapon.
 */
using UnityEngine;

public class DeckCompoWeaponModel : BaseModel {

	// URL
	public static string URL = "ajax/deck/compoweapon";

	// リザルト
	public Param result = new Param();
	
	[System.Serializable]
	public class Param
	{
		public int				money;
		public WeaponModel.Param	weapon = new WeaponModel.Param();
	}
}
