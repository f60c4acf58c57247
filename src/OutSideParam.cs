/*
 * Asset paths the out-game screens share.
 */
public static class OutSideParam
{
	public const string DAILY_BONUS_LAYOUT = "OutGame/DailyBonus/DailyBonus.prefab";
}
