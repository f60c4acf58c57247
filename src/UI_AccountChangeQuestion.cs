/*
 * Shows a panel for changing the account's secret question and answer. Open fills the question
 * popup with seven localized questions, clears the answer and shows the panel. The change button
 * turns the chosen question into a 1-based type number and passes it, with the answer, to
 * RequestChangeQuestion, which checks both locally, sends the request and acts on the server's
 * error code. Close hides the panel and runs the callback from the latest Open, whether or not a
 * change was made.
 */
using UnityEngine;
using System;

// 秘密の質問変更
public class UI_AccountChangeQuestion : MonoBehaviour
{
	[SerializeField]
	private UIPopupList popupListSecretQuestion;
	[SerializeField]
	private UIInput inputSecretAnswer;

	/// <summary>
	/// Set by each Open and run by Close without being reset, so it fires once for every Close
	/// call.
	/// </summary>
	private Action callbackComplete;

	///////////////////////////////////////////////////////////////////////////////
	//
	// 開く
	//
	public void Open( Action onComplete )
	{
		// 秘密の質問を追加
		popupListSecretQuestion.items.Clear();
		// The list is cleared first so that reopening does not duplicate entries; the order
		// matters because an item's position + 1 becomes the question type sent to the server.
		popupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_1 ) );
		popupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_2 ) );
		popupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_3 ) );
		popupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_4 ) );
		popupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_5 ) );
		popupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_6 ) );
		popupListSecretQuestion.items.Add( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SECRET_Q_7 ) );

		inputSecretAnswer.value = string.Empty;
		callbackComplete = onComplete;
		gameObject.SetActive( true );
	}

	///////////////////////////////////////////////////////////////////////////////
	//
	// 閉じる
	//
	public void Close()
	{
		gameObject.SetActive( false );
		if ( callbackComplete != null )
			callbackComplete();
	}

	///////////////////////////////////////////////////////////////////////////////
	//
	// ボタン
	//
	private void OnButton( GameObject buttonObj )
	{
		switch ( buttonObj.name )
		{
		// IndexOf returns -1 when the popup value is not one of the items, which gives type 0, and
		// RequestChangeQuestion rejects that; choosing the third question gives index 2 and type
		// 3.
		case "ButtonChenge" : RequestChangeQuestion( popupListSecretQuestion.items.IndexOf( popupListSecretQuestion.value ) + 1, inputSecretAnswer.value ); break;
		case "ButtonClose"	: Close(); break;
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	//
	// 秘密の質問変更リクエスト
	//
	private void RequestChangeQuestion( int type, string answer )
	{
		if ( type <= 0 )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_QUESTION_TYPE_INVALID ), null );
			return;
		}
		if ( string.IsNullOrEmpty( answer ) == true )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_QUESTION_INVALID ), null );
			return;
		}

		RegisterChangeQuestionModel.RequestChangeQuestion sendParam = new RegisterChangeQuestionModel.RequestChangeQuestion(); 
		sendParam.secretQuestionType = type;
		sendParam.secretQuestionAnswer = answer;

		// Raised before sending and lowered first thing in the response callback, so it is on only
		// while the request is outstanding.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request< RegisterChangeQuestionModel.RequestChangeQuestion, RegisterChangeQuestionModel >( RegisterChangeQuestionModel.RequestChangeQuestion.URL, sendParam, ( ret ) =>
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				switch ( ret.Error )
				{
				case App.Network.Error.None:
					// On success the panel closes, and so fires callbackComplete, only after the
					// user dismisses the dialog.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_COMPLETE_QUESTION ),
						( sel ) =>
						{
							Close();
						} );
					break;
				// These validation errors show the error in an OK dialog and leave the panel open
				// so the input can be corrected.
				case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER:
				case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_SELECTED:
				case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_TOO_LONG:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, null );
					break;
				default:
					// Any other error offers a retry: Yes resends the same type and answer through
					// this method, and No leaves for the Fatal out-game scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error,
						( sel ) =>
						{
							if ( sel == Dialog.Result.Yes )
								RequestChangeQuestion( type, answer );
							else
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						} );
					break;
				}
			}, string.Empty );
	}
}
