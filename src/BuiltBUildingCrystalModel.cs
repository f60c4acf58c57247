/// <summary>
/// Requests for finishing a building placement or level-up at once by spending crystals, each
/// sending the crystal count held beforehand, and the shared reply with the updated user building
/// and crystal total.
/// </summary>
public class BuiltBUildingCrystalModel : BaseModel 
{
	public Param result = new Param();

	public class Param
	{
		public TownModel.BuiltBuildingInfo userCityBuilding;
		public int crystal;
	}

	public class RequestLevelupComplete
	{
		public static string path = "ajax/city/levelupbycrystal";

		//UserビルディングID
		public int ubId;
		//使う前のクリスタルの個数
		public int nowCrystal;
	}

	public class RequestBuildComplete
	{
		public static string path = "ajax/city/buildbycrystal";

		//Building ID
		public int bId;
		// バトルフィールドのX位置
		public int posX;
		// バトルフィールドのZ位置
		public int posZ;
		//使う前のクリスタルの個数
		public int nowCrystal;
	}
}
