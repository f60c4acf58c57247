/*
 * An achievement reached by the player, as answers list it for the phone's achievement service
 * (NetworkNative.unlockAchievements).
 */
public class AchievementModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public string id = string.Empty;	// 実績ID
	}
}
