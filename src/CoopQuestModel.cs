/*
 * Reply to the co-op quest list request at path: result holds plain missions, event missions that
 * add a banner image and period text, and quests with rewards, difficulty and a status.
 */
using System.Collections.Generic;

public class CoopQuestModel : BaseModel 
{
	// クエストデータ要求パス
	public const string path = "ajax/coop/questlist";

	// クエストデータ
	public Param result = new Param();
	
	/// <summary>
	/// Questlist用のパラメーターを定義
	/// 
	/// <remarks>
	/// result内のデータ
	/// </remarks>
	/// </summary>
	public class Param
	{
		// ミッションリスト
		public List<Mission> coopLists = new List<Mission>();

		// イベントミッションリスト
		public List<EventMission> coopEventLists = new List<EventMission>();

		// クエストリスト
		public List<Quest> coopQuests = new List<Quest>();
	}


	//==========================================
	// サブクラス
	//==========================================
	
	/// <summary>
	/// ミッションリスト
	/// </summary>
	public class Mission
	{
		public int locationId;
		public string name;
	}

	/// <summary>
	/// イベントミッションリスト
	/// </summary>
	public class EventMission : Mission
	{
		//バナー画像
		public string bannerImg = string.Empty;

		//期間情報
		public string limitTimeInfo = string.Empty;
	}

	/// <summary>
	/// イベントミッション
	/// </summary>
	public class MissionDate
	{
		/// <summary>
		/// Date text with its timezone fields, kept as strings and ints without parsing.
		/// </summary>
		public string date;

		public int timezone_type;

		public string timezone;
	}

	/// <summary>
	/// クエストデータ
	/// </summary>
	public class Quest
	{
		public int questId;
		public int listId;
		public int appear;
		public string name;
		public int teamExp;
		public int teamBp;
		public string talkEventName;
		public string clearRequirement;
		public int difficulty;
		public int questStatus;


		/// <summary>
		/// Casts the raw int without a range check, so a status the enum lacks comes back as an
		/// unnamed value.
		/// </summary>
		public QuestModel.Param.Status QuestStatus
		{
			get
			{
				return (QuestModel.Param.Status)questStatus;
			}
		}
	}
}
