/*
 * Runs a login panel for signing in to an existing account, either with an email and password or
 * with a Google account, by switching between a menu page and input pages. Button clicks are
 * dispatched by object name, and each OK button builds a send-parameter object from the inputs
 * plus the device's unique ID and passes it to one of two request methods. Each request method
 * checks its inputs locally and sends the request. On success it copies the token, user hash and
 * player data into GlobalDataManager and saves the account before closing. Open only stores the
 * close callback, and Close reports success or failure through it and then destroys the panel.
 */
using UnityEngine;
using System;
// WCAT/Google認証
public class UI_AccountLogin : MonoBehaviour
{
	/// <summary>
	/// Selects which page ChangeState shows; Google maps only to the iOS page, because the Android
	/// page is always hidden.
	/// </summary>
	public enum State
	{
		Menu,
		Wcat,
		Google,
	}

	[SerializeField]
	private GameObject	m_PlaceMenu;			// メニュー
	[SerializeField]
	private GameObject	m_PlaceWcat;			// WCAT認証
	[SerializeField]
	private GameObject	m_PlaceGoogle_Android;	// Google認証(Android用)	※Android端末は、閉じたままになるので this.m_PlaceGoogle_Android.SetActive(false); で静的に消しておく
	[SerializeField]
	private GameObject	m_PlaceGoogle_iOS;		// Google認証(iOS用)
	[SerializeField]
	private UIInput		m_InputWcatEmail;		// WCATのメールアドレス入力欄
	[SerializeField]
	private UIInput		m_InputWcatPassword;	// WCATのパスワード入力欄
	[SerializeField]
	private UIPopupList	m_PopupListGoogle_AndroidEmail;	// Google(Android用)のメールアドレスのポップアップリスト
	[SerializeField]
	private UIInput		m_InputGoogle_AndroidPassword;	// Google(Android用)のメールアドレスのパスワード
	[SerializeField]
	private UIInput		m_InputGoogle_iOSEmail;	// Google(iOS用)のメールアドレス入力欄
	[SerializeField]
	private UIInput		m_InputGoogle_iOSPassword;	// Google(iOS用)のメールアドレスのパスワード

	/// <summary>
	/// Cleared right after it is invoked, so the callback fires at most once.
	/// </summary>
	private System.Action< bool > m_OnClose;

	void Awake()
	{
		// Runs before Open can be called, so the panel starts on the menu page.
		ChangeState( State.Menu );
	}

	void Start()
	{
	}

	public void Open( System.Action< bool > onClose )
	{
		// Changes nothing on screen; the page set in Awake stays.
		this.m_OnClose = onClose;
	}

	public void Close( bool isSuccess = false )
	{
		// The callback runs before Destroy, while the panel object still exists.
		if( this.m_OnClose != null ) { this.m_OnClose(isSuccess); this.m_OnClose = null; }
		Destroy( this.gameObject );
	}

	private void ChangeState( State state )
	{
		this.m_PlaceMenu.SetActive( state == State.Menu );
		this.m_PlaceWcat.SetActive( state == State.Wcat );
		this.m_PlaceGoogle_Android.SetActive( false );	// 静的に消す
		this.m_PlaceGoogle_iOS.SetActive( state == State.Google );
	}

	private void RequestRegistAuthWcat( RegistAuthWcatSendParam sendParam )
	{
		{// 入力にエラーがないか
			// Empty fields are rejected with a dialog before any request is sent, and
			// FrontalCollider is left untouched in that case.
			if( string.IsNullOrEmpty(sendParam.email) ) {
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, "入力された情報が正しくありません。\nメールアドレスを入力してください。", null );
				return ;
			}
			if( string.IsNullOrEmpty(sendParam.password) ) {
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, "入力された情報が正しくありません。\nパスワードを入力してください。", null );
				return ;
			}
		}	// 入力にエラーがないか

		// Stays raised through the response and its dialog. It is lowered only when the user
		// dismisses a dialog or declines a retry, and a retry raises it again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request< RegistAuthWcatSendParam, RegistAuthWcatModel >( RegistAuthWcatModel.URL, sendParam,		// リクエスト送信
			ret =>
			{	// 成功か失敗
				switch ( ret.Error )
				{
				case App.Network.Error.None:					// 成功
					// The token comes from the network manager's temporary token rather than from
					// the response. The account is written to storage before the player data is
					// replaced.
					Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
					Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;
					SaveData.SetData<GlobalDataManager.Account>( SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account );
					SaveData.Save();
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
					Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
					Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
					Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, "ログインに成功しました。", (sel) =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Close(true);
						} );
					}
					break;
				case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
				case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
				case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:
					// These errors only show an OK dialog; the panel stays on the same page so the
					// input can be corrected.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error,										// 失敗のメッセージを開く
						(sel) =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						} );
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error,									// 失敗のメッセージを開く
						(sel)=>
						{
							// Yes resends the same parameters by calling this method again; No
							// lowers the collider and goes to the Fatal out-game scene.
							if( sel == Dialog.Result.Yes ) { RequestRegistAuthWcat( sendParam ); }
							else { Singleton<UIManager>.I.CommonUI.FrontalCollider = false; SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal ); }
						} );
					break;
				}
			}, string.Empty );
	}

	private void RequestRegistAuthGoogle( RegistAuthGoolgeSendParam sendParam )
	{
		{// 入力にエラーがないか
			// An account value of "---" is treated the same as an empty one.
			if( string.IsNullOrEmpty(sendParam.account) || sendParam.account == "---" ) {
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, "入力された情報が正しくありません。\nアカウントを入力してください。", null );
				return ;
			}
			if( string.IsNullOrEmpty(sendParam.password) ) {
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, "入力された情報が正しくありません。\nパスワードを入力してください。", null );
				return ;
			}
		}	// 入力にエラーがないか

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// On success it reads the same result fields as the email route and stores them the same
		// way.
		Singleton<NetworkManager>.I.Request< RegistAuthGoolgeSendParam, RegistAuthWcatModel >( RegistAuthGoolgeModel.URL, sendParam,					// リクエスト送信
			ret =>
			{	// 成功か失敗
				switch ( ret.Error )
				{
				case App.Network.Error.None:					// 成功
					Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
					Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;
					SaveData.SetData<GlobalDataManager.Account>( SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account );
					SaveData.Save();
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
					Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
					Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
					Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, "ログインに成功しました。", (sel) =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Close(true);
						} );
					}
					break;
				// Google-specific errors and the email-route input errors are all handled as
				// non-retry cases and get only an OK dialog.
				case App.Network.Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE:
				case App.Network.Error.ERR_REGISTER_GOOGLE_STATUS_BANNED:
				case App.Network.Error.ERR_REGISTER_GOOGLE_INVALID_PASSWORD:
				case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
				case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
				case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error,										// 失敗のメッセージを開く
						(sel) =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						} );
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error,									// 失敗のメッセージを開く
						(sel)=>
						{
							if( sel == Dialog.Result.Yes ) { RequestRegistAuthGoogle( sendParam ); }
							else { Singleton<UIManager>.I.CommonUI.FrontalCollider = false; SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal ); }
						} );
					break;
				}
			}, string.Empty );
	}

	private void OnButton( GameObject buttonObj )
	{
		switch ( buttonObj.name )
		{
		case "Button Menu Back" :
			Close(false);
			break;
		case "Button Menu Wcat" :
			ChangeState( State.Wcat );
			break;
		case "Button Menu Google" :
			ChangeState( State.Google );
			break;
		case "Button Wcat Back" :
			ChangeState( State.Menu );
			break;
		case "Button Wcat OK" :
			RegistAuthWcatSendParam sendWcat = new RegistAuthWcatSendParam();
			sendWcat.email = this.m_InputWcatEmail.value;
			sendWcat.password = this.m_InputWcatPassword.value;
			// Each send-parameter object carries the device's unique ID together with the user's
			// input.
			sendWcat.uniqueId = NetworkNative.getUniqueDeviceId();
			this.RequestRegistAuthWcat( sendWcat );
			break;
		case "Button Google Android Back" :
			ChangeState( State.Menu );
			break;
		case "Button Google Android OK" :
			RegistAuthGoolgeSendParam sendGoogle_Android = new RegistAuthGoolgeSendParam();
			// Looks up the device's Google accounts by the name chosen in the popup. If none
			// matches, the account and key are sent empty, and the empty check in
			// RequestRegistAuthGoogle stops the request.
			NetworkNative.GoogleAccount account = NetworkNative.getGoogleAccounts().googleAccounts.Find((i)=>{ return i.name == this.m_PopupListGoogle_AndroidEmail.value; });
			sendGoogle_Android.account = (account != null) ? account.name : string.Empty;
			sendGoogle_Android.accountKey = (account != null) ? account.key : string.Empty;
			sendGoogle_Android.password = this.m_InputGoogle_AndroidPassword.value;
			sendGoogle_Android.uniqueId = NetworkNative.getUniqueDeviceId();
			this.RequestRegistAuthGoogle( sendGoogle_Android );
			break;
		case "Button Google iOS Back" :
			ChangeState( State.Menu );
			break;
		case "Button Google iOS OK" :
			RegistAuthGoolgeSendParam sendGoogle_iOS = new RegistAuthGoolgeSendParam();
			// The iOS route sends the typed email as the account and sets no account key.
			sendGoogle_iOS.account = this.m_InputGoogle_iOSEmail.value;
			sendGoogle_iOS.password = this.m_InputGoogle_iOSPassword.value;
			sendGoogle_iOS.uniqueId = NetworkNative.getUniqueDeviceId();
			this.RequestRegistAuthGoogle( sendGoogle_iOS );
			break;
		}
	}
}
