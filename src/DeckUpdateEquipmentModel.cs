/*
 * Update-equipment response that reuses DeckAllListModel.Param through an empty subclass, created
 * ahead of time.
 */
using System;

public class DeckUpdateEquipmentModel : global::BaseModel
{
	[Serializable]
	public class Param : global::DeckAllListModel.Param
	{
	}

	public static string URL = "ajax/deck/updateequipment";

	public global::DeckUpdateEquipmentModel.Param result = new global::DeckUpdateEquipmentModel.Param();
}
