/// <summary>
/// Request body naming the user to follow by numeric friendUserId.
/// </summary>
public class FriendFollowSendParam
{
	public int friendUserId;
}
