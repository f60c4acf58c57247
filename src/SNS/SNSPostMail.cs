/*
 * Stand-in for posting by mail through the phone's mail app, which is not part of this project:
 * no app is reported (IsEnabled is false, so the invitation box hides its mail button) and Post
 * posts nothing.
 */
namespace SNS
{
	public class SNSPostMail
	{
		public bool IsEnabled()
		{
			return false;
		}

		public void Post(string text)
		{
		}
	}
}
