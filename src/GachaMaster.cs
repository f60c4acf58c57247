/*
 * Describes one gacha: cost, counts, names and images, plus CardAd entries that each give a card's
 * maximum stats and names.
 */
using System.Collections.Generic;

public class GachaMaster
{
	public class CardAd
	{
		public int cId;

		public int motionType;

		public int rar;

		public string preName;

		public string name;

		public int maxHp;

		public int maxSp;

		public int maxAtk;

		public int maxDef;

		public int maxHit;

		public int maxAgi;

		public string as1Name;

		public string as2Name;

		public string lsName;
	}

	public enum GACHA_INDEX
	{
		CRYSTAL = 2,
		/// <summary>
		/// Takes the value 3, following CRYSTAL = 2.
		/// </summary>
		CRYSTAL10,
		TUTORIAL = 100
	}

	public int id;

	public int friendPoint;

	public int crystalNum;

	public int weaponType;

	public int level;

	public int num;

	public int chanceNum;

	public int chanceRarity;

	public string name = string.Empty;

	public string description = string.Empty;

	public string bannerImg = string.Empty;

	public string buttonImg = string.Empty;

	public List<global::GachaMaster.CardAd> cardAds = new List<global::GachaMaster.CardAd>();

	public global::GachaMaster.GACHA_INDEX Id
	{
		get
		{
			// A plain cast, so an id with no enum member, such as 5, yields an unnamed GACHA_INDEX
			// value rather than failing.
			return (global::GachaMaster.GACHA_INDEX)this.id;
		}
	}
}
