/// <summary>
/// Request body naming the item by iId and how many to sell.
/// </summary>
public class ItemSellItemSendParam
{
	public int iId;

	public int sellNum;
}
