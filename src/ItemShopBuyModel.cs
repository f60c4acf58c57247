/*
 * Crystal purchase: RequestItemBuy carries the endpoint plus sId, num and nowCrystal. The response
 * gives crystal and items, with items null until set.
 */
using System.Collections.Generic;

public class ItemShopBuyModel : global::BaseModel
{
	public class RequestItemBuy
	{
		public static string URL = "ajax/item/buyitembycrystal";

		public int sId;

		public int num;

		public int nowCrystal;
	}

	public class Param
	{
		public int crystal;

		public List<global::ItemModel.Param> items;
	}

	public global::ItemShopBuyModel.Param result = new global::ItemShopBuyModel.Param();
}
