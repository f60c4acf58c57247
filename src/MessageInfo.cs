/// <summary>
/// One message entry: sender userId, name and level, the message text, and createdAt as a string.
/// </summary>
public class MessageInfo
{
	public int userId;

	public string name;

	public int level;

	public string message;

	public string createdAt;
}
