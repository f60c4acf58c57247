/*
 * Stand-in for posting by LINE through the phone's LINE app, which is not part of this project:
 * no app is reported (IsEnabled is false, so the invitation box hides its LINE button) and Post
 * posts nothing.
 */
namespace SNS
{
	public class SNSPostLine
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
