/*
 * Posts to createwcataccount; the response is a bare UserInfoModel.Param.
 */
using UnityEngine;

public class RegistCreateWcatAccountModel : BaseModel 
{
	public UserInfoModel.Param result = new UserInfoModel.Param();

	public static string URL = "ajax/regist/createwcataccount";
}
