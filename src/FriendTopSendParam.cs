/// <summary>
/// Request body with no fields, for a call that takes no parameters.
/// </summary>
public class FriendTopSendParam
{
}
