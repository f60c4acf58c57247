/*
 * Request and reply for finishing a building's construction, optionally spending crystals:
 * RequestCompleteBuilding is posted to its path with the user building id, and the reply reports
 * experience before and after, money and crystals, the updated user status and each building whose
 * state changed, as before and after model, level and count.
 */
using System.Collections.Generic;

public class BuildingCompleteModel : BaseModel 
{
	public Param result = new Param();

	[System.Serializable]
	public class Param
	{
		public int expPrev;
		public int expNext;
		public int regionId;
		public int addMoney;
		public int crystal;

		public UserStatusModel.Param userStatus = new UserStatusModel.Param();

		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();

		public List<OpenBuilding> openBuildList = new List<OpenBuilding>();//開放した建物情報
	}
	public class OpenBuilding
	{
		public int bId;
		public string name;
		public OpenBuildingItem before;
		public OpenBuildingItem after;
	}
	public class OpenBuildingItem
	{
		public string modelId;
		public int level;
		public int num;
	}

	public class RequestCompleteBuilding
	{
		public static string path = "ajax/city/complete";

		public int ubId;
		//クリスタルの使用数
		public int bUseCrystal;
		//使う前のクリスタルの個数
		public int nowCrystal;
	}
}
