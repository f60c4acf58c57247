/*
 * The player's profile as the server sends it (user/*, regist/* and the check at start-up). The
 * flags of profile settings come as ints (0 off, 1 on) and are read through the Is* properties.
 * RequestInputInviteCode (ajax/user/inputinvitecode) is InputInviteCode.Request, answered with the
 * profile (inputInviteFlag set).
 */
using System;

public class UserInfoModel : BaseModel
{
	/// <summary>
	/// The invite code request of InputInviteCode.cs, answered with this model.
	/// </summary>
	public class RequestInputInviteCode : InputInviteCode.Request
	{
	}

	[Serializable]
	public class Param
	{
		public int id;
		public string name = string.Empty;
		public string comment = string.Empty;
		public string birthday = string.Empty;		// 未登録なら空
		public string lastLogin = string.Empty;
		public string inviteCode = string.Empty;	// 自分の招待コード
		public bool codeDispFlag;					// シリアル/招待コード入力を表示するか
		public bool inputInviteFlag;				// 招待コードを入力済みか
		public bool communityFlag;					// コミュニティ機能を使えるか
		public int modiedName;						// 名前を入力済みか
		public int advanced;						// 引き継ぎアカウントを登録済みか
		public bool isAdvancedUser;					// 引き継ぎアカウントがメールアドレス(true)かGoogle(false)か
		public string advancedUserMail = string.Empty;
		public int stopper;							// 課金ストッパー
		public int parentPass;						// 保護者パスワード
		public string localCode = string.Empty;		// 地域コード (地域ごとの画像を選ぶ)

		public bool IsModiedName
		{
			get { return modiedName != 0; }
		}

		public bool IsAdvanced
		{
			get { return advanced != 0; }
		}

		public bool IsStopperSet
		{
			get { return stopper != 0; }
			set { stopper = value ? 1 : 0; }
		}

		public bool IsParentPassSet
		{
			get { return parentPass != 0; }
			set { parentPass = value ? 1 : 0; }
		}
	}

	public Param result = new Param();
}
