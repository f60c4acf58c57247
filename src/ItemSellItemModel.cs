/*
 * Sell-item response: sellMoney and money amounts, with item and achievement lists that are both
 * created empty, so they are non-null until replaced.
 */
using System.Collections.Generic;

public class ItemSellItemModel : global::BaseModel
{
	public class Param
	{
		public int sellMoney;

		public int money;

		public List<global::ItemModel.Param> items = new List<global::ItemModel.Param>();

		public List<global::AchievementModel.Param> achievements = new List<global::AchievementModel.Param>();
	}

	public static string URL = "ajax/item/sellitem";

	public global::ItemSellItemModel.Param result = new global::ItemSellItemModel.Param();
}
