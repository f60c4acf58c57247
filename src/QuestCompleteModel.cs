/*
 * Response to completing a quest, with the endpoint for co-op or solo chosen by URL. Param extends
 * the deck list data with a boost type, before and after snapshots of user and card status,
 * rewards grouped by source, opened buildings and achievements. The boost checks map the stored
 * int onto the three kinds of boost. Sub-mission results count as set when a clear slot carries an
 * id of 0 or more.
 */
using System;
using System.Collections.Generic;

public class QuestCompleteModel : BaseModel
{
	/// <summary>
	/// Values are cast from the stored int by position: 0 none, 1 exp, 2 money, 3 soul, 4 TYPE_2, 5
	/// TYPE_3. TYPE_2 and TYPE_3 count as boosting exp, money and soul together.
	/// </summary>
	public enum BoostTypeIndex
	{
		TYPE_0,				// none
		TYPE_1_EXP,			// Type1(経験値)
		TYPE_1_MONEY,		// Type1(ゴールド)
		TYPE_1_SOUL,		// Type1(クリスタル)
		TYPE_2,				// Type2
		TYPE_3,				// Type3
	};

	/// <summary>
	/// Numbered from 1 in the same order as PresentModel.Param.TypeIndex.
	/// </summary>
	public enum RewardTypeIndex
	{
		Card = 1,	// カード
		Gold,	// 所持金
		Eather,	// 魔晶
		Mate,	// なかま度
		Crystal,	// クリスタル
		Weapon,	// 真装備
		Building,	// 建物
		Item,	// アイテム
		Soul,	// 霊魂
	}

	[Serializable]
	public class Param : DeckAllListModel.Param
	{
		public int boostType;	// BoostTypeIndex

		public UserStatus userStatus = new UserStatus();
		public List<UserCard> userCards = new List<UserCard>();
		public ResultReward retRewards = new ResultReward();
		public List<BuildingCompleteModel.OpenBuilding> openBuildList = new List<BuildingCompleteModel.OpenBuilding>();
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();

		public BoostTypeIndex BoostType {
			get { return (BoostTypeIndex)this.boostType; }
			set { this.boostType = (int)value; }
		}
		/// <summary>
		/// Only positive values count. Example: boostType 3 is TYPE_1_SOUL, so IsBoosted and
		/// IsBoostedSoul are true, while IsBoostedExp and IsBoostedMoney are false.
		/// </summary>
		public bool IsBoosted ()
		{
			return this.boostType > 0;
		}
		public bool IsBoostedExp ()
		{
			switch (this.BoostType) {
			case BoostTypeIndex.TYPE_1_EXP:
			case BoostTypeIndex.TYPE_2:
			case BoostTypeIndex.TYPE_3:
				return true;
			}
			return false;
		}
		public bool IsBoostedMoney ()
		{
			switch (this.BoostType) {
			case BoostTypeIndex.TYPE_1_MONEY:
			case BoostTypeIndex.TYPE_2:
			case BoostTypeIndex.TYPE_3:
				return true;
			}
			return false;
		}
		public bool IsBoostedSoul ()
		{
			switch (this.BoostType) {
			case BoostTypeIndex.TYPE_1_SOUL:
			case BoostTypeIndex.TYPE_2:
			case BoostTypeIndex.TYPE_3:
				return true;
			}
			return false;
		}
	}

	[Serializable]
	public class ExpInfo
	{
		public int expPrev;
		public int expNext;
		public int level;
	}

	[Serializable]
	public class LoveInfo
	{
		public int lovePrev;
		public int loveNext;
		public int loveLevel;
	}

	[Serializable]
	public class BpInfo
	{
		public int bpPrev;
		public int bpNext;
		public int bpLevel;
		public string bpName;
	}

	[Serializable]
	public class UserStatus
	{
		/// <summary>
		/// User status before and after the quest, with lists of exp and bp level entries.
		/// </summary>
		public UserStatusModel.Param before = new UserStatusModel.Param ();
		public UserStatusModel.Param after = new UserStatusModel.Param ();
		public List<ExpInfo> expInfos = new List<ExpInfo>();
		public List<BpInfo> bpInfos = new List<BpInfo>();
	}

	[Serializable]
	public class UserCard
	{
		public class Info
		{
			public string ucId = string.Empty;
			public int love;
			public int loveLevel;
			public int lovePrev;
			public int loveNext;
			public int level;
			public int exp;
			public int hp;
			public int sp;
			public int atk;
			public int def;
			public int hit;
			public int agi;
		}

		public Info before = new Info ();
		public Info after = new Info ();
		public List<ExpInfo> expInfos = new List<ExpInfo>();
		public List<LoveInfo> loveInfos = new List<LoveInfo>();
	}

	[Serializable]
	public class ResultReward
	{
		public SubMissionReward subMissionRewards = new SubMissionReward ();	// サブクエストReward
		public RewardInfo questRewards = new RewardInfo ();	// クエストReward
		public RewardInfo areaRewards = new RewardInfo ();	// エリアReward
		public RewardInfo firstMatchingRewards = new RewardInfo ();	// エリア・クエストReward
		public RewardInfo subMissionAllClearRewards = new RewardInfo ();	// 全サブクエストクリアreward
		public Drop drops = new Drop ();
	}

	/// <summary>
	/// クエストの報酬の注入される複合型
	/// 4種類共通らしい
	/// </summary>
	[Serializable]
	public class RewardInfo
	{
		public int getMoney;
		public int getAether;
		public int getCrystal;

		public List<CardModel.Param> getCards = new List<CardModel.Param>();
		public List<WeaponModel.Param> getWeapons = new List<WeaponModel.Param>();

		/// <summary>
		/// True if any currency is positive or any card or weapon is present. Example: getMoney 0
		/// with one card gives true.
		/// </summary>
		public bool IsValid {
			get {
				return (getMoney > 0 || getAether > 0 || getCrystal > 0 || getCards.Count > 0 || getWeapons.Count > 0);
			}
		}
	}

	//--------------------------------------------------

	[Serializable]
	public class SubMissionReward : RewardInfo
	{
		[Serializable]
		public class ClearIds
		{
			[Serializable]
			public class Info
			{
				public int rewardType;
				public int rewardId;
				public int rewardNum;
				public int beforeStatus;
				/// <summary>
				/// Defaults to -1, so a slot is valid only when the response sets id to 0 or more.
				/// </summary>
				public int id = -1;

				public bool IsValid {
					get { return (this.id >= 0); }
				}
				public RewardTypeIndex RewardType {
					get { return (RewardTypeIndex)this.rewardType; }
					set { this.rewardType = (int)value; }
				}
			}

			public Info idx1 = new Info ();
			public Info idx2 = new Info ();
			public Info idx3 = new Info ();

			public Info idx4 = new Info ();
		}

		// サブクエスト達成判定
		public bool IsSubMissionClear {
			// Any one of idx1 to idx3 being valid means a sub-mission was cleared; idx4 is checked
			// only by IsSubMissionComplete.
			get { return this.clearIds.idx1.IsValid || this.clearIds.idx2.IsValid || this.clearIds.idx3.IsValid; }
		}
		// 全サブクエスト達成判定
		public bool IsSubMissionComplete {
			get { return this.clearIds.idx4.IsValid; }
		}

		public ClearIds clearIds = new ClearIds ();
	}

	[Serializable]
	// 報酬アイテムで変化するIdリストを持つ
	public class Drop
	{
		/// <summary>
		/// Dropped items are int IDs, while cards and weapons are string IDs.
		/// </summary>
		public List<int> getItems = new List<int>();
		public List<string> getCards = new List<string>();
		public List<string> getWeapons = new List<string>();
	}

	//--------------------------------------------------

	#region API
	public static string URL {
		get {
			// Evaluated on every read, so it follows CoopManager's IsCoop at the moment of the
			// request.
			if (Singleton<CoopManager>.I.IsCoop)		return "ajax/coop/complete";
			else									return "ajax/quest/complete";
		}
	}
	#endregion

	public Param result = new Param ();
}
