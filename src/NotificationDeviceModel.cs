/// <summary>
/// Holds only the endpoint for posting a push notification device and adds no response fields.
/// </summary>
public class NotificationDeviceModel : global::BaseModel
{
	public static string URL = "ajax/pushnotification/device/post";
}
