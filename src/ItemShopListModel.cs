/*
 * Shop list response where result is itself a list, one Param per entry with ids, a crystal value
 * and item texts.
 */
using System.Collections.Generic;

public class ItemShopListModel : global::BaseModel
{
	public class Param
	{
		public int sId;

		public int iId;

		public int crystal;

		public string iName;

		public string itext;
	}

	public static string URL = "ajax/item/itemshoplist";

	public List<global::ItemShopListModel.Param> result = new List<global::ItemShopListModel.Param>();
}
