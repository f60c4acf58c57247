/// <summary>
/// Request body for device registration: mainToken, clientVer and deviceToken strings, all null
/// until set.
/// </summary>
public class NotificationSendParam
{
	public string mainToken;

	public string clientVer;

	public string deviceToken;
}
