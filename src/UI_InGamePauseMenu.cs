/*
 * Fills in and lays out the in-game pause menu from the current location, quest, deck leader and
 * helper, and reports button presses to a single callback. Setup must run before the menu is
 * shown, and Start sizes the background collider to the panel. OpenOption spawns the options
 * screen as a child; when it closes, the in-game UI and mini map are rebuilt if the handedness
 * setting changed. The click handlers only forward a PushedButton value to onComplete.
 */
using UnityEngine;
using static ConfigModel;

public class UI_InGamePauseMenu : MonoBehaviour
{
    /// <summary>
    /// Values passed to onComplete to say which button was pressed.
    /// </summary>
    public enum PushedButton
    {
        Close,
        Option,
        Retire,
    }

    /// <summary>
    /// Read in Start to size the background collider, so it must be set before then.
    /// </summary>
    [HideInInspector]
    public UIPanel panel;

    [SerializeField]
    private UILabel locationName;

    [SerializeField]
    private UILabel missionName;
    [SerializeField]
    private UILabel missionPurpose;

    [SerializeField]
    private UILabel leaderSkillName;
    [SerializeField]
    private UILabel leaderSkillDesc;

    [SerializeField]
    private UILabel friendSkillRoot;
    [SerializeField]
    private UILabel friendSkillName;
    [SerializeField]
    private UILabel friendSkillDesc;

    [SerializeField]
    private UIWidget bgCollider;
    /// <summary>
    /// Indexed 0 to 2 in Setup, so all three entries must be assigned.
    /// </summary>
    [SerializeField]
    private UILabel[] subMissions = new UILabel[3];

    [SerializeField]
    private UISprite bg;
    [SerializeField]
    private UISprite closeButton;
    [SerializeField]
    private UISprite optionButton;
    [SerializeField]
    private UISprite retireButton;

    /// <summary>
    /// In co-op, Setup moves the first two separators and hides the third.
    /// </summary>
    [SerializeField]
    private UISprite[] separators = new UISprite[3];

    private UI_Option option;

    /// <summary>
    /// The handedness held before the options screen opened, compared again when it closes.
    /// </summary>
    private ConfigModel.Param.HandednessType handedness;


    /// <summary>
    /// Receives each button press; presses are dropped while it is null.
    /// </summary>
    [HideInInspector]
    public System.Action<PushedButton> onComplete;


    /// ポーズメニューを開く
    public void Setup(bool isCoop)
    {
        this.locationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
        
        this.missionName.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
        this.missionPurpose.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.clearRequirement;

        this.leaderSkillName.text = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.LeaderSkillName;
        this.leaderSkillDesc.text = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.LeaderSkillDescription;

        // The co-op layout shrinks the background to 450 high, moves the header rows and hides the
        // sub-missions, the last separator and the friend skill. It also moves the buttons to fit.
        if (isCoop)
        {
            this.bg.height = 450;

            this.locationName.transform.localPosition = new Vector3(0f, 171f, 0f);
            this.separators[0].transform.localPosition = new Vector3(0f, 138f, 0f);
            this.missionName.transform.localPosition = new Vector3(0f, 93f, 0f);
            this.missionPurpose.transform.localPosition = new Vector3(0f, 60f, 0f);
            this.separators[1].transform.localPosition = new Vector3(0f, 23.7f, 0f);

            this.subMissions[0].gameObject.SetActive(false);
            this.subMissions[1].gameObject.SetActive(false);
            this.subMissions[2].gameObject.SetActive(false);

            this.separators[2].gameObject.SetActive(false);

            this.friendSkillRoot.gameObject.SetActive(false);
            this.friendSkillName.gameObject.SetActive(false);
            this.friendSkillDesc.gameObject.SetActive(false);

            // Only Y changes, so the buttons keep their horizontal place.
            this.optionButton.transform.localPosition = new Vector3(this.optionButton.transform.localPosition.x, -145f, this.optionButton.transform.localPosition.z);
            this.retireButton.transform.localPosition = new Vector3(this.retireButton.transform.localPosition.x, -145f, this.retireButton.transform.localPosition.z);
            this.closeButton.transform.localPosition = new Vector3(this.closeButton.transform.localPosition.x, 164f, this.closeButton.transform.localPosition.z);
        }
        else
        {
            // Newlines are removed so each sub-mission stays on one line in its label.
            this.subMissions[0].text = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm1Name.Replace("\n", string.Empty);
            this.subMissions[1].text = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm2Name.Replace("\n", string.Empty);
            this.subMissions[2].text = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm3Name.Replace("\n", string.Empty);

            if (Singleton<GlobalDataManager>.I.m_HelperInfo != null)
            {
                // A helper that is not followed shows a fixed notice in place of its skill name,
                // and the description is hidden.
                if (Singleton<GlobalDataManager>.I.m_HelperInfo.following)
                {
                    this.friendSkillName.text = Singleton<GlobalDataManager>.I.m_HelperInfo.card.LeaderSkillName;
                    this.friendSkillDesc.text = Singleton<GlobalDataManager>.I.m_HelperInfo.card.LeaderSkillDescription;
                }
                else
                {
                    this.friendSkillName.text = "フォローしていないと発動しません";
                    this.friendSkillDesc.gameObject.SetActive(false);
                }
            }
            else
            {
                this.friendSkillName.gameObject.SetActive(false);
                this.friendSkillDesc.gameObject.SetActive(false);
            }
        }

        // Applies in both modes, after the layout above.
        if (Singleton<InGameManager>.I.IsScenario)
        {
            this.retireButton.gameObject.SetActive(false);
        }
    }


    private void Start()
    {
        // Covers the whole panel so that taps behind the menu hit this widget; the sizes are
        // truncated to int.
        bgCollider.width = (int)panel.width;
        bgCollider.height = (int)panel.height;
    }


    private void Update()
    {

    }


    /// オプション画面へ遷移する
    public void OpenOption()
    {
        // The prefab root must be a GameObject carrying a UI_Option, or the cast or the calls that
        // follow fail.
        this.option = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_Option"))).GetComponent<UI_Option>();
        this.option.transform.parent = this.transform;
        this.option.transform.localPosition = Vector3.zero;
        this.option.transform.localRotation = Quaternion.identity;
        this.option.transform.localScale = Vector3.one;

        // Recorded before opening so the close callback can tell whether the setting changed.
        this.handedness = Singleton<GlobalDataManager>.I.m_Config.handednessType;

        this.option.Open(true, () =>
        {
            // A changed handedness destroys and recreates the in-game UI and sets up the mini map
            // again; an unchanged one leaves both as they are.
            if (this.handedness != Singleton<GlobalDataManager>.I.m_Config.handednessType)
            {
                Destroy(Singleton<InGameManager>.I.InGameUI.gameObject);
                Singleton<InGameManager>.I.CreateInGameUI();
                Singleton<StageManager>.I.SetupMiniMap();
            }

            // Runs in both cases, so the option field is null again once the screen has closed.
            Destroy(this.option.gameObject);
            this.option = null;
        });
    }


    /// ポーズメニューを閉じる
    public void Close(System.Action onComplete)
    {
        // Close does nothing but run the given callback, if there is one.
        if (onComplete != null)
        {
            onComplete();
        }
    }


    /// ボタン押下時のコールバック
    private void OnClickRetire(GameObject buttonObj)
    {
        // The pressed object is not used; the choice is reported only through onComplete.
        if (this.onComplete != null)
        {
            this.onComplete(PushedButton.Retire);
        }
    }
    private void OnClickOption(GameObject buttonObj)
    {
        if (this.onComplete != null)
        {
            this.onComplete(PushedButton.Option);
        }
    }
    private void OnClickClose(GameObject buttonObj)
    {
        if (this.onComplete != null)
        {
            this.onComplete(PushedButton.Close);
        }
    }
}
