/*
 * Response for the getdream call at URL: a card, a weapon and a quest. It also offers a unit that
 * is built on first read from the card and weapon held at that moment and is never rebuilt
 * afterwards.
 */
using UnityEngine;

public class QuestGetDreamModel : BaseModel
{
	[System.Serializable]
	public
	class Param		// レスポンスの構造
	{
		private UnitModel.Param _unit;
		public UnitModel.Param unit
		{
			get
			{
				if(_unit == null)
				{
					_unit = new UnitModel.Param();
					_unit.m_CachedCard = card;
					_unit.m_CachedWeapon = weapon;
					_unit.m_CachedTownParam = new UnitModel.Param.TownParamInfo();
				}
				return _unit;
			}
		}
		public CardModel.Param card = new CardModel.Param();	// カード
		public WeaponModel.Param weapon = new WeaponModel.Param();	// 武器
		public QuestModel.Param quest = new QuestModel.Param();	// クエスト
	}

	public Param result = new Param();

	public static string URL = "ajax/quest/getdream";
}
