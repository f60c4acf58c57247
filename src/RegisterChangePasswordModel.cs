/*
 * Password change for two account kinds. The three password fields are shared, and each subclass
 * supplies its own endpoint through GetUrl, so picking the subclass picks the URL.
 */
using UnityEngine;

public class RegisterChangePasswordModel : BaseModel
{
	public Param result = new Param();
	public class Param
	{
		public int success;
	}

	public abstract class RequestChangePassword
	{
		public string currentPassword;
		public string newPassword;
		public string newPasswordConfirm;
		/// <summary>
		/// Each subclass returns a fixed path: changepasswordwcat or changepasswordgoogle.
		/// </summary>
		public abstract string GetUrl();
	}
	
	public class RequestWcatChangePassword : RequestChangePassword
	{
		public override string GetUrl()
		{
			return "ajax/regist/changepasswordwcat";
		}
	}
	
	public class RequestGoogleChangePassword : RequestChangePassword
	{
		public override string GetUrl()
		{
			return "ajax/regist/changepasswordgoogle";
		}
	}
}
