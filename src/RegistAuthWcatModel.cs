/*
 * Response of the authwcat registration call: the DeckAllListModel.Param fields plus user id, uh,
 * user info, status and an AddParameter, each starting non-null.
 */
using UnityEngine;

public class RegistAuthWcatModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/regist/authwcat";

	public class Param : DeckAllListModel.Param{
		public int userId;
		public string uh = string.Empty;
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
	}
}
