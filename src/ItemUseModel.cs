/*
 * Boost item use: RequestUse sends iId to URL, and the response brings userStatus and items.
 * result starts null.
 */
using System;
using System.Collections.Generic;

public class ItemUseModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public global::UserStatusModel.Param userStatus;

		public List<global::ItemModel.Param> items;
	}

	public class RequestUse
	{
		public int iId;

		public static string URL = "ajax/item/useboost";
	}

	public global::ItemUseModel.Param result;
}
