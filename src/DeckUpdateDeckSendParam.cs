/// <summary>
/// Request body for saving deck number dn with up to four ueid slots, each "-1" unless SetUeids
/// copies a value in. SetUeids reads only the first four array entries and skips null ones. So [a,
/// null, c] sets ueid0 and ueid2 and leaves ueid1 and ueid3 as they were.
/// </summary>
public class DeckUpdateDeckSendParam
{
	public int dn;

	public string ueid0 = (-1).ToString();

	public string ueid1 = (-1).ToString();

	public string ueid2 = (-1).ToString();

	public string ueid3 = (-1).ToString();

	public void SetUeids(global::UnitModel.Param[] handUnits)
	{
		int num = handUnits.Length;
		if (num > 0 && handUnits[0] != null)
		{
			this.ueid0 = handUnits[0].ueId;
		}
		if (num > 1 && handUnits[1] != null)
		{
			this.ueid1 = handUnits[1].ueId;
		}
		if (num > 2 && handUnits[2] != null)
		{
			this.ueid2 = handUnits[2].ueId;
		}
		if (num > 3 && handUnits[3] != null)
		{
			this.ueid3 = handUnits[3].ueId;
		}
	}
}
