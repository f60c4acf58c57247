using System;
using System.Collections.Generic;

public class GachaExeModel : global::BaseModel
{
	public class PresentItem
	{
		public int iId;

		public string name;

		public int rar;

		public int price;

		public string text;
	}

	public class OrderItem
	{
		public int cId;

		public int iId;
	}

	[Serializable]
	public class Param
	{
		public int crystal;

		public int presentNum;

		public List<global::UnitModel.Param> units = new List<global::UnitModel.Param>();

		public List<global::CardModel.Param> userCards = new List<global::CardModel.Param>();

		public List<global::WeaponModel.Param> userWeapons = new List<global::WeaponModel.Param>();

		public List<global::GachaExeModel.PresentItem> presentItems = new List<global::GachaExeModel.PresentItem>();

		public List<global::GachaExeModel.OrderItem> order = new List<global::GachaExeModel.OrderItem>();
	}

	public static string URL = "ajax/gacha/exe";

	public global::GachaExeModel.Param result = new global::GachaExeModel.Param();
}
