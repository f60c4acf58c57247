/*
 * Response of the learnskill call: the card's updated skill tree, items, cards, user status and
 * card detail.
 */
using System.Collections.Generic;

public class SkillTreeLearnSkillModel : BaseModel
{
	public Param result = new Param();
	public static string URL = "ajax/skilltree/learnskill";
	public class Param
	{
		public List<SkillTreeListModel.Skill> skillTree = new List<SkillTreeListModel.Skill>();
		/// <summary>
		/// Returns the skillTree list itself, so changes made through skills also change skillTree.
		/// </summary>
		public List<SkillTreeListModel.Skill> skills {get{return skillTree;}}
		public List<ItemModel.Param> items = new List<ItemModel.Param>(); // ドロップ品
		public List<CardModel.Param> cards = new List<CardModel.Param>(); // カード
		public UserStatusModel.Param userStatus = new UserStatusModel.Param(); // ユーザステータス
		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();//カード詳細情報

	}
}
