/// <summary>
/// Plain holder of two integers, friendUserId and page, with no behaviour of its own.
/// </summary>
public class MessageSendParam
{
	public int friendUserId;

	public int page;
}
