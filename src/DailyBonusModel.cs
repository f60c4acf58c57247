/*
 * Answer to the daily login bonus request: loginBonus is null when there is no bonus to show
 * (already given today), else the login count and the bonus list with today's bonus.
 */
public class DailyBonusModel : BaseModel
{
	public static string URL = "ajax/user/loginbonus";

	/// <summary>
	/// The login bonus, as UserLoginBonusModel lays it out.
	/// </summary>
	[System.Serializable]
	public class LoginBonus : UserLoginBonusModel.Param.LoginBonusInfo
	{
	}

	[System.Serializable]
	public class Param
	{
		public LoginBonus loginBonus;
	}

	public Param result = new Param();
}
