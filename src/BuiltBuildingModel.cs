/*
 * Requests to place a building at a grid position, level one up or destroy it, with a reply that
 * adds user status, items and achievements to the built-building info.
 */
using System.Collections.Generic;

public class BuiltBuildingModel : BaseModel 
{
	public Param result = new Param();

	public enum Status
	{
		Construct,	// 建築中
		Built,		// 完成
		Storage,	// 保管
		Destroy
	}

	/// <summary>
	/// Inherits every field of TownModel.BuiltBuildingInfo, so the building data sits at the top
	/// level of result.
	/// </summary>
	public class Param : TownModel.BuiltBuildingInfo
	{
		// ユーザーステータス
		public UserStatusModel.Param userStatus;

		// アイテムリスト
		public List<ItemModel.Param> items = new List<ItemModel.Param>();

		// 実績リスト
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	public class RequestBuiltBuilding
	{
		public static string path = "ajax/city/build";

		// Building ID
		public int bId;
		// バトルフィールドのX位置
		public int posX;
		// バトルフィールドのZ位置
		public int posZ;
	}

	public class RequestLevelupBuilding
	{
		public static string path = "ajax/city/levelup";

		// UserビルディングID
		public int ubId;
	}

	public class RequestDestroyBuilding
	{
		public static string path = "ajax/city/destroy";

		//UserビルディングID
		public int ubId;
	}
}
