/// <summary>
/// Request fields for the exceed call: the ucId string and an exceedType number.
/// </summary>
public class DeckExceedSendParam
{
	public string ucId;

	public int exceedType;
}
