/*
 * Master data for one town building type, with a BuildingInfo per level giving cost, build time,
 * stat bonuses, money yield and items, plus helpers that turn a model id into thumbnail and prefab
 * asset paths.
 */
using System.Collections.Generic;

public class BuildingModel : BaseModel
{
	public Param result;

	/// <summary>
	/// Status numbers of a user building that the shop lists read: Built is one that is finished
	/// and kept, off the field (in storage), ready to be placed again.
	/// </summary>
	public class InformationType
	{
		public const int Built = (int)TownBuildingState.Storage;
	}

	[System.Serializable]
	public class Param
	{
		public int bId;

		public string name = string.Empty;
		public string description = string.Empty;

		public int category;
		public int shop;
		public int gridX;
		public int gridZ;
		public int move;
		public int keep;
		public int resourceType;
		public int actionMode;
		public int actionParam;

		public List<BuildingInfo> cityBuildlingLevelMasterArr = new List<BuildingInfo>();
	}

	public class BuildingInfo
	{
		public int bLevel;
		public string modelId;

		public int money;
		public int crystal;
		public int time;
		public int exp;

		//必要な建物
		//コストの上昇
		public int followUp;
		public int costUp;

		public int staminaUp;
		public int skillGaugeUp;
		public int weaponUp;

		// ステータスの増減
		public float hpUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;

		// 領収書取得量
		public float addMoney;
		public int addMoneyMax;

		public List<ItemInfo> itemInfo = new List<ItemInfo>();

		// この建物が受け取れるお金の最大値
		public int moneyMax;

		public string GetImagePath()
		{
			return GetImagePath(modelId);
		}

		/// <summary>
		/// Plain concatenation, so "b01" gives "Building/ThumbnailTextures/b01.png" and a null id
		/// gives "Building/ThumbnailTextures/.png".
		/// </summary>
		public static string GetImagePath(string id)
		{
			return "Building/ThumbnailTextures/" + id + ".png";
		}

		public string GetModelPath()
		{
			return GetModelPath(modelId);
		}

		/// <summary>
		/// Same pattern under Building/Prefabs; the instance overloads pass the level's own
		/// modelId.
		/// </summary>
		public static string GetModelPath(string id)
		{
			return "Building/Prefabs/" + id + ".prefab";
		}
	}

	public class ItemInfo
	{
		public int iId;
		public string name;
		public int num;
	}
}
