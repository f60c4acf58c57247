/*
 * Holds the endpoint path for fused weapon stats and the reply shape, where result wraps
 * compoWeapon's level and combat values.
 */
using System;

public class DeckGetCompoWeaponDataModel : BaseModel
{
	public static string URL = "ajax/deck/getcompoweapondata";
	public Param result = new Param();

	public class Param
	{
		public DeckGetCompoWeaponDataModel.NextLevelParam compoWeapon;
	}

	[System.Serializable]
	public class NextLevelParam
	{
		public int wId;
		public int level;
		public int atk;
		public int def;
		public int hit;
		public int agi;
	}
}
