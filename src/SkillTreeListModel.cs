/*
 * Response for the skilltree list call: a card's skill nodes, its card detail, and the costs and
 * stat gains of its exceed step. Each Skill has a learn state, a grid position and a previous node
 * number, and its LearnCost lists crystals, soul and items. skills and items are getter-only
 * aliases that return the same list objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillTreeListModel : BaseModel
{
	[System.Serializable]
	public
	class Param		// レスポンスの構造
	{
		public List<Skill> skillTree = new List<Skill>();//カードのスキルツリー
		public List<Skill> skills {get{return skillTree;}}
		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();//カード詳細情報
		public List<ExceedCost> exceedCost = new List<ExceedCost>();//超限界進化に必要なコスト
		public ExceedAddParam exceedAddParam = new ExceedAddParam();//超限界進化で上昇する実数値
	}

	public Param result = new Param();

	public static string URL = "ajax/skilltree/list";

	[System.Serializable]
	public
	class Skill
	{
		public int no;
		/// <summary>
		/// Starts at Lock (0). LearnStatus reads and writes this int, so setting LearnStatus
		/// changes the serialized field.
		/// </summary>
		public int learnStatus = (int)LearnStatusIndex.Lock;
		public enum LearnStatusIndex{
			Lock = 0,//ロック中
			Learnable = 1,//取得可能
			Learned = 2,//獲得済み
			/// <summary>
			/// Locked is another name for 0, so a status of 0 equals both Lock and Locked.
			/// </summary>
			Locked = Lock,
		}
		
		public int type;
		public string typeName;
		public int effectType;
		public string effectTypeName;
		public int baseVal;

		public int posX;
		public int posZ;
		/// <summary>
		/// posZ goes into the y component, so posX 2 and posZ 5 give (2, 5, 0).
		/// </summary>
		public Vector3 pos {get {return new Vector3(posX, posZ, 0f);}}

		public int prevNo;
		public LearnCost learnCost = new LearnCost();

		public LearnStatusIndex LearnStatus { get{return (LearnStatusIndex)learnStatus;} set{learnStatus = (int)value;}}

		public bool IsLearned()
		{
			return LearnStatus == LearnStatusIndex.Learned;
		}

		[System.Serializable]
		public class LearnCost
		{
			public int crystalNum;
			public int soul;
			public List<ItemModel.Param> itemCost = new List<ItemModel.Param>();
			public List<ItemModel.Param> items {get{return itemCost;}}
		}
	}

	[System.Serializable]
	public
	class ExceedCost
	{
		public int exceedType;//超限界化種別
		public int iId;//アイテムID
		public string name;//合成素材名
		public int num;//必要数
	};

	[System.Serializable]
	public
	class ExceedAddParam
	{
		public int hp;//HP上昇値
		public int sp;//SP上昇値
		public int atk;//力
		public int def;//防御
		public int hit;//技術
		public int agi;//速さ
	}
}
