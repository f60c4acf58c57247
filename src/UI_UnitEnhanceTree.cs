/*
 * Runs the skill-board screen for one unit. Open creates the hidden menu, starts the grow-in
 * tweens and loads the gem prefabs asynchronously. When they arrive, LoadResources places the
 * start gem, asks the server for the board, builds one node and one floating label per skill,
 * links each node to its predecessor and starts the tutorial. RequestLearnSkill unlocks a node and
 * writes the server's player, deck and card data back into shared globals and into this object's
 * fields. Update pulses the nodes, passes the zoom to the labels and aims the camera every frame;
 * isPlayingLimitBreak hands the camera and gestures to the sequence started by
 * PlayLimitBreakScene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_UnitEnhanceTree : MonoBehaviour
{
    [SerializeField]
    private Camera m_2DCamera;

    [SerializeField]
    private Camera m_CharaCamera;

    [SerializeField]
    private UIPanel m_ItemList;

    [SerializeField]
    private Camera m_Camera;

    [SerializeField]
    private UISprite m_SpriteCenter;

    public Action m_OnClose;
    private GameObject m_StartItem;
    /// <summary>
    /// Nodes in the order of the server's skill list; the appear animation staggers them by this
    /// order, and Update pulses all of them every frame.
    /// </summary>
    private List<UI_UnitEnhanceTreeItem> m_UnitEnhanceTreeItems = new List<UI_UnitEnhanceTreeItem>();
    /// <summary>
    /// One label per node, added in the same loop as its node; labels sit under labelRoot, not
    /// under the nodes, and Update drives them every frame.
    /// </summary>
    private List<UI_UnitEnhanceTreeItemLabel> m_UnitEnhanceTreeItemLabels = new List<UI_UnitEnhanceTreeItemLabel>();

    public UI_UnitEnhanceTreeMenu m_Menu = null;

    public UIScrollView m_uiScrollView;
    public UIPanel m_uiScrollViewPanel;

    public GameObject labelRoot;

    [HideInInspector]
    public UnitModel.Param m_Unit = new UnitModel.Param();
    /// <summary>
    /// Filled by RequestSkillTreeList; m_Skills is replaced again after each successful learn
    /// request.
    /// </summary>
    public List<SkillTreeListModel.Skill> m_Skills = new List<SkillTreeListModel.Skill>();
    public DeckUserCardDetailModel.CardDetail m_CardDetail = new DeckUserCardDetailModel.CardDetail();
    public List<SkillTreeListModel.ExceedCost> m_ExceedCosts = new List<SkillTreeListModel.ExceedCost>();
    public SkillTreeListModel.ExceedAddParam m_ExceedAddParam = new SkillTreeListModel.ExceedAddParam();


    public float m_TestPinchThreshold = 1.0f;
    public static Color stockStringColor = new Color(107f / 255f, 85f / 255f, 52f / 255f, 1f);

    /// <summary>
    /// Spread factor for the board: node positions are multiplied by 0.9 times this (1.1997), and
    /// the limit-break gems and background circles by this value alone.
    /// </summary>
    private float baseScale = 1.333f;

    void Awake()
    {
        // The event is static, so OnDestroy must unsubscribe or the event keeps calling into a
        // destroyed screen.
        Gesture.onPinchE += OnPinch;
    }

    void OnDestroy()
    {
        Gesture.onPinchE -= OnPinch;

        // The menu was parented under m_2DCamera in Open, so it is destroyed here explicitly.
        if (m_Menu != null)
        {
            Destroy(m_Menu.gameObject);
            m_Menu = null;
        }

        foreach (var item in m_UnitEnhanceTreeItems)
        {
            Destroy(item.gameObject);
        }

        m_UnitEnhanceTreeItems.Clear();

        // The tutorial talk and finger are parented under global UI roots, so they are removed
        // here too.
        DestroySimpleTalk();
        DestroyFinger();
    }

    public void Open(Player chara, UnitModel.Param unit)
    {

        // Scrolling stays off until the nodes are built; the board-list callback turns it back on.
        m_uiScrollView.enabled = false;

        // The menu is created inactive and is only shown and opened once the board data has
        // arrived, so its Open sees filled fields.
        m_Menu = (Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeMenu")) as GameObject).GetComponent<UI_UnitEnhanceTreeMenu>();
        m_Menu.transform.parent = m_2DCamera.transform;
        m_Menu.transform.localPosition = Vector3.zero;
        m_Menu.transform.localRotation = Quaternion.identity;
        m_Menu.transform.localScale = Vector3.one;
        m_Menu.gameObject.SetActive(false);
        

        m_Unit = unit;
        // This object and the item list both tween to full scale over 0.5 s; the list starts from
        // zero, so the board grows into view.
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
        m_ItemList.transform.localScale = Vector3.zero;
        iTween.ScaleTo(m_ItemList.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));

        // All gem prefabs are requested in one async load; StartGem, LimitBreakBullet and
        // LimitBreakBurst are later instantiated through ResourceManager.Load.
        var paths = new List<string>();
        paths.Add(AssetModel.SoulBoard.GetAssetPath("AgiGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("AtkGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("ComboGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("DefGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("gem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("HitGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("HPGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("LimitBreakBullet"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("LimitBreakBurst"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("LimitBreakGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("SkillGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("SPGem"));
        paths.Add(AssetModel.SoulBoard.GetAssetPath("StartGem"));

        LoadResources(paths, chara, unit);

        // Restarts the pulse phase that Update uses.
        timer = 0;

        // Sets the limit-break gems from the unit that was passed in, before any server data
        // arrives.
        UpdateLimitBreakGems();
    }

    /// <summary>
    /// On a load error, the dialog's Yes repeats the whole load with the same arguments and No
    /// switches to the Fatal scene. A failed pass returns before building anything, so the board is
    /// built only after a successful load.
    /// </summary>
    private void LoadResources(List<string> paths, Player chara, UnitModel.Param unit)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets) =>
        {
            if (assets.Error != App.Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        LoadResources(paths, chara, unit);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            //イニシャルアイテム
            m_StartItem = Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath("StartGem"))) as GameObject;
            m_StartItem.transform.parent = m_ItemList.transform;
            m_StartItem.transform.localScale = Vector3.zero;
            //アニメーション
            m_StartItem.transform.localPosition = Vector3.zero;
            iTween.ScaleTo(m_StartItem, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));

            // Spreads the fixed gems and the background circles by baseScale so they match the
            // node spacing.
            foreach (var limitBreakGem in limitBreakGems)
            {
                limitBreakGem.transform.localPosition *= baseScale;
            }

            foreach (var bgCircle in bgCircles)
            {
                bgCircle.transform.localScale *= baseScale;
            }

            SkillTreeListSendParam send = new SkillTreeListSendParam();
            send.ucId = m_Unit.ucId;
            // The callback runs only after a successful reply, because RequestSkillTreeList
            // retries or leaves the game on failure.
            RequestSkillTreeList(send, () =>
            {
                // The reply can arrive after the screen has been destroyed; Unity's null check on
                // the destroyed panel stops the build in that case.
                if (m_ItemList == null)
                {
                    return;
                }
                m_Menu.gameObject.SetActive(true);
                m_Menu.Open(this, chara, unit);
                foreach (var skill in m_Skills)
                {
                    //カードを開けたばっかりは解放済みではない
                    if (skill.learnStatus == 0 && m_Unit.Card.excludeFlag != 0)
                    {
                        continue;
                    }

                    GameObject skillItemObj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItem")) as GameObject;
                    skillItemObj.transform.parent = m_ItemList.transform;
                    skillItemObj.transform.localScale = Vector3.zero;
                    // Example: pos (100, 50) becomes (119.97, 59.985), because the factor is 0.9 ×
                    // 1.333 = 1.1997.
                    skillItemObj.transform.localPosition = skill.pos * (0.9f * baseScale);
                    var skillItemScr = skillItemObj.GetComponent<UI_UnitEnhanceTreeItem>();
                    skillItemScr.m_ParentTree = this;
                    // Tapping a node calls FocusPosition with the node's world position and opens
                    // its details in the menu.
                    skillItemScr.m_OnClick = (item) =>
                    {
                        FocusPosition(item.transform.position);
                        m_Menu.OpenDetail(item);
                    };
                    skillItemScr.Setup(skill, m_Camera);
                    m_UnitEnhanceTreeItems.Add(skillItemScr);

                    // The label is parented under labelRoot, not under the node; it follows its
                    // node through label.parent and places itself with m_2DCamera.
                    UI_UnitEnhanceTreeItemLabel label = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItemLabel") as GameObject).GetComponent<UI_UnitEnhanceTreeItemLabel>();
                    label.transform.parent = labelRoot.transform;
                    label.transform.localPosition = Vector3.zero;
                    label.transform.localScale = Vector3.one;
                    skillItemScr.m_Label = label;
                    label.parentCamera = m_2DCamera;
                    label.parent = skillItemScr;
                    label.text.text = skill.effectTypeName;
                    m_UnitEnhanceTreeItemLabels.Add(label);
                }

                // Links are made only after every node exists, so a node can point to one created
                // later in the list. A prevNo of 0 links to the center sprite and a positive
                // prevNo to the node with that no; a negative prevNo, or a predecessor that has no
                // node, leaves the node unlinked.
                foreach (var item in m_UnitEnhanceTreeItems)
                {
                    if (item.m_Skill.prevNo == 0)
                    {
                        item.SetPrevPoint(m_SpriteCenter.transform);
                    }
                    else if (item.m_Skill.prevNo > 0)
                    {
                        var prev = m_UnitEnhanceTreeItems.Find(i => i.m_Skill.no == item.m_Skill.prevNo);
                        if (prev != null)
                        {
                            item.SetPrevItem(prev);
                        }
                    }
                }

                // Nodes pop in one after another: node idx waits idx × 0.01 s, so idx 49 starts at
                // 0.49 s and finishes at 0.69 s. Each link line starts flattened on Y, and iTween
                // sends OnCompleteAppear to the node's object.
                int idx = 0;
                foreach (var item in m_UnitEnhanceTreeItems)
                {
                    item.transform.localScale = Vector3.zero;
                    item.m_SimpleLine.transform.localScale = new Vector3(1f, 0f, 1f);
                    iTween.ScaleTo(item.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "delay", idx * 0.01f, "oncomplete", "OnCompleteAppear"));
                    ++idx;
                }

                m_uiScrollView.enabled = true;


                // The tutorial starts only after the nodes exist, because its finger points at the
                // first node.
                TutorialEnhance();
            });
        }, true, false);
    }

    /// <summary>
    /// Keeps at most one talk: any earlier one is destroyed before the new one is stored in
    /// m_SimpleTalk, which DestroySimpleTalk and OnDestroy clear later.
    /// </summary>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        DestroySimpleTalk();

        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
        return m_SimpleTalk;
    }

    private void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// Keeps at most one finger the same way and places it at the parent's origin.
    /// </summary>
    private UI_Finger CreateFinger(GameObject parent)
    {
        DestroyFinger();

        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_Finger = obj.GetComponent<UI_Finger>();
        return m_Finger;
    }

    private void DestroyFinger()
    {
        if (m_Finger != null)
        {
            Destroy(m_Finger.gameObject);
            m_Finger = null;
        }
    }

    private UI_Finger m_Finger = null;
    private UI_SimpleTalk m_SimpleTalk = null;

    /// <summary>
    /// Two independent checks that can both pass in one call. The first check shows a two-page talk
    /// and then the finger on the first node when the "soul_board_intro" flag is not saved yet; with the
    /// flag saved, it shows the finger directly. The second check points the finger at the back
    /// button and, while the flag is unsaved, shows a closing talk.
    /// </summary>
    public void TutorialEnhance()
    {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial())
        {
            System.Action CreateFingerProc = () =>
            {
                // With no nodes, for example when every skill was filtered out, no finger is made.
                if (m_UnitEnhanceTreeItems.Count > 0)
                {
                    var finger = CreateFinger(Singleton<UIManager>.I.UIParent);
                    finger.m_ConstTarget = m_UnitEnhanceTreeItems[0].gameObject;
                    finger.gameObject.layer = LayerMask.NameToLayer("WCAT_UI");
                    finger.m_MyCamera = m_Menu.m_Camera2D;
                }
            };

            //協力スキルゲージの増加GEMをタップして、説明を表示 
            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("soul_board_intro"))
            {
                var tutoTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                var talkInfo = new UI_SimpleTalk.OpenInfo();
                var page1 = new UI_SimpleTalk.PageInfo();
                page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_ENHANCE_1);
                page1.SetCharacter(10400010);
                talkInfo.m_PageInfos.Add(page1);
                var page2 = new UI_SimpleTalk.PageInfo();
                page2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_ENHANCE_2);
                page2.SetCharacter(10400010);
                talkInfo.m_PageInfos.Add(page2);

                tutoTalk.Open(talkInfo, () =>
                {
                    // Closing the talk saves the "soul_board_intro" flag, removes the talk and
                    // only then shows the finger.
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("soul_board_intro");
                    DestroySimpleTalk();
                    CreateFingerProc();
                });
            }
            else
            {
                CreateFingerProc();
            }
        }
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorialEnd())
        {
            // The finger is drawn one depth above the back button's widget so it appears over it;
            // if the button has no UIWidget, the finger's depth is left unchanged.
            var finger = CreateFinger(m_Menu.m_ButtonBack);
            var tuwidget = m_Menu.m_ButtonBack.GetComponent<UIWidget>();
            if (tuwidget != null)
            {
                finger.Depth = tuwidget.depth + 1;
            }

            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("soul_board"))
            {
                var tutoTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                var talkInfo = new UI_SimpleTalk.OpenInfo();
                var page1 = new UI_SimpleTalk.PageInfo();
                page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_END);
                page1.SetCharacter(10400010);
                talkInfo.m_PageInfos.Add(page1);
                tutoTalk.Open(talkInfo, () =>
                {
                    // Saves "soul_board", so later calls skip the closing talk.
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("soul_board");
                    DestroySimpleTalk();
                });
            }
        }
    }

    public void FocusPosition(Vector3 position)
    {
    }


    /// <summary>
    /// Redraws each node from its own skill data, then the gems from m_Unit; the fifth bullet hit
    /// of the limit-break sequence also calls this.
    /// </summary>
    public void UpdateViewAll()
    {

        foreach (var item in m_UnitEnhanceTreeItems)
        {
            item.UpdateView();
        }

        UpdateLimitBreakGems();
    }


    /// <summary>
    /// Example with four gems: excludeFlag 0 and exceedCnt 2 show the first two as valid and the
    /// last two as invalid. exceedCnt 0 marks all of them invalid, and 4 or more marks all of them
    /// valid. A non-zero excludeFlag hides every gem.
    /// </summary>
    private void UpdateLimitBreakGems()
    {
        if (m_Unit.Card.excludeFlag != 0)
        {
            foreach (var gem in limitBreakGems)
            {
                gem.gameObject.SetActive(false);
            }
        }
        else
        {
            int gemIdx = 0;
            foreach (var gem in limitBreakGems)
            {
                gem.gameObject.SetActive(true);
                if (gemIdx < m_Unit.Card.exceedCnt)
                {
                    gem.isValid = true;
                }
                else
                {
                    gem.isValid = false;
                }

                ++gemIdx;
            }
        }
    }


    /// <summary>
    /// Closes the menu and then runs the owner's callback; nothing is destroyed here.
    /// </summary>
    public void Close()
    {
        m_Menu.Close();
        if(m_OnClose != null)
        {
            m_OnClose();
        }
    }

    /// <summary>
    /// On error, Yes re-sends the same request with the same callback and No goes to the Fatal
    /// scene, so onComplete runs once, after a success. The four board fields are replaced from the
    /// reply before onComplete runs.
    /// </summary>
    private void RequestSkillTreeList(SkillTreeListSendParam sendParam, Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<SkillTreeListSendParam, SkillTreeListModel>(SkillTreeListModel.URL, sendParam, (ret) =>
        {
            if (ret.Error != App.Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        this.RequestSkillTreeList(sendParam, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });

                return;
            }

            m_Skills = ret.result.skillTree;
            m_CardDetail = ret.result.cardDetail;
            m_ExceedCosts = ret.result.exceedCost;
            m_ExceedAddParam = ret.result.exceedAddParam;
            if (onComplete != null)
            {
                onComplete();
            }
        }, string.Empty);
    }

    /// <summary>
    /// FrontalCollider stays raised for the whole request, and every path that reports through
    /// onComplete lowers it first. onComplete(true) comes only on success. onComplete(false) comes
    /// on a crystal shortage, whether or not anything is bought, and on the listed skill errors
    /// after OK is pressed. Any other error offers a retry or the Fatal scene and does not call
    /// onComplete.
    /// </summary>
    public void RequestLearnSkill(SkillTreeLearnSkillSendParam sendParam, Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<SkillTreeLearnSkillSendParam, SkillTreeLearnSkillModel>(SkillTreeLearnSkillModel.URL, sendParam, (ret) =>
        {
            switch (ret.Error)
            {
                case App.Network.Error.None:
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    m_Skills = ret.result.skillTree;

                    // Items and cards are replaced before RefreshDecks, so the decks are rebuilt
                    // from the new cards, and m_Unit is then read back from the rebuilt current
                    // deck.
                    Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                    Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                    Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

                    // List.Find returns null when no unit in the current deck has the same UcId.
                    m_Unit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(uni => uni.UcId == m_Unit.UcId);
                    m_CardDetail = ret.result.cardDetail;
                    // The top menu is refreshed only while an OutGameManager instance exists.
                    if (Singleton<OutGameManager>.IsValid())
                    {
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                    }
                    if (onComplete != null)
                    {
                        onComplete(true);
                    }
                    break;
                case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "ジュエルが不足しています。購入しますか？", (s) =>
                    {
                        if (s == Dialog.Result.Yes)
                        {
                            GameObject purchaseObj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                            purchaseObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                            purchaseObj.transform.localScale = Vector3.one;
                            purchaseObj.transform.localPosition = Vector3.zero;
                            var purchase = purchaseObj.GetComponent<UI_Purchase>();
                            // Runs when the purchase screen closes and reports false whatever
                            // bPurchased is, so the caller never treats this attempt as learned.
                            purchase.m_OnClose = (bPurchased) =>
                            {
                                Destroy(purchase.gameObject);
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                if (onComplete != null)
                                {
                                    onComplete(false);
                                }
                            };
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            if (onComplete != null)
                            {
                                onComplete(false);
                            }
                        }
                    });
                    break;
                case App.Network.Error.ERR_SKILL_NOT_FOUND_CARD:
                case App.Network.Error.ERR_SKILL_UPDATE_ERROR:
                case App.Network.Error.ERR_SKILL_LEARN_SKILL:
                case App.Network.Error.ERR_SKILL_NOT_LEARN:
                case App.Network.Error.ERR_SKILL_NOT_ENOUGH_SOUL:
                case App.Network.Error.ERR_SKILL_NOT_ENOUGH_ITEM:
                case App.Network.Error.ERR_SKILL_LEARN_USE_CRYSTAL:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (r) =>
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            if (onComplete != null)
                            {
                                onComplete(false);
                            }
                        });
                        break;
                    }
                default:
                    // Yes re-sends the same request with the same callback; the collider is raised
                    // again by that call.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                    {
                        if (s == Dialog.Result.Yes)
                        {
                            this.RequestLearnSkill(sendParam, onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        }, string.Empty);
    }

    /// <summary>
    /// Ignored during the limit-break sequence. Example: magnitude 100 on a 1000-pixel-wide screen
    /// gives dist 0.1 and dis = 1550 × 0.1 × -1 = -155, so a camera z of -800 becomes -955, clamped
    /// to [-1850, -300].
    /// </summary>
    private void OnPinch(PinchInfo info)
    {
        if (isPlayingLimitBreak)
            return;

        var magnitude = info.magnitude;
        float dist = magnitude / Screen.width;
        float dis = (m_TestZoomMaxZ - m_TestZoomMinZ) * dist * -1f;
        var nowZ = m_Camera.transform.localPosition.z;
        var z = Mathf.Clamp(nowZ + dis, m_TestZoomMinZ, m_TestZoomMaxZ);
        var pos = m_Camera.transform.localPosition;
        pos.z = z;
        m_Camera.transform.localPosition = pos;
    }

    /// <summary>
    /// Bounds for the camera's local z that OnPinch keeps.
    /// </summary>
    private float m_TestZoomMaxZ = -300f;
    private float m_TestZoomMinZ = -1850f;

    /// <summary>
    /// Seconds of pulse phase, taken from the 3D delta time and reset by Open.
    /// </summary>
    private float timer = 0.0f;
    /// <summary>
    /// Point the camera aims at every frame: this object's position normally, and the first
    /// bullet's position during the limit-break sequence.
    /// </summary>
    Vector3 lookPosition = Vector3.zero;

    /// <summary>
    /// Indexed by exceedCnt - 1 in the limit-break sequence, so exceedCnt must be 1 to 4 there.
    /// </summary>
    public LimitBreakGem[] limitBreakGems = new LimitBreakGem[4];
    public UITexture[] bgCircles = new UITexture[4];

    private bool isPlayingLimitBreak = false;

    private void Update()
    {
        timer += Singleton<TimeManager>.I.DeltaTime3D;
        // The sine completes one cycle every 5 seconds with amplitude 2048; at timer 1.25 the
        // angle is 90°, so f = 2048.
        float f = Mathf.Sin((Mathf.PI / 180f) * (timer / 5f) * 360f) * 512f * 4f;
        foreach (var item in m_UnitEnhanceTreeItems)
        {
            item.SetDistancePalse(f);
        }

        float max = -300f;
        float min = -1400f;
        // Example: z = -850 gives (−850 + 1400) / 1100 = 0.5. The pinch clamp allows z down to
        // -1850, where the rate is about -0.41.
        float zoomRate = (m_Camera.transform.localPosition.z - min) / (max - min);//0～1で補完
        foreach (var label in m_UnitEnhanceTreeItemLabels)
        {
            label.SetZoomRate(zoomRate);
            label.SetLookPos(m_Camera.transform.position);
        }

        // During the sequence, lookPosition is set by OnUpdateLimitBreakCamera1 instead.
        if (isPlayingLimitBreak)
        {
        }
        else
        {
            lookPosition = this.transform.position;
        }

        m_Camera.transform.LookAt(lookPosition);
    }

    public void FullOpen()
    {
        foreach (UI_UnitEnhanceTreeItem item in m_UnitEnhanceTreeItems)
        {
            if (item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learned)
            {
                continue;
            }

            SkillTreeLearnSkillSendParam send = new SkillTreeLearnSkillSendParam();
            send.no = item.m_Skill.no;
            send.ucId = m_Unit.ucId;
            send.useCrystalFlag = 0;
            send.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
            RequestLearnSkill(send, (bLearned) =>
            {
                if (!bLearned)
                {
                    return;
                }
                item.m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
                m_Unit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(uni => uni.UcId == m_Unit.UcId);
                m_Menu.SetUnit(m_CardDetail, m_Unit);
                UpdateViewAll();
            });
        }
    }

    public void PreviewItem(UI_UnitEnhanceTreeItem item)
    {
        m_Menu.PreviewItem(item);
    }

    public void OpenLimitBreakDetail()
    {

    }

    private void OnPressScroll(GameObject buttonObj)
    {
        if (!isPlayingLimitBreak)
        {
            m_Menu.CloseDetails();
            HideLabels();
        }
    }

    private void OnReleaseScroll(GameObject buttonObj)
    {

        if (!isPlayingLimitBreak)
        {
            ShowLabels();
        }
    }

    private void HideLabels()
    {
        foreach (var label in m_UnitEnhanceTreeItemLabels)
        {
            label.scaleEnd = 0f;
        }
    }

    private void ShowLabels()
    {
        foreach (var label in m_UnitEnhanceTreeItemLabels)
        {
            label.scaleEnd = 1f;
        }
    }

    List<GameObject> limitBreakBullets = new List<GameObject>();

    private Vector3 limitBreakEffectStartPos = Vector3.zero;
    private Vector3 limitBreakEffectEndPos = Vector3.zero;

    GameObject limitBreakBurst = null;

    private float limitBreakZoomOutStartFov = 16;

    GameObject lookTarget = null;

    /// <summary>
    /// Requires m_Unit.Card.exceedCnt from 1 to 4. It hides the labels and the menu, stops
    /// scrolling, fires five bullets at the gem for exceedCnt - 1 and runs a 5 s camera tween whose
    /// end calls OnCompleteLimitBreak with onComplete.
    /// </summary>
    public void PlayLimitBreakScene(Action onComplete)
    {
        isPlayingLimitBreak = true;
        HideLabels();

        m_Menu.gameObject.SetActive(false);
        m_ItemList.gameObject.GetComponent<UIScrollView>().enabled = false;
        // Recentres the list so the bullets start from the board's center.
        m_ItemList.transform.localPosition = Vector3.zero;

        limitBreakEffectStartPos = Vector3.zero;
        limitBreakEffectEndPos = limitBreakGems[m_Unit.Card.exceedCnt - 1].transform.localPosition;

        //弾を打つ
        const int bulletNum = 5;
        const float waitTime = 0.3f;

        for (int i = 0; i < bulletNum; ++i)
        {
            var bullet = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath("LimitBreakBullet")));
            bullet.transform.parent = m_ItemList.transform;
            bullet.transform.localPosition = Vector3.zero;
            bullet.transform.localScale = Vector3.one;

            // Each bullet curves through points one third and two thirds of the way to the gem,
            // pushed sideways by vec. vec is 50 units of local forward, rotated about the path
            // direction by a random angle in [-90, 90]; bullet 0 uses angle 0 and flies straight.
            // The delays are 0, 0.3, … 1.2 s with a 1 s flight, so the last bullet lands at 2.2 s,
            // well before the 5 s camera tween ends.
            Vector3 toTargetForward = limitBreakEffectEndPos - limitBreakEffectStartPos;
            Vector3 vec = Quaternion.AngleAxis(i == 0 ? 0 : UnityEngine.Random.Range(-90f, 90f), toTargetForward.normalized) * (Vector3.forward * 50f);
            Vector3[] path = new Vector3[] {
                limitBreakEffectStartPos + toTargetForward * 0.33f + vec,
                limitBreakEffectStartPos + toTargetForward * 0.66f + vec,
                limitBreakEffectEndPos
            };
            iTween.MoveTo(bullet, iTween.Hash("path", path, "islocal", true, "delay", waitTime * i, "time", 1.0f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteMoveBullet", "oncompleteparams", bullet, "oncompletetarget", this.gameObject));
            limitBreakBullets.Add(bullet);
        }

        // The camera follows the first bullet. Once that bullet is destroyed, Unity's null check
        // fails, so lookPosition keeps its last position.
        lookTarget = limitBreakBullets[0];

        //カメラをアップにする
        iTween.ValueTo(this.gameObject, iTween.Hash("name", "camera1", "from", 0f, "to", 1f, "time", 5f, "onupdate", "OnUpdateLimitBreakCamera1", "oncomplete", "OnCompleteLimitBreak", "oncompleteparams", onComplete));

        // OnCompleteMoveBullet counts hits from here up to five.
        bulletHitNum = 0;
    }

    private int bulletHitNum = 0;


    void OnUpdateLimitBreakCamera1(float value)
    {
        if (lookTarget != null)
        {
            lookPosition = lookTarget.transform.position;
        }

        // The field of view narrows from 60 to 16 over the 5 s tween; at value 0.5 it is 38.
        m_Camera.fieldOfView = Mathf.Lerp(60f, 16f, value);
    }

    /// <summary>
    /// The count of 5 must match bulletNum in PlayLimitBreakScene. Each earlier hit plays a small
    /// sound; the fifth places the burst on the gem for exceedCnt - 1 and redraws everything, so
    /// that gem now shows as valid.
    /// </summary>
    void OnCompleteMoveBullet(GameObject bullet)
    {
        if (bullet != null)
        {
            Destroy(bullet);
            limitBreakBullets.Remove(bullet);
        }

        bulletHitNum++;

        if (bulletHitNum == 5)
        {
            limitBreakBurst = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath("LimitBreakBurst")));
            limitBreakBurst.transform.parent = limitBreakGems[m_Unit.Card.exceedCnt - 1].transform;
            limitBreakBurst.transform.localPosition = Vector3.zero;
            limitBreakBurst.transform.localRotation = Quaternion.identity;
            limitBreakBurst.transform.localScale = Vector3.one;
            Singleton<SoundManager>.I.Play(SoundManager.SE.charagacha_lowrare, false, 0f);

            UpdateViewAll();
        }
        else
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.bow_hit_small, false, 0f);
        }
    }

    void OnUpdateLimitBreakCamera2(float value)
    {
        // Widens the field of view from limitBreakZoomOutStartFov back to 60 as value goes from 0
        // to 1.
        m_Camera.fieldOfView = Mathf.Lerp(limitBreakZoomOutStartFov, 60f, value);
    }

    /// <summary>
    /// Runs when the 5 s camera tween ends. It snaps the field of view back to 60, restores
    /// scrolling, the menu and the labels, and clears the flag so pinch and scroll presses work
    /// again.
    /// </summary>
    void OnCompleteLimitBreak(Action onComplete)
    {
        isPlayingLimitBreak = false;
        ShowLabels();
        m_Camera.fieldOfView = 60f;
        m_ItemList.gameObject.GetComponent<UIScrollView>().enabled = true;
        m_Menu.gameObject.SetActive(true);
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
