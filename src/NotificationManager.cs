/*
 * Shows a web page in an embedded web view over a UI panel and turns messages posted by the page
 * into app actions. Open builds the view, sets cookies and margins, then loads the URL.
 * OnWebViewEvent acts on each message's prefix. Close destroys the view, passes the result string
 * once to the caller's callback and hides the panel.
 */
using UnityEngine;
using System;
using App;
using App.Network;

public class NotificationManager : Singleton<NotificationManager>
{
	WebViewObject m_WebViewObject;
	[SerializeField]
	Rect m_Margine;
	[SerializeField]
	GameObject m_UIObject;

	const string COOKIE_PT_NAME = "wcatpt";
	const string COOKIE_KEY_VERSION = "apv";
	string result_message = string.Empty;

	Action<string> m_OnClose = null;

	//webviewオープン
	public void Open( string url, Action<string> onClose = null ){
		m_OnClose = onClose;

		m_UIObject.SetActive( true );

		Debug.Log( "[Notification] Open: " + url );
	
		// Each Open adds a new view component and only Close removes it, so Open and Close must be
		// paired. Open also replaces any earlier close callback.
		m_WebViewObject = gameObject.AddComponent<WebViewObject>();
		m_WebViewObject.Init( OnWebViewEvent, string.Empty, string.Empty, string.Empty );

		m_WebViewObject.EvaluateJS( "var appVersion='" + NetworkNative.getNativeVersionName() + "';" );

		m_WebViewObject.SetCookie( NetworkManager.APP_HOST, COOKIE_KEY_VERSION, NetworkNative.getNativeVersionName() );
		//データコード発行PTが存在していたらクッキーにセット
		if( Singleton<NetworkManager>.I.GetPtCookieValue() != string.Empty ){
			// The stored value is expected as name=value: the text before the first '=' becomes
			// the cookie name and the next part becomes its value.
			string[] values = Singleton<NetworkManager>.I.GetPtCookieValue().Split( '=' );
			m_WebViewObject.SetCookie( NetworkManager.APP_HOST, values[0], values[1] );
		}

		m_WebViewObject.LoadURL( url );
		m_WebViewObject.SetVisibility( true );

		// Margins are fractions of the screen, and the rect's width and height serve as the right
		// and bottom insets. For example, on a 1080-wide screen an xMin of 0.05 gives 54 pixels on
		// the left.
		int l = (int)(Screen.width * m_Margine.xMin);
		int t = (int)(Screen.height * m_Margine.yMin);
		int r = (int)(Screen.width * m_Margine.width);
		int b = (int)(Screen.height * m_Margine.height);

		m_WebViewObject.SetMargins(l, t, r, b);
	}

	//ワールドクリアのお祝いページをオープン
	public void OpenCongrats( Action<string> onClose = null ){
		Open( NetworkManager.APP_HOST + "congrats", onClose );
	}

	//webviewメッセージ受信
	void OnWebViewEvent( string msg ){

		if( string.IsNullOrEmpty( msg ) ){
			return;
		}

		//mailtoの場合はCloseしない
		if( msg.StartsWith( "mailto:" ) ){
			Debug.Log("[mailto]:" + msg);
			//メール投稿小画面み出す
			Application.OpenURL( msg );			
		}

		//webviewページ内の"browser:URL"からネイティブブラウザに遷移する
		if( msg.StartsWith( "browser:" ) ){
			string url = msg.Replace("browser:", String.Empty);
			Debug.Log("[browser]:" + url);
			Application.OpenURL( url );		
		}

		//ムービー再生
		if( msg.StartsWith( "movie:" ) ){
			string param = msg.Replace("movie:", String.Empty);

			Debug.Log("[movie]:" + param);

			switch( param ){
				case "tutorial":
					// The movie is not played here; it is assigned to the view's m_OnDestroy hook,
					// and Close below then destroys the view. An unknown movie name just closes.
					m_WebViewObject.m_OnDestroy = () => {
						Handheld.PlayFullScreenMovie( "tutorial_move.mp4", Color.black, FullScreenMovieControlMode.Hidden );
					};
					break;
				case "skill":
					m_WebViewObject.m_OnDestroy = () => {
						Handheld.PlayFullScreenMovie( "tutorial_skill.mp4", Color.black, FullScreenMovieControlMode.Hidden );
					};
					break;
				default:
					break;
			}
			Close( msg );
		}


		//購入完了チェック
		if( msg.StartsWith( "checkPurchase:" ) ){
			string param = msg.Replace("checkPurchase:", String.Empty).ToString();

			// Only 1 gives true. int.Parse throws on text that is not an integer.
			bool isCheck = int.Parse(param) == 1? true: false;

			Debug.Log("[checkPurchase]:" + isCheck);

			//購入成功後に閉じるのではなく購入完了時のファンクタで閉じること
			Native.RestorePurchasedItem( isCheck );

		}

		//現在の画面以外に遷移させたい時は、closeして遷移する
		if( msg.StartsWith( "goto:" ) ){
			Singleton<SoundManager>.I.Play( SoundManager.SE.decide );
			// The close callback receives the whole goto message before the scene change starts.
			// Targets other than gacha and portal only close.
			Close( msg );
			string param = msg.Replace("goto:", String.Empty).ToString();

			Debug.Log("[goto]:" + param);

			switch( param ){
				case "gacha":
					SceneManager.ChangeOutGame( OutGameManager.Scene.Gacha );
					break;
				case "portal":
					SceneManager.ChangeOutGame( OutGameManager.Scene.Portal );
					break;
			}

		}

		if( msg.StartsWith( "close:" )){
			Debug.Log("[close]:");
			Close( msg );
		}
	}	
	

	public void Close(string result){
		GameObject.Destroy(m_WebViewObject);
		m_WebViewObject = null;

		// The callback is cleared after one call, so a second Close does not fire it again.
		if (m_OnClose != null)
		{
			m_OnClose(result);
			m_OnClose = null;
		}

		m_UIObject.SetActive( false );
	}

	/// <summary>
	/// Returns num URL-encoded CR LF pairs; for example, 2 gives %0D%0A%0D%0A, and zero or less
	/// gives an empty string.
	/// </summary>
	string getMailParCode( int num ){
		string retStr = string.Empty;

		for(var i = 0; i < num; i++){
			retStr += "%0D%0A";
		}

		return retStr;
	}

	void OnButton( GameObject buttonObj ){
		// Buttons are matched by GameObject name, so renaming that object stops the back button
		// from closing the view.
		switch( buttonObj.name ){
			case "Button (btn_back) Notification":
				Close( string.Empty );
				break;
		}
	}
}
