/*
 * Marks a quest talk event as read at addres. The request names the quest, before or after, and
 * difficulty, and the response returns presentNum and a reward info.
 */
using UnityEngine;

public class TalkReadModel : BaseModel
{
	public static string addres = "ajax/quest/talkread";

	[System.Serializable]
	public
	class Param		// レスポンスの構造
	{
		public int presentNum;		// ブロンズホワイト枚数
		public QuestCompleteModel.SubMissionReward.ClearIds.Info reward = new QuestCompleteModel.SubMissionReward.ClearIds.Info();
	}

	public Param result = new Param();

	public class RequestSendForm {
		public int qid;			// QuestID
		public int baType;		// before→0 after→1
		public int hard;		// 難易度
	}
}
