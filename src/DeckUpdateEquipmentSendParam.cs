/// <summary>
/// Request body pairing a ueid with a uwid; both start null.
/// </summary>
public class DeckUpdateEquipmentSendParam
{
	public string ueid;

	public string uwid;
}
