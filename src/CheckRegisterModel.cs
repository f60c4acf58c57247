/*
 * Answer to the title screen's check of the registration: the player's data when the token of
 * the device belongs to an account (ERR_AUTH_FAILED when it does not), whether a newer version is
 * out, and the achievements to unlock. On ERR_BAN_USER it still carries userId, userInfo and
 * userStatus.
 */
using System.Collections.Generic;

public class CheckRegisterModel : BaseModel
{
	public static string URL = "ajax/regist/check";

	[System.Serializable]
	public class Param : DeckAllListModel.Param
	{
		public int userId;
		public bool recommendUpdate;		// 新しいバージョンあり
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	public Param result = new Param();
}
