/// <summary>
/// Request body naming the card by ucId, a string that defaults to "0".
/// </summary>
public class DeckUserCardDetailSendParam
{
	public string ucId = 0.ToString();
}
