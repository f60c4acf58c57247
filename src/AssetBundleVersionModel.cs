/*
 * Answer to the asset version request (OutGame start-up, every OutGame scene change, InGame): the
 * versions themselves come in BaseModel.assetVersion, which Apply stores. On ERR_BAN_USER the
 * result carries the player's info and status for the BAN screen.
 */
public class AssetBundleVersionModel : BaseModel
{
	public static string URL = "ajax/asset/version";

	[System.Serializable]
	public class Param
	{
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}

	public Param result = new Param();
}
