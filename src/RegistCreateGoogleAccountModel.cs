/*
 * Posts to creategoogleaccount; the response is a bare UserInfoModel.Param.
 */
using UnityEngine;

public class RegistCreateGoogleAccountModel : BaseModel 
{
	public UserInfoModel.Param result = new UserInfoModel.Param();

	public static string URL = "ajax/regist/creategoogleaccount";
}
