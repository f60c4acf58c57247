/*
 * Response for the exceed request: result is created up front with an empty items list, while card
 * stays null until a response sets it.
 */
using System;
using System.Collections.Generic;

public class DeckExceedModel : global::BaseModel
{
	public static string URL = "ajax/deck/exceed";

	public global::DeckExceedModel.Param result = new global::DeckExceedModel.Param();

	[Serializable]
	public class Param
	{
		public global::CardModel.Param card;

		public List<global::ItemModel.Param> items = new List<global::ItemModel.Param>();
	}
}
