/*
 * Popup showing the player's remaining invite count and invite code, with buttons to share the
 * code by mail, Line or Twitter. Awake picks the open and close tweens off the background sprite
 * by tween group; Start plays the open tween, fills the labels and hides each share button whose
 * poster reports not enabled. Close only plays the close tween, and OnCloseComplete destroys the
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;
using Message;
using SNS;

public class UI_InvitationBox : MonoBehaviour
{
    [SerializeField]
    UISprite m_SpriteBG;

    [SerializeField]
    UILabel m_LabelRestNum;

    [SerializeField]
    UILabel m_LabelInviteCode;

    [SerializeField]
    UIButton m_ButtonMail;

    [SerializeField]
    UIButton m_ButtonLine;

    [SerializeField]
    UIButton m_ButtonTwitter;

    UITweener m_TweenOpen;

    UITweener m_TweenClose;

    //-----------------------------------------------------
    // MonoBehaviour関数
    //-----------------------------------------------------

    void Awake()
    {
        // Tweens are matched by tweenGroup against eInvitationBoxTweenGroup; Find returns null
        // when no tween has that group.
        List<UITweener> tweenList = new List<UITweener>(m_SpriteBG.gameObject.GetComponents<UITweener>());
        m_TweenOpen = tweenList.Find(i => i.tweenGroup == (int)eInvitationBoxTweenGroup.Open);
        m_TweenClose = tweenList.Find(i => i.tweenGroup == (int)eInvitationBoxTweenGroup.Close);
    }

    public void Start()
    {
        m_TweenOpen.enabled = true;
        // Reset before playing so the tween always starts from its first frame.
        m_TweenOpen.ResetToBeginning();
        m_TweenOpen.PlayForward();

        m_LabelRestNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.SYS_INVITE_REST_NUM),
            Singleton<GlobalDataManager>.I.m_Player.status.canInviteCount
        );
        m_LabelInviteCode.text = Singleton<GlobalDataManager>.I.m_Player.info.inviteCode;

        // A share button stays visible only when that poster's IsEnabled returns true.
        m_ButtonMail.gameObject.SetActive(new SNSPostMail().IsEnabled());
        m_ButtonLine.gameObject.SetActive(new SNSPostLine().IsEnabled());
        m_ButtonTwitter.gameObject.SetActive(new SNSPostTwitter().IsEnabled());
    }
    
    //-----------------------------------------------------
    // パブリック関数
    //-----------------------------------------------------

    public void Close()
    {
        m_TweenClose.enabled = true;
        m_TweenClose.ResetToBeginning();
        m_TweenClose.PlayForward();
    }

    public void OnCloseComplete()
    {
        GameObject.Destroy(this.gameObject);
    }

    //-----------------------------------------------------
    // コールバック関数
    //----------------------------------------------------- 

    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Close":
                Close();
                break;

            case "Button Mail":
                {
                    SNSPostMail poster = new SNSPostMail();
                    // Each share button posts the same invite code read fresh from the player
                    // info.
                    poster.Post(Singleton<GlobalDataManager>.I.m_Player.info.inviteCode);
                }
                break;

            case "Button Line":
                {
                    SNSPostLine poster = new SNSPostLine();
                    poster.Post(Singleton<GlobalDataManager>.I.m_Player.info.inviteCode);
                }
                break;

            case "Button Twitter":
                {
                    SNSPostTwitter poster = new SNSPostTwitter();
                    poster.Post(Singleton<GlobalDataManager>.I.m_Player.info.inviteCode);
                }
                break;
        }
    }
}
