/*
 * Retire response carrying the updated user status. URL is chosen on every read and gives the coop
 * path when Singleton<CoopManager>.I.IsCoop is true.
 */
using UnityEngine;

public class QuestRetireModel : BaseModel
{
	[System.Serializable]
	public
	class Param		// レスポンスの構造
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}

	public Param result = new Param();

	public static string URL
	{
		get
		{
			if (Singleton<CoopManager>.I.IsCoop)
			{
				return "ajax/coop/retire";
			}
			return "ajax/quest/retire";
		}
	}
}
