/*
 * Gacha list response: one GachaMaster per gacha, in a list created empty.
 */
using System;
using System.Collections.Generic;

public class GachaInfoModel : global::BaseModel
{
	[Serializable]
	public class Param
	{
		public List<global::GachaMaster> gachaMasterList = new List<global::GachaMaster>();
	}

	public static string URL = "ajax/gacha/info";

	public global::GachaInfoModel.Param result = new global::GachaInfoModel.Param();
}
