/*
 * An event quest's data: the situation an episode is staged in (InGameManager.SetupEpsodeSituation).
 */
public class QuestEventModel : BaseModel
{
	public enum SituationType
	{
		USUALLY = 1,	// 通常 (HPバー非表示)
		EYECATCH = 2,	// アイキャッチ
	}
}
