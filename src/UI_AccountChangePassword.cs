/*
 * Runs the password change dialog: Open clears the three fields and stores the account type and
 * callback, the change button checks the input locally and sends a request, and Close hides the
 * dialog and calls the callback. The request class depends on the account type, and a
 * screen-blocking collider stays up while the request is in flight.
 */
using App.Network;
using System;
using UnityEngine;

public class UI_AccountChangePassword : MonoBehaviour {

	[SerializeField]
	private UIInput inputOldPassword;
	[SerializeField]
	private UIInput inputNewPassword;
	[SerializeField]
	private UIInput inputConfirmPassword;
	
	private UI_AccountRegister.AccountType accountType;
	private Action callbackComplete;
	
	public void Open( UI_AccountRegister.AccountType type, Action onComplete ){
		inputOldPassword.value = string.Empty;
		inputNewPassword.value = string.Empty;
		inputConfirmPassword.value = string.Empty;

		accountType = type;
		callbackComplete = onComplete;
		gameObject.SetActive( true );
	}

	public void Close(){
		gameObject.SetActive( false );

		if ( callbackComplete != null ) {
			callbackComplete();
		}
	}

	private void OnButton( GameObject buttonObj ){
		// Buttons are told apart by GameObject name, so these strings must match the names in the
		// scene.
		switch( buttonObj.name ){
		case "ButtonChenge":
			RequestChangePassword( inputOldPassword.value, inputNewPassword.value, inputConfirmPassword.value );
			break;

		case "ButtonClose":
			Close();
			break;
		}
	}

	private void RequestChangePassword( string oldPassword, string newPassword, string confirmPassword ){
		//入力チェック
		if( string.IsNullOrEmpty( oldPassword ) || oldPassword.Length < 6 || string.IsNullOrEmpty( newPassword ) || newPassword.Length < 6 ){
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE ));
			return;
		}
		// The confirmation must equal the new password exactly, case included.
		if( string.IsNullOrEmpty( confirmPassword ) || !confirmPassword.Equals( newPassword ) ){
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_PASSWORD_MISMATCH ));
			return;
		}

		RegisterChangePasswordModel.RequestChangePassword req = null;
		// Wcat gets its own request; every other account type sends the Google request.
		if( accountType == UI_AccountRegister.AccountType.Wcat ){
			req = new RegisterChangePasswordModel.RequestWcatChangePassword();

		} else {
			req = new RegisterChangePasswordModel.RequestGoogleChangePassword();
		}
		req.currentPassword = oldPassword;
		req.newPassword = newPassword;
		req.newPasswordConfirm = confirmPassword;

		// Blocks touches until the response arrives; the callback clears it first.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<RegisterChangePasswordModel.RequestChangePassword, RegisterChangePasswordModel>( req.GetUrl(), req,
			( ret ) => {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				switch( ret.Error ){
				case Error.None:
					// Success closes the dialog, and so fires the completion callback, only after
					// the player dismisses the message.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_COMPLETE_PASSWORD ), ( Dialog.Result sel ) => { Close(); } );
					break;

				// Server-side validation errors only show a message and leave the dialog open for
				// correction.
				case Error.ERR_WCAT_CHANGE_PASSWORD_NON_CURRENT_PASSWORD:
				case Error.ERR_WCAT_CHANGE_PASSWORD_NON_NEW_PASSWORD:
				case Error.ERR_WCAT_CHANGE_PASSWORD_NON_NEW_PASSWORD_CONFIRM:
				case Error.ERR_WCAT_CHANGE_PASSWORD_TOO_SHORT:
				case Error.ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_NEW_PASSWORD_CONFIRM:
				case Error.ERR_WCAT_CHANGE_PASSWORD_EQUAL_CURRENT_PASSWORD:
				case Error.ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_PASSWORD:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error );
					break;

				default:
					// Any other error offers a retry: Yes resends the same three values, No moves
					// to the Fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( Dialog.Result sel ) => { if( sel == Dialog.Result.Yes ){ RequestChangePassword( oldPassword, newPassword, confirmPassword ); } else { SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal ); } } );
					break;
				}
			} );
	}
}
