/*
 * Drives a password panel with three pages: registering a password, checking one, and removing the
 * setting. Open shows the page for the given mode. The OK button on that page builds a send
 * parameter from its input fields and hands it to the matching request method. Register and
 * removal requests go to the server; the result either keeps the panel open, retries the same
 * parameter, moves to the fatal scene, or ends in Close. Close reports the outcome and password to
 * m_OnClose once and then destroys this GameObject.
 */
using UnityEngine;

public class UI_ParentalLock : MonoBehaviour
{
    /// <summary>
    /// Selects which of the three pages Open shows.
    /// </summary>
    public enum Type
    {
        Register,
        Auth,
        Unregister
    }

    [SerializeField]
    private GameObject m_PageRegister;
    [SerializeField]
    private GameObject m_PageAuth;
    [SerializeField]
    private GameObject m_PageUnregister;

    [SerializeField]
    private UIInput m_InputPasswordRegister;
    [SerializeField]
    private UIInput m_InputPasswordConfirmRegister;
    [SerializeField]
    private UIInput m_InputPasswordAuth;
    [SerializeField]
    private UIInput m_InputPasswordUnregister;

    /// <summary>
    /// Receives the outcome and the password from Close. It is cleared after the first call, so it
    /// fires at most once.
    /// </summary>
    public System.Action<bool, string> m_OnClose;

    public void Open( Type type )
    {
        // Exactly one page ends up active and the other two hidden, so calling Open again switches
        // modes.
        m_PageRegister.gameObject.SetActive( type == Type.Register );
        m_PageAuth.gameObject.SetActive( type == Type.Auth );
        m_PageUnregister.gameObject.SetActive( type == Type.Unregister );
    }

    public void Close( bool success, string password )
    {
        if( m_OnClose != null )
        {
            m_OnClose( success, password );
            m_OnClose = null;
        }

        // Destroys the whole panel, so nothing may use this component after Close.
        Destroy( gameObject );
    }

    private void RequestSetPassword( UserSetPasswordSendParam sendParam )
    {
        // Blocks other input while the request runs. The success and database-error branches clear
        // it again; the retry branch leaves it set.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<UserSetPasswordSendParam, UserSetPasswordModel>
        (
            UserSetPasswordModel.URL,
            sendParam,
            ( ret ) =>
            {
                switch( ret.Error )
                {
                    case App.Network.Error.None:
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            Singleton<UIManager>.I.CommonUI.OpenDialog
                            ( 
                                Dialog.Type.OK, 
                                "ご家族安心設定をONにしました。\n\n設定したパスワードを\n紛失しないようお気を付けください。", 
                                ( c ) =>
                                { 
                                    // The password is reported only after the user confirms the
                                    // success dialog.
                                    Close( true, sendParam.password );
                                }
                            );
                        }
                        break;
                    // These database errors show the error text and leave the panel open, so the
                    // user can edit the fields and press OK again.
                    case App.Network.Error.ERR_USER_SETPASSWORD_DB_ERROR:
                    case App.Network.Error.ERR_USER_CHECKPASSWORD_DB_ERROR:
                    case App.Network.Error.ERR_USER_RESETPARENTPASS_DB_ERROR:
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                    }
                    break;

                // Any other error asks whether to retry. Yes resends the same sendParam through
                // this method; No moves to the fatal scene.
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog
                        (
                            Dialog.Type.YesNo,
                            ret.Error,
                            ( sel ) =>
                            {
                                if( sel == Dialog.Result.Yes )
                                {
                                    RequestSetPassword( sendParam );
                                }
                                else
                                {
                                    SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                                }
                            }
                        );
                    }
                    break;
                }
            }
        );
    }

    /// <summary>
    /// Makes no server call. It closes at once with success and passes the typed password on to
    /// m_OnClose.
    /// </summary>
    private void RequestCheckPassword( UserCheckPasswordSendParam sendParam )
    {
        Close( true, sendParam.password );
    }

    /// <summary>
    /// Uses the same result handling as RequestSetPassword, including the same-parameter retry and
    /// the fatal-scene exit. On success, the password entered on the removal page is reported
    /// through Close.
    /// </summary>
    private void RequestResetParentPass( UserResetParentPassSendParam sendParam )
    {
        Singleton<NetworkManager>.I.Request<UserResetParentPassSendParam, UserResetParentPassModel>
        (
            UserResetParentPassModel.URL,
            sendParam,
            ( ret ) =>
            {
                switch( ret.Error )
                {
                    case App.Network.Error.None:
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            Singleton<UIManager>.I.CommonUI.OpenDialog
                            ( 
                                Dialog.Type.OK, 
                                "ご家族安心設定をOFFにしました。", 
                                ( c ) =>
                                { 
                                    Close( true, sendParam.password );
                                }
                            );
                        }
                        break;
                    case App.Network.Error.ERR_USER_SETPASSWORD_DB_ERROR:
                    case App.Network.Error.ERR_USER_CHECKPASSWORD_DB_ERROR:
                    case App.Network.Error.ERR_USER_RESETPARENTPASS_DB_ERROR:
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                    }
                    break;

                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog
                        (
                            Dialog.Type.YesNo,
                            ret.Error,
                            ( sel ) =>
                            {
                                if( sel == Dialog.Result.Yes )
                                {
                                    RequestResetParentPass( sendParam );
                                }
                                else
                                {
                                    SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                                }
                            }
                        );
                    }
                    break;
                }
            }
        );
    }

    /// <summary>
    /// The pressed button's GameObject name selects the action; names not listed are ignored.
    /// </summary>
    void OnButton( GameObject buttonObj )
    {
        switch( buttonObj.name )
        {
            case "Button Back":
                // Back counts as failure and reports an empty password.
                Close( false, string.Empty );
                break;
            case "Button OK Register":
				{
                    // Both fields are sent as typed; the panel does not compare them itself.
                    UserSetPasswordSendParam sendParam = new UserSetPasswordSendParam();
					sendParam.password = m_InputPasswordRegister.value;
                    sendParam.confirmPassword = m_InputPasswordConfirmRegister.value;
                    RequestSetPassword( sendParam );
                } 
                break;
            case "Button OK Auth":
                {
                    UserCheckPasswordSendParam sendParam = new UserCheckPasswordSendParam();
                    sendParam.password = m_InputPasswordAuth.value;
                    RequestCheckPassword( sendParam );
                }
                break;
            case "Button OK Unregister":
				{
                    // Only the password from the removal page is sent.
                    UserResetParentPassSendParam sendParam = new UserResetParentPassSendParam();
					sendParam.password = m_InputPasswordUnregister.value;
                    RequestResetParentPass( sendParam );
                }
                break;
        }
    }
}
