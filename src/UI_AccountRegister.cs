/*
 * Drives the account registration panel. It shows one sub-panel per State, collects form input for
 * either a Wcat account or a Google account, checks that input locally and sends it through
 * NetworkManager. Awake picks the first state from the stored player info, so a player who is
 * already registered starts on an account view instead of the menu. OnButton receives clicks by
 * GameObject name and either switches state or builds a send-param and calls one of the two
 * request methods. A successful request replaces the global player info, and Close then runs the
 * onClose callback once and destroys the panel. accountType is shared state: ChangeState writes
 * it, and the Password and Question sub-panels read it when they return.
 */
using UnityEngine;
using System;

public class UI_AccountRegister : MonoBehaviour {

	/// <summary>
	/// Kind of account the panel is working with. ChangeState sets it, and it is handed to the
	/// password sub-panel so that sub-panel knows which account it changes.
	/// </summary>
	public enum AccountType {
		None,
		Wcat,
		Google,
	}

	/// <summary>
	/// Menu through AccountGoogle each make exactly one place object active in ChangeState.
	/// Password and Question deactivate all of them and hand control to a separate sub-panel
	/// component.
	/// </summary>
	public enum State {
		Menu,
		Wcat,
		Google,
		AccountWcat,
		AccountGoogle,
		Password,
		Question,
	}

	[SerializeField]
	private GameObject m_PlaceMenu_Android;
	[SerializeField]
	private GameObject m_PlaceMenu_iOS;
	[SerializeField]
	private GameObject m_PlaceWcat;
	[SerializeField]
	private GameObject m_PlaceGoogle;
	
	[SerializeField]
	private GameObject m_PlaceWcatAccountWcat;
	[SerializeField]
	private GameObject m_PlaceWcatAccountGoogle;
	
	/// <summary>
	/// These sub-panels are opened by the Password and Question states. Their close callbacks
	/// return to the account view that matches accountType.
	/// </summary>
	[SerializeField]
	private UI_AccountChangePassword m_PlaceChangePassword;
	[SerializeField]
	private UI_AccountChangeQuestion m_PlaceChangeQuestion;

	[SerializeField]
	private UIInput m_InputWcatEmail;
	[SerializeField]
	private UIInput m_InputWcatPassword;
	[SerializeField]
	private UIInput m_InputWcatPasswordConfirm;
	/// <summary>
	/// Start fills this list with seven question messages. The selected item's position plus one
	/// becomes secretQuestionType, so the first question is type 1.
	/// </summary>
	[SerializeField]
	private UIPopupList m_PopupListWcatSecretQuestion;
	[SerializeField]
	private UIInput m_InputWcatSecretAnswer;
	
	/// <summary>
	/// When Google OK is pressed, the selected text is matched by name against the device's Google
	/// accounts.
	/// </summary>
	[SerializeField]
	private UIPopupList m_PopupListGoogleEmail;
	[SerializeField]
	private UIInput m_InputGooglePassword;

	[SerializeField]
	private UILabel m_LabelAddressWcat;
	[SerializeField]
	private UILabel m_LabelAddressGoogle;


	/// <summary>
	/// Open resets this to None, and ChangeState overwrites it for every state except Password and
	/// Question. Those two keep the previous value, so their return callbacks can choose the
	/// matching account view.
	/// </summary>
	AccountType accountType;
	
	/// <summary>
	/// Set by Open and called at most once by Close, which clears it afterwards.
	/// </summary>
	Action m_OnClose;


	/// <summary>
	/// For an active prefab, Awake runs during instantiation, before the caller can reach Open. An
	/// advanced player with isAdvancedUser gets the Wcat account view, any other advanced player
	/// gets the Google account view, and everyone else gets the menu.
	/// </summary>
	private void Awake()
	{
		if ( Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced )
		{
			if ( Singleton<GlobalDataManager>.I.m_Player.info.isAdvancedUser )
			{
				ChangeState( State.AccountWcat );
			}
			else
			{
				ChangeState( State.AccountGoogle );
			}
		}
		else
		{
			ChangeState( State.Menu );
		}
	}

	/// <summary>
	/// Appends to items without clearing them, so this relies on running once per panel. The order
	/// of these seven additions fixes the question type numbers sent to the server.
	/// </summary>
	void Start()
	{
		m_PopupListWcatSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_1 ) );
		m_PopupListWcatSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_2 ) );
		m_PopupListWcatSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_3 ) );
		m_PopupListWcatSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_4 ) );
		m_PopupListWcatSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_5 ) );
		m_PopupListWcatSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_6 ) );
		m_PopupListWcatSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_7 ) );
 	}

	/// <summary>
	/// Only stores the callback and resets accountType; the visible state was already chosen in
	/// Awake.
	/// </summary>
	public void Open( Action onClose )
	{
		accountType = AccountType.None;
		m_OnClose = onClose;
	}

	/// <summary>
	/// The callback is nulled after it runs, so a second Close does not call it again. The panel
	/// object is destroyed in either case.
	/// </summary>
	public void Close()
	{
		if ( m_OnClose != null )
		{
			m_OnClose();
			m_OnClose = null;
		}

		Destroy( gameObject );
	}

	private void ChangeState( State state )
	{
		// The Android menu place is hidden for every state; the Menu state shows the iOS menu
		// place.
		m_PlaceMenu_Android.SetActive( false );
		m_PlaceMenu_iOS.SetActive( state == State.Menu );
		m_PlaceWcat.SetActive( state == State.Wcat );
		m_PlaceGoogle.SetActive( state == State.Google );
		m_PlaceWcatAccountWcat.SetActive( state == State.AccountWcat );
		m_PlaceWcatAccountGoogle.SetActive( state == State.AccountGoogle );

		switch ( state )
		{
			case State.Menu:
				accountType = AccountType.None;
				break;
			
			case State.Wcat:
				accountType = AccountType.Wcat;
				break;

			case State.Google:
				accountType = AccountType.Google;
				break;
			
			case State.AccountWcat:
				accountType = AccountType.Wcat;
				// Shows the registered mail address from the player info, which a successful
				// request has just replaced.
				m_LabelAddressWcat.text = Singleton<GlobalDataManager>.I.m_Player.info.advancedUserMail;
				break;
			
			case State.AccountGoogle:
				accountType = AccountType.Google;
				m_LabelAddressGoogle.text = Singleton<GlobalDataManager>.I.m_Player.info.advancedUserMail;
				break;

			case State.Password:
				// accountType is left unchanged here, so the previous state decides where the
				// sub-panel returns: Wcat goes back to AccountWcat, and anything else, None
				// included, goes to AccountGoogle.
				m_PlaceChangePassword.Open( accountType, () => { if ( accountType == AccountType.Wcat ) { ChangeState( State.AccountWcat ); } else { ChangeState( State.AccountGoogle ); } } );
				break;
			
			case State.Question:
				m_PlaceChangeQuestion.Open( () => { if ( accountType == AccountType.Wcat ) { ChangeState( State.AccountWcat ); } else { ChangeState( State.AccountGoogle ); } } );
				break;
		}
	}

	/// <summary>
	/// Checks fields in a fixed order and stops at the first failure with a single OK dialog. For
	/// example, an email of "a b" fails the space check before the password is ever examined.
	/// </summary>
	private void RequestRegistCreateWcatAccount( RegistCreateWcatAccountSendParam sendParam )
	{
		if ( string.IsNullOrEmpty( sendParam.email ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_MAIL_EMPTY ), null );
			return;
		}

		if ( sendParam.email.Contains( " " ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_MAIL_INVALID ), null );
			return;
		}

		// The password needs at least 6 characters: "abc12" (5) is rejected and "abc123" passes.
		if ( string.IsNullOrEmpty( sendParam.password ) || 6 > sendParam.password.Length )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE ), null );
			return;
		}

		// string.Equals compares ordinally, so the confirmation must match exactly, including
		// case.
		if ( string.IsNullOrEmpty( sendParam.confirmPassword ) || ( false == sendParam.confirmPassword.Equals( sendParam.password ) ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_PASSWORD_MISMATCH ), null );
			return;
		}

		// A value of 0 appears when the popup value is not in items, because IndexOf then returns
		// -1 and -1 + 1 = 0.
		if ( 0 >= sendParam.secretQuestionType )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_QUESTION_TYPE_INVALID ), null );
			return;
		}

		if ( string.IsNullOrEmpty( sendParam.secretQuestionAnswer ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_QUESTION_INVALID ), null );
			return;
		}

		// FrontalCollider stays on for the whole request. It is turned off only when the user
		// dismisses a result dialog or declines a retry. On a retry it stays on and the recursive
		// call sets it again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<RegistCreateWcatAccountSendParam, RegistCreateWcatAccountModel>( RegistCreateWcatAccountModel.URL, sendParam, ret => {
			// 正常時
			if ( App.Network.Error.None == ret.Error )
			{
				// The server result replaces the whole player info object, which Awake and the
				// account views read afterwards.
				Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_COMPLETE ), sel => {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Close();
				});
			}
			// その他のエラー
			else
			{
				// The listed codes are input or account problems, shown with an OK dialog so the
				// user can edit the form. Any other code offers a retry with the same sendParam,
				// and declining the retry leaves for the fatal out-game scene.
				switch ( ret.Error )
				{
					// サーバーと通信はできたがリクエストパラメーターが正常でなく保存できなかったケース
					case App.Network.Error.ERR_REGISTER_EMPTY_EMAIL:						// 1102:メールアドレスが空欄だった			
					case App.Network.Error.ERR_REGISTER_TOO_LONG_EMAIL:						// 1103:メールアドレスが設定欄の最大文字数をオーバー
					case App.Network.Error.ERR_REGISTER_EMPTY_PASSWORD:						// 1108:パスワードが空欄だった
					case App.Network.Error.ERR_REGISTER_EMPTY_PASSWORDCONFIRM:				// 1110:パスワード（確認用）が空欄だった
					case App.Network.Error.ERR_REGISTER_TOO_SHORT_PASSWORD:					// 1109:パスワードが設定欄の最小文字数を下回ってた
					case App.Network.Error.ERR_REGISTER_TOO_SHORT_PASSWORD_CONFIRM:			// 1111:パスワード（確認用）が設定欄の最小文字数を下回ってた
					case App.Network.Error.ERR_REGISTER_DIFFERENT_PASSWORD_CONFIRM_PASSWORD:	// 1112:パスワードとパスワード（確認用）が異なっている
					case App.Network.Error.ERR_REGISTER_ADVANCED_PASSWORD_VULNERABLE_PASSWORD:	// 1113：安全でないパスワードが入力されている
					case App.Network.Error.ERR_REGISTER_NOT_SELECTED_SECRET_QUESTION_TYPE:	// 1116：秘密の質問タイプが選択されていない
					case App.Network.Error.ERR_REGISTER_NOT_INPUT_SECRET_QUESTION_ANSWER:	// 1117:秘密の質問の回答が未入力
					case App.Network.Error.ERR_REGISTER_TOO_LONG_SECRET_QUESTION_ANSWER:	// 1118:秘密の質問の回答が設定欄の最大値を上回るデータを送信してきた
					case App.Network.Error.ERR_REGISTER_ALREADY_REGISTERED_EMAIL:			// 1128:文字列としては正常で空でもないが、登録済みのメールアドレス
					case App.Network.Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE:			// 1130:Googleアカウント自体の登録データが不正、もしくはアカウントＩＤ引き継ぎ中
					case App.Network.Error.ERR_REGISTER_GOOGLE_STATUS_BANNED:				// 1131:Googleアカウント自体が不正利用アカウント判定
					case App.Network.Error.ERR_REGISTER_GOOGLE_INVALID_PASSWORD:			// パスワードが安全でない
					case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:				// 1145:WcatアカウントのEMAILが空
					case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:				// 1146:Wcatアカウントのパスワードが空
					case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:	// 1147:WCATアカウントの認証に失敗している
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, sel => {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						});
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
							if ( Dialog.Result.Yes == sel )
							{
								// The recursive call re-runs the local checks, which pass again
								// because sendParam is unchanged.
								RequestRegistCreateWcatAccount( sendParam );
							}
							else
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						});
						break;
				}
			}
		}, string.Empty );
	}

	/// <summary>
	/// Follows the same request and error flow as the Wcat request, but with only two local checks.
	/// </summary>
	private void RequestRegistCreateGoogleAccount( RegistCreateGoogleAccountSendParam sendParam )
	{
		// An empty account is rejected. An account named "---" with no key also counts as no
		// selection.
		if ( string.IsNullOrEmpty( sendParam.account ) || ( ( sendParam.account == "---" ) && string.IsNullOrEmpty( sendParam.accountKey ) ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_ACCOUNT_INVALID ), null );
			return;
		}

		// Uses the same 6-character minimum as the Wcat form.
		if ( string.IsNullOrEmpty( sendParam.password ) || 6 > sendParam.password.Length )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE ), null );
			return;
		}

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<RegistCreateGoogleAccountSendParam, RegistCreateWcatAccountModel>( RegistCreateGoogleAccountModel.URL, sendParam, ret => {
			// 正常時
			if ( App.Network.Error.None == ret.Error )
			{
				Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_COMPLETE ), sel => {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Close();
				});
			}
			// その他のエラー
			else
			{
				switch ( ret.Error )
				{
					// サーバーと通信はできたがリクエストパラメーターが正常でなく保存できなかったケース
					case App.Network.Error.ERR_REGISTER_EMPTY_EMAIL:						// 1102:メールアドレスが空欄だった			
					case App.Network.Error.ERR_REGISTER_TOO_LONG_EMAIL:						// 1103:メールアドレスが設定欄の最大文字数をオーバー
					case App.Network.Error.ERR_REGISTER_EMPTY_PASSWORD:						// 1108:パスワードが空欄だった
					case App.Network.Error.ERR_REGISTER_EMPTY_PASSWORDCONFIRM:				// 1110:パスワード（確認用）が空欄だった
					case App.Network.Error.ERR_REGISTER_TOO_SHORT_PASSWORD:					// 1109:パスワードが設定欄の最小文字数を下回ってた
					case App.Network.Error.ERR_REGISTER_TOO_SHORT_PASSWORD_CONFIRM:			// 1111:パスワード（確認用）が設定欄の最小文字数を下回ってた
					case App.Network.Error.ERR_REGISTER_DIFFERENT_PASSWORD_CONFIRM_PASSWORD:	// 1112:パスワードとパスワード（確認用）が異なっている
					case App.Network.Error.ERR_REGISTER_ADVANCED_PASSWORD_VULNERABLE_PASSWORD:	// 1113：安全でないパスワードが入力されている
					case App.Network.Error.ERR_REGISTER_NOT_SELECTED_SECRET_QUESTION_TYPE:	// 1116：秘密の質問タイプが選択されていない
					case App.Network.Error.ERR_REGISTER_NOT_INPUT_SECRET_QUESTION_ANSWER:	// 1117:秘密の質問の回答が未入力
					case App.Network.Error.ERR_REGISTER_TOO_LONG_SECRET_QUESTION_ANSWER:	// 1118:秘密の質問の回答が設定欄の最大値を上回るデータを送信してきた
					case App.Network.Error.ERR_REGISTER_ALREADY_REGISTERED_EMAIL:			// 1128:文字列としては正常で空でもないが、登録済みのメールアドレス
					case App.Network.Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE:			// 1130:Googleアカウント自体の登録データが不正、もしくはアカウントＩＤ引き継ぎ中
					case App.Network.Error.ERR_REGISTER_GOOGLE_STATUS_BANNED:				// 1131:Googleアカウント自体が不正利用アカウント判定
					case App.Network.Error.ERR_REGISTER_GOOGLE_INVALID_PASSWORD:			// パスワードが安全でない
					case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:				// 1145:WcatアカウントのEMAILが空
					case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:				// 1146:Wcatアカウントのパスワードが空
					case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:	// 1147:WCATアカウントの認証に失敗している
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, sel => {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						});
						break;
					default:
						// Yes resends the same sendParam through this method; No turns the
						// collider off and goes to the fatal scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
							if ( Dialog.Result.Yes == sel )
							{
								RequestRegistCreateGoogleAccount( sendParam );
							}
							else
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						});
						break;
				}
			}
		}, string.Empty );
	}

	/// <summary>
	/// Dispatches on the clicked GameObject's name, so renaming a button in the prefab disconnects
	/// it from its case here.
	/// </summary>
	private void OnButton( GameObject buttonObj )
	{
		switch ( buttonObj.name )
		{
			case "Button Menu Back":
				Close();
				break;

			case "Button Menu Wcat":
				ChangeState( State.Wcat );
				break;

			case "Button Menu Google":
				ChangeState( State.Google );
				break;

			
			case "Button Wcat Back":
				ChangeState( State.Menu );
				break;

			case "Button Wcat OK":
			{
				RegistCreateWcatAccountSendParam sendParam = new RegistCreateWcatAccountSendParam();
				sendParam.email					= m_InputWcatEmail.value;
				sendParam.password				= m_InputWcatPassword.value;
				sendParam.confirmPassword		= m_InputWcatPasswordConfirm.value;
				// The first question gives 1. A value not found in items gives -1 + 1 = 0, which
				// the request rejects.
				sendParam.secretQuestionType	= m_PopupListWcatSecretQuestion.items.IndexOf( m_PopupListWcatSecretQuestion.value ) + 1;
				sendParam.secretQuestionAnswer	= m_InputWcatSecretAnswer.value;

				RequestRegistCreateWcatAccount( sendParam );
			}
				break;

			
			case "Button Google Back":
				ChangeState( State.Menu );
				break;

			case "Button Google OK":
			{
				RegistCreateGoogleAccountSendParam sendParam = new RegistCreateGoogleAccountSendParam();

				// If no device account has the popup's name, both account and key become empty,
				// and the account check then fails.
				var account = NetworkNative.getGoogleAccounts().googleAccounts.Find( i => i.name == m_PopupListGoogleEmail.value );
				sendParam.account				= account != null ? account.name : string.Empty;
				sendParam.accountKey			= account != null ? account.key  : string.Empty;
				sendParam.password				= m_InputGooglePassword.value;

				RequestRegistCreateGoogleAccount( sendParam );
			}
			break;

			
			// Advanced players close the panel from the account view; everyone else returns to the
			// menu.
			case "Button Account Back":
				if ( Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced )
				{
					Close();
				}
				else
				{
					ChangeState( State.Menu );
				}
				break;

			case "Button Account Password":
				ChangeState( State.Password );
				break;

			case "Button Account Question":
				ChangeState( State.Question );
				break;
		}
	}
}
