/*
 * Stand-in for posting by Twitter through the phone's Twitter app, which is not part of this project:
 * no app is reported (IsEnabled is false, so the invitation box hides its Twitter button) and Post
 * posts nothing.
 */
namespace SNS
{
	public class SNSPostTwitter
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
