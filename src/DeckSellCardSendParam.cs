/*
 * Request body for selling up to ten cards, with one string field per slot; unused slots hold
 * "-1".
 */
using System.Collections.Generic;

public class DeckSellCardSendParam
{
	public string ucid0 = (-1).ToString();

	public string ucid1 = (-1).ToString();

	public string ucid2 = (-1).ToString();

	public string ucid3 = (-1).ToString();

	public string ucid4 = (-1).ToString();

	public string ucid5 = (-1).ToString();

	public string ucid6 = (-1).ToString();

	public string ucid7 = (-1).ToString();

	public string ucid8 = (-1).ToString();

	public string ucid9 = (-1).ToString();

	/// <summary>
	/// Copies the ucId of units 0 to 9 into ucid0 to ucid9 in order; with 3 units, only ucid0 to
	/// ucid2 change. Units past the tenth are dropped. Slots beyond Count are not reset, so a
	/// reused instance keeps its earlier ids there. units and each entry it reads must be non-null.
	/// </summary>
	public void SetUcIds(List<global::UnitModel.Param> units)
	{
		int count = units.Count;
		if (count > 0)
		{
			this.ucid0 = units[0].ucId;
		}
		if (count > 1)
		{
			this.ucid1 = units[1].ucId;
		}
		if (count > 2)
		{
			this.ucid2 = units[2].ucId;
		}
		if (count > 3)
		{
			this.ucid3 = units[3].ucId;
		}
		if (count > 4)
		{
			this.ucid4 = units[4].ucId;
		}
		if (count > 5)
		{
			this.ucid5 = units[5].ucId;
		}
		if (count > 6)
		{
			this.ucid6 = units[6].ucId;
		}
		if (count > 7)
		{
			this.ucid7 = units[7].ucId;
		}
		if (count > 8)
		{
			this.ucid8 = units[8].ucId;
		}
		if (count > 9)
		{
			this.ucid9 = units[9].ucId;
		}
	}
}
