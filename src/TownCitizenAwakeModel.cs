/*
 * City evolution call: sends a card ucId and returns the card, an items list and a walk card info.
 */
using System.Collections.Generic;

public class TownCitizenAwakeModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public CardModel.Param card;
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public TownModel.WalkCardInfo walkCard;
	}

	public class RequestAwake
	{
		public string ucId;
		public static string path = "ajax/city/evolution";
	}
}
