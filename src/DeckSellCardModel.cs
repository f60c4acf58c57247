/*
 * Sell-card response: the deck list fields inherited from DeckAllListModel.Param, plus sell and
 * money amounts.
 */
using System;

public class DeckSellCardModel : global::BaseModel
{
	[Serializable]
	public class Param : global::DeckAllListModel.Param
	{
		public int sell;

		public int money;
	}

	public static string URL = "ajax/deck/sellcard";

	public global::DeckSellCardModel.Param result = new global::DeckSellCardModel.Param();
}
