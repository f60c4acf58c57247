/*
 * Weapon gacha list response: each Info describes one weapon gacha with its cost, counts, texts,
 * images, and WeaponAd entries of maximum stats and element values. Info mirrors GachaMaster's
 * shape without friendPoint and level, and its own GACHA_INDEX has the same values.
 */
using System;
using System.Collections.Generic;

public class GachaWeaponInfoModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public class Info
		{
			public class WeaponAd
			{
				public int wId;

				public int rar;

				public string name;

				public int maxAtk;

				public int maxDef;

				public int maxHit;

				public int maxAgi;

				public int elem;

				public int elemAtk;

				public int stat;
			}

			public enum GACHA_INDEX
			{
				CRYSTAL = 2,
				CRYSTAL10,
				TUTORIAL = 100
			}

			public int id;

			public int crystalNum;

			public int weaponType;

			public int num;

			public int chanceNum;

			public int chanceRarity;

			public string name = string.Empty;

			public string description = string.Empty;

			public string bannerImg = string.Empty;

			public string buttonImg = string.Empty;

			public List<global::GachaWeaponInfoModel.Param.Info.WeaponAd> weaponAds = new List<global::GachaWeaponInfoModel.Param.Info.WeaponAd>();

			public global::GachaWeaponInfoModel.Param.Info.GACHA_INDEX Id
			{
				get
				{
					// A plain cast, as in GachaMaster: 3 gives CRYSTAL10, and ids not listed give
					// unnamed enum values instead of an error.
					return (global::GachaWeaponInfoModel.Param.Info.GACHA_INDEX)this.id;
				}
			}
		}

		public List<global::GachaWeaponInfoModel.Param.Info> gachaMasterList = new List<global::GachaWeaponInfoModel.Param.Info>();
	}

	public static string URL = "ajax/gacha/weaponinfo";

	public global::GachaWeaponInfoModel.Param result = new global::GachaWeaponInfoModel.Param();
}
