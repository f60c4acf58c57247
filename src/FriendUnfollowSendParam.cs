/// <summary>
/// Request body naming the user to unfollow by friendUserId.
/// </summary>
public class FriendUnfollowSendParam
{
	public int friendUserId;
}
