/*
 * Lets the player choose a display name. Awake fills the input with a randomly picked
 * message-table entry and draws the terms checkbox from its initial unchecked state. OK trims the
 * input, checks its length and then the terms flag, and only when both pass sends the name; a
 * successful reply replaces the player's info, cards, weapons, items and decks, rebuilds the
 * decks, refreshes the top menu when an out-game manager exists and closes. Close invokes
 * m_OnClose once and clears it.
 */
using UnityEngine;
using App;
using App.Network;
using Message;
using SNS;

public class UI_InputUserName : MonoBehaviour
{
    [SerializeField]
    UIInput m_InputName;

    [SerializeField]
    UISprite m_CheckOffSprite;

    [SerializeField]
    UISprite m_CheckOnSprite;

    [SerializeField]
    UIButton m_Button;

    [SerializeField]
    UISprite m_ButtonBaseSprite;

    [SerializeField]
    UISprite m_ButtonLabelSprite;

    /// <summary>
    /// Starts false, flipped by the agreement toggle; it gates submission in CheckInputName and
    /// drives the checkbox and button sprites.
    /// </summary>
    bool m_isTerms;

    public System.Action m_OnClose;

    //-----------------------------------------------------
    // MonoBehaviour関数
    //-----------------------------------------------------

    void Awake()
    {
        // Int Random.Range excludes its upper bound, so one of the 39 message ids 646 through 684
        // is chosen.
        Common_msg msg = (Common_msg)UnityEngine.Random.Range(646, 685);
        m_InputName.value = Singleton<MessageManager>.I.GetMessage(msg);
        UpdateTerms();
    }

    //-----------------------------------------------------
    // パブリック関数
    //-----------------------------------------------------

    public void Close()
    {
        if (m_OnClose != null)
            m_OnClose();

        m_OnClose = null;
    }

    //-----------------------------------------------------
    // プライベート関数
    //-----------------------------------------------------

    void CheckInputName(string input, System.Action onSuccess)
    {
        // The length is checked before the terms flag, so an empty name with the box unchecked
        // shows only the length warning; 10 characters pass and 11 fail.
        if (input.Length <= 0 || 10 < input.Length)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.SYS_NAME_WARNING_OVER));
        }
        else if (!m_isTerms)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.SYS_NAME_WARNING_TERMS));
        }
        else
        {
            onSuccess();
        }
    }

    void RequestUserUpdateName(UserUpdateNameSendParam sendParam, System.Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<UserUpdateNameSendParam, UserUpdateNameModel>(UserUpdateNameModel.URL, sendParam, ret =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            switch (ret.Error)
            {
                case Error.None:    //  成功
                    {
                        Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
                        Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                        Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                        Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                        // Runs after all stock and decks are replaced so the rebuilt decks see the
                        // new data.
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        if (Singleton<OutGameManager>.IsValid())
                        {
                            Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        }

                        Native.PublishInstallToFacebook();

                        onComplete();
                    }
                    break;
                // A rejected name only shows the error; the screen stays open for another attempt.
                case Error.ERR_USER_CHANGE_NAME:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
                    }
                    break;

                // Other errors resend the same parameters on Yes, or move to the fatal scene.
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                RequestUserUpdateName(sendParam, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
            }
        });
    }
    
    void UpdateTerms()
    {
        m_CheckOffSprite.gameObject.SetActive(!m_isTerms);
        m_CheckOnSprite.gameObject.SetActive(m_isTerms);

        // The button only looks disabled while terms are unchecked; it still receives presses, and
        // CheckInputName enforces the rule.
        m_ButtonBaseSprite.spriteName = m_isTerms ? "btn_common2" : "btn_common2_disable";
        m_ButtonLabelSprite.spriteName = m_isTerms ? "txt_ok" : "txt_ok_disable";
    }

    //-----------------------------------------------------
    // コールバック関数
    //-----------------------------------------------------

    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button OK":
                {
                    // Trimmed so leading and trailing spaces neither count toward the length nor
                    // get sent.
                    string input = m_InputName.value.Trim();
                    CheckInputName(input, () =>
                        {
                            UserUpdateNameSendParam sendParam = new UserUpdateNameSendParam();
                            sendParam.name = input;
                            RequestUserUpdateName(sendParam, () =>
                                {
                                    Close();
                                }
                            );
                        }
                    );
                }
                break;
            case "Toggle Agreement":
                m_isTerms = !m_isTerms;
                UpdateTerms();
                break;

            case "Label Agreement":
                Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Play, null);
                break;
        }
    }
}
