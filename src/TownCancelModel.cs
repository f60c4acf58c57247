/// <summary>
/// City cancel: sends ubId and returns updated user status and addMoney.
/// </summary>
public class TownCancelModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public UserStatusModel.Param userStatus;
		public int addMoney;
	}

	public class RequestCancel
	{
		public int ubId;
		public static string path = "ajax/city/cancel";
	}
}
