/*
 * Request body for selling up to ten weapons, with one string field per slot; unused slots hold
 * "-1".
 */
using System.Collections.Generic;

public class DeckSellWeaponSendParam
{
	public string uwid0 = (-1).ToString();

	public string uwid1 = (-1).ToString();

	public string uwid2 = (-1).ToString();

	public string uwid3 = (-1).ToString();

	public string uwid4 = (-1).ToString();

	public string uwid5 = (-1).ToString();

	public string uwid6 = (-1).ToString();

	public string uwid7 = (-1).ToString();

	public string uwid8 = (-1).ToString();

	public string uwid9 = (-1).ToString();

	/// <summary>
	/// Copies the uwId of weapons 0 to 9 into uwid0 to uwid9 in order; with 4 weapons, only uwid0
	/// to uwid3 change. Weapons past the tenth are ignored. Slots at or beyond Count are not reset,
	/// so a reused instance keeps old ids there. The list and every entry read must be non-null.
	/// </summary>
	public void SetMaterialUwIds(List<global::WeaponModel.Param> weapons)
	{
		int count = weapons.Count;
		if (count > 0)
		{
			this.uwid0 = weapons[0].uwId;
		}
		if (count > 1)
		{
			this.uwid1 = weapons[1].uwId;
		}
		if (count > 2)
		{
			this.uwid2 = weapons[2].uwId;
		}
		if (count > 3)
		{
			this.uwid3 = weapons[3].uwId;
		}
		if (count > 4)
		{
			this.uwid4 = weapons[4].uwId;
		}
		if (count > 5)
		{
			this.uwid5 = weapons[5].uwId;
		}
		if (count > 6)
		{
			this.uwid6 = weapons[6].uwId;
		}
		if (count > 7)
		{
			this.uwid7 = weapons[7].uwId;
		}
		if (count > 8)
		{
			this.uwid8 = weapons[8].uwId;
		}
		if (count > 9)
		{
			this.uwid9 = weapons[9].uwId;
		}
	}
}
