/*
 * Update-deck response that reuses DeckAllListModel.Param unchanged through an empty subclass;
 * result is created ahead, so it is not null.
 */
using System;

public class DeckUpdateDeck : global::BaseModel
{
	[Serializable]
	public class Param : global::DeckAllListModel.Param
	{
	}

	public static string URL = "ajax/deck/updatedeck";

	public global::DeckUpdateDeck.Param result = new global::DeckUpdateDeck.Param();
}
