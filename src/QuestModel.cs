/*
 * Describes one quest as the server sends it: flat sm1 to sm3 sub-mission fields, before and after
 * talk event fields, and an int questStatus. Helpers read those raw ints as Status values.
 * IsCleared, IsComplete and AreaEndFlag answer progress questions, and SubMissions regroups the
 * flat fields into three SubMission objects. DifficultyType gives the two values used by the hard
 * field of generate requests.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestModel : BaseModel
{

	[System.Serializable]
	public
	class Param		// レスポンスの構造
	{
		public int questId;						// クエストID
		public string name = string.Empty;						// クエスト名
		public int locationId;					// ロケーションID
		public int appear;						// 演出敵出現数
		public int requiredStamina;				// スタミナ消費
		public int campaignType = 0;			// キャンペーン種別
		public string campaignDesc;				// クエストのキャンペーン説明
		public string clearRequirement = string.Empty;			// サブミッションの最終クリア条件

		public int sm1Id;						// サブミッションID
		public string sm1Name = string.Empty;					// サブミッション名称
		public int sm1Status;					// サブミッション状態
		public int sm1RType;					// サブミッション報酬タイプ（item、card、weapon)
		public int sm1RId;						// サブミッション報酬ID
		public int sm1RNum;						// サブミッション報酬数

		public int sm2Id;						// サブミッションID
		public string sm2Name = string.Empty;					// サブミッション名称
		public int sm2Status;					// サブミッション状態
		public int sm2RType;					// サブミッション報酬タイプ（item、card、weapon)
		public int sm2RId;						// サブミッション報酬ID
		public int sm2RNum;						// サブミッション報酬数

		public int sm3Id;						// サブミッションID
		public string sm3Name = string.Empty;					// サブミッション名称
		public int sm3Status;					// サブミッション状態
		public int sm3RType;					// サブミッション報酬タイプ（item、card、weapon)
		public int sm3RId;						// サブミッション報酬ID
		public int sm3RNum;						// サブミッション報酬数

		public int beforeRead;					// 挑戦前イベント消化状態
		public string beforeTalkEventNameTitle = string.Empty;		// 挑戦前イベント名（title）
		public string beforeTalkEventName = string.Empty;			// 挑戦前イベント名（本文）
		public int afterRead;					// 挑戦後イベント消化状態
		public string afterTalkEventNameTitle = string.Empty;		// 挑戦後イベント名（title）
		public string afterTalkEventName = string.Empty;			// 挑戦後イベント名（本文）

		public string talkEventName = string.Empty;				// ストーリークエスト時のフレーバーテキスト
		public string areaTalkEventName = string.Empty;
		public int areaEndFlag;					// 路線最終クエストフラグ

		public List<HelperInfo> npc = new List<HelperInfo>();			// NPC情報
		public List<int> mapIds = new List<int>();				// クエストで使用するマップIDリスト

		public int questStatus;		// クエスト状態

		public bool AreaEndFlag {
			// Any nonzero areaEndFlag reads as true.
			get {return areaEndFlag == 0? false : true;}
		}

		public Status QuestStatus {
			get {return (Status)questStatus;}
		}

		public string title {get { return name;} set{name = value;} }

		/// <summary>
		/// クエストがクリアされているか？
		/// </summary>
		public bool IsCleared
		{
			// Only statuses 3 and 4 count; unlike SubMission.IsCleared, a value above 4 does not.
			get {return 
					QuestStatus == Status.ClearedHalfway ||
					QuestStatus == Status.ClearedComplete
					;}
		}

		/// <summary>
		/// 後日談まで完了しているか？(後日談がない場合はIsClearedを返す)
		/// </summary>
		public bool IsComplete 
		{
			// When an after-talk event exists, only afterRead decides, whatever the status. Status
			// 4 with afterRead 0 is not complete, while afterRead 1 counts even for an uncleared
			// quest.
			get {
				if(string.IsNullOrEmpty(afterTalkEventName))
				{
					return IsCleared;
				}
				else
				{
					return afterRead == 0? false : true;
				}
			}
		}

		/// <summary>
		/// Builds a fresh list of three on every read, so editing a returned SubMission never
		/// changes the sm fields. A slot whose sm id is 0 still yields an entry.
		/// </summary>
		public List<SubMission> SubMissions {
			get {
				return new List<SubMission>(){
					new SubMission(sm1Id, sm1Status, sm1Name, sm1RType, sm1RId, sm1RNum),
					new SubMission(sm2Id, sm2Status, sm2Name, sm2RType, sm2RId, sm2RNum),
					new SubMission(sm3Id, sm3Status, sm3Name, sm3RType, sm3RId, sm3RNum),
				};
			}
		}

		public class SubMission {
			public int id;
			public string name = string.Empty;
			public int status;
			public int rewardType;
			public int rewardId;
			public int rewardNum;

			public SubMission() {}

			public SubMission(int id, int status, string name, int rewardType, int rewardId, int rewardNum){
				this.id = id;
				this.status = status;
				this.name = name;
				this.rewardType = rewardType;
				this.rewardId = rewardId;
				this.rewardNum = rewardNum;
			}

			public Status MissionStatus {
				get {return (Status)status;}
			}

			public bool IsCleared {
				// Compares as ints, so 3, 4 and any larger status count as cleared.
				get {return (int)MissionStatus >= (int)Status.ClearedHalfway;}
			}
		}

		/// <summary>
		/// Hold, Started and Cleared reuse the values 1, 2 and 4, so casting 4 gives a value equal
		/// to both ClearedComplete and Cleared.
		/// </summary>
		public enum Status {
			Lock 		= 0,	// ロック
			New 		= 1,	// NEW
			Normal		= 2,	// 挑戦可能
			ClearedHalfway = 3,	// クリア
			ClearedComplete = 4,	// 全クリ
			Hold = New,	// ロケーション: 新しいクエストあり
			Started = Normal,	// ロケーション: 挑戦中
			Cleared = ClearedComplete,	// ロケーション: 全クリ
		}
	}

	// 難易度 (QuestGenerateModel.RequestSendForm.hard)
	public static class DifficultyType {
		public const int NORMAL = 0;
		public const int HARD = 1;
	}

	public Param result = new Param();
}
