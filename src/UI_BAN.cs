/*
 * Handles ban-screen buttons. The account label builds a mailto URL from message templates and
 * player data, then opens it.
 */
using UnityEngine;

public class UI_BAN : MonoBehaviour {
	public int m_UserId;
	
	public void OnButton( GameObject buttonObj )
	{
		switch ( buttonObj.name )
		{
		case "Button Back":
			break;
		case "Label Account":
			// Falls back to m_UserId when the player info has no positive id. The level text is
			// left empty unless the level is positive.
			int userId = 0 < Singleton<GlobalDataManager>.I.m_Player.info.id ? Singleton<GlobalDataManager>.I.m_Player.info.id : m_UserId;
			string userLevel = 0 < Singleton<GlobalDataManager>.I.m_Player.status.level ? Singleton<GlobalDataManager>.I.m_Player.status.level.ToString() : string.Empty;
			string userName = Singleton<GlobalDataManager>.I.m_Player.info.name;
			string now = System.DateTime.Now.ToString ( "yyyy/MM/dd HH:mm:ss" );
			string advancedUserMail = Singleton<GlobalDataManager>.I.m_Player.info.advancedUserMail;
			string agent = NetworkNative.getDefaultUserAgent();
			string versionName = NetworkNative.getNativeVersionName();

			string mailAddress = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_BAN_MAIL_ADDRESS );
			string subject     = MyEscapeURL( string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_BAN_MAIL_SUBJECT ), userId ) );
			// The body template receives six values in this order: name, level, time, mail, user
			// agent and version name.
			string body        = MyEscapeURL( string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_BAN_MAIL_BODY ), userName, userLevel, now, advancedUserMail, agent, versionName ) );
			string url         = "mailto:" + mailAddress + "?subject=" + subject + "&body=" + body;
			
			Native.OpenURL( url );
			break;
		}
	}
	
	private string MyEscapeURL ( string url )
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}
}
