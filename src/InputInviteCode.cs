/// <summary>
/// Invite code submission: Request carries the endpoint and the code, and Param is empty, so no
/// data comes back.
/// </summary>
public class InputInviteCode : global::BaseModel
{
	public class Request
	{
		public static string URL = "ajax/user/inputinvitecode";

		public string inviteCode;
	}

	public class Param
	{
	}

	public global::InputInviteCode.Param result = new global::InputInviteCode.Param();
}
