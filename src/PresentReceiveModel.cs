/*
 * Answer to receiving presents (PresentReceiveSendParam.ids): the status after receiving, the new
 * cards and weapons, the units to add to every deck, how many presents were received and the
 * achievements reached.
 */
using System.Collections.Generic;

public class PresentReceiveModel : BaseModel
{
	public static string URL = "ajax/present/receive";

	[System.Serializable]
	public class Param
	{
		public int receivePresentNum;
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<CardModel.Param> userCards = new List<CardModel.Param>();
		public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();
		public List<UnitModel.Param> units = new List<UnitModel.Param>();
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	public Param result = new Param();
}
