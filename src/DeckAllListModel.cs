/*
 * Reply to the all-list request at URL, returning decks, cards, weapons and items together in one
 * result; each list starts empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckAllListModel : BaseModel {

	// URL
	public static string URL = "ajax/deck/alllist";

	// リザルト
	public Param result = new Param();

	[System.Serializable]
	public class Param
	{
		public List<DeckModel.Param>	decks		= new List<DeckModel.Param>();
		public List<CardModel.Param>	cards		= new List<CardModel.Param>();
		public List<WeaponModel.Param>	weapons		= new List<WeaponModel.Param>();
		public List<ItemModel.Param>	items		= new List<ItemModel.Param>();
	}
}
