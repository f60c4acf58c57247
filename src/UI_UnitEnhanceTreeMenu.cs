/*
 * Drives the menu area of the unit enhancement screen. It shows a cloned, idle-animated player
 * model, a currency and level header, and a carousel of menu windows that slide in and out on
 * swipes or button presses. Open clones the player and calls SetUnit, which hands the unit to
 * every window and activates only the window at index menuType. menuType and menuMove are shared
 * state: ChangeDispMenu sets them, and iTween completion callbacks reset them. The skill detail
 * and limit-break detail panels are loaded from Resources under the bottom anchor. Their confirm
 * dialogs send server requests, and on success they call SetUnit again to refresh the screen.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 強化ツリーメニューUI
/// </summary>
public class UI_UnitEnhanceTreeMenu : MonoBehaviour 
{
	/// <summary>
	/// プレイヤーモデル
	/// </summary>
	public Player m_Character;

    /// <summary>
    /// Open copies its width into panelWidth, and OpenDetail hands it to the detail panel.
    /// </summary>
    public UIPanel panel;
    public UISprite headerBG;
    public UISprite captionBG;
    public UIWidget swipeArea;

    /// <summary>
    /// 左上のアンカー
    /// </summary>
    public UIAnchor m_TopLeftAnchor;

	/// <summary>
	/// 下のアンカー
	/// </summary>
	public UIAnchor m_BottomAnchor;

    /// <summary>
    /// プレイヤーレベル
    /// </summary>
    public UILabel m_PlayerLevel;

    /// <summary>
    /// プレイヤー名
    /// </summary>
    public UILabel m_PlayerName;

	/// <summary>
	/// 所持ジュエル数
	/// </summary>
	public UILabel m_CrystalNum;

	/// <summary>
	/// 所持魂魄数
	/// </summary>
	public UILabel m_SoulNum;

	/// <summary>
	/// メニュー名表示
	/// </summary>
	public UILabel m_Caption;

    /// <summary>
    /// 全表示ボタン
    /// </summary>
    public GameObject m_ButtonFullOpen;

    /// <summary>
    /// 戻るボタン
    /// </summary>
    public GameObject m_ButtonBack;

	/// <summary>
	/// 2D描画用カメラ
	/// </summary>
	public Camera m_Camera2D;

	/// <summary>
	/// メニュー一覧
	/// </summary>
	public List<UI_UnitEnhanceTreeMenuWindowBase> menus = new List<UI_UnitEnhanceTreeMenuWindowBase>();

    /// <summary>
    /// Stays at 600 until Open copies panel.width. Update stretches the header, caption background
    /// and swipe area to this width every frame, and ChangeDispMenu slides the outgoing window by
    /// this distance.
    /// </summary>
    private float panelWidth = 600;

	/// <summary>
	/// ユニット基本パラメータ
	/// </summary>
	private UnitModel.Param m_Unit = new UnitModel.Param(); 

    /// <summary>
    /// 限界突破ボタン
    /// </summary>
    public UI_UnitEnhanceTreeMenuLimitBreakButton limitBreakButton;

    /// <summary>
    /// 強化詳細
    /// </summary>
    public UI_UnitEnhanceDetail m_UI_UnitEnhanceDetail;

    /// <summary>
    /// 限界突破詳細
    /// </summary>
    public UI_UnitEnhanceLimitBreakDetail m_UI_UnitEnhanceLimitBreakDetail;

    /// <summary>
    /// 今、表示中のメニュー
    /// </summary>
    MenuType menuType = MenuType.Parameter;

    /// <summary>
    /// Holds Moving from the start of a slide until the incoming window's tween calls
    /// OnCompleteAppearMenu. Swipes and the left and right handlers are ignored while it is not
    /// Idle, but direct ChangeDispMenu calls do not check it.
    /// </summary>
    MenuMove menuMove = MenuMove.Idle;

	/// <summary>
	/// メニューの種類
	/// </summary>
	public enum MenuType
	{
		/// <summary>
		/// The menus list is indexed by these values, and PreviewLimitBreak treats menus[0] as the
		/// Parameter window.
		/// </summary>
		Parameter,
		StatusBlock,
		Skill,

		/// <summary>
		/// Max is the count used for wrap-around in the left and right handlers. Unknown marks
		/// items with no menu, and PreviewItem then switches nothing.
		/// </summary>
		Max,

		Unknown = -1,
	}

	private enum MenuMove
	{
		Idle,
		Moving,

		Max,
	}

    /// <summary>
    /// 親メニュー
    /// </summary>
    UI_UnitEnhanceTree m_ParentMenu;

    /// <summary>
    /// Set by OnTouchDown when the touch began on the swipe area. OnSwipe ignores any swipe that
    /// did not start there.
    /// </summary>
    bool isSwipeStart;

    /// <summary>
    /// レベルアップロゴ
    /// </summary>
    public GameObject levelUpLogo;

	/// <summary>
	/// Destroys both detail panels immediately, without their close animations, and clears the
	/// fields so later null checks see them as gone.
	/// </summary>
	public void Close()
	{
        if (m_UI_UnitEnhanceDetail != null)
        {
            Destroy(m_UI_UnitEnhanceDetail.gameObject);
            m_UI_UnitEnhanceDetail = null;
        }
        if (m_UI_UnitEnhanceLimitBreakDetail != null)
        {
            Destroy(m_UI_UnitEnhanceLimitBreakDetail.gameObject);
            m_UI_UnitEnhanceLimitBreakDetail = null;
        }
	}

    /// <summary>
    /// Lets the enhance detail play its own close animation and destroys it in the callback. The
    /// field is checked again there because Close may already have destroyed and cleared it in the
    /// meantime.
    /// </summary>
    void CloseDetail()
    {
        UI_UnitEnhanceDetail detail = m_UI_UnitEnhanceDetail;
        if (detail != null)
        {
            detail.Close(delegate()
            {
                if (m_UI_UnitEnhanceDetail != null)
                {
                    Destroy(m_UI_UnitEnhanceDetail.gameObject);
                    m_UI_UnitEnhanceDetail = null;
                }
            });
        }
    }

    /// <summary>
    /// 詳細情報を閉じる
    /// </summary>
	public void CloseDetails()
    {
        // Passing null turns preview off in every window before the panels close.
        this.PreviewItem(null);
        this.CloseDetail();
        if (m_UI_UnitEnhanceLimitBreakDetail != null)
        {
            // Only asks the limit-break panel to close; this method does not clear the field.
            m_UI_UnitEnhanceLimitBreakDetail.Close();
        }
    }

	private void Awake()
	{
		// The gesture events are subscribed in Awake and removed in OnDestroy, so they stop
		// calling into a destroyed menu.
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onSwipeE += OnSwipe;
	}

	private void OnDestroy()
	{
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onSwipeE -= OnSwipe;

		// The player clone created in Open belongs to this menu and is destroyed with it.
		if (m_Character != null) {
			Destroy (m_Character.gameObject);
			m_Character = null;
		}
	}

	private void OnTouchDown( Vector2 pos )
	{
        // Compares against the collider that UICamera last hit, so isSwipeStart records whether
        // this touch began on the swipe area.
        if (UICamera.lastHit.collider == this.swipeArea.collider)
        {
            isSwipeStart = true;
        }
        else
        {
            isSwipeStart = false;
        }
	}

	private void OnSwipe( SwipeInfo si )
	{
        if (!isSwipeStart)
            return;
        // Both the start and the end of the swipe must be on the swipe area. Angles from 135 to
        // 225 go to the left handler, angles below 45 or above 315 go to the right handler, and
        // the remaining ranges are ignored.
        if (UICamera.lastHit.collider == this.swipeArea.collider)
        {
            if (135f < si.angle && si.angle <= 225f)
            {
                OnClickLeftButton(null);
            }
            else if (si.angle < 45f || 315f < si.angle)
            {
                OnClickRightButton(null);
            }
        }
	}

    /// <summary>
    /// 起動
    /// </summary>
    /// <param name="parent">親メニュー</param>
    /// <param name="chara">プレイヤー</param>
    /// <param name="unit">ユニット情報</param>
    public void Open(UI_UnitEnhanceTree parent, Player chara, UnitModel.Param unit)
    {
        m_ParentMenu = parent;

        // Works on a clone so the caller's player object is left untouched. The clone's character
        // controller is disabled, and it is placed under the top-left anchor at a fixed offset,
        // turned 180 degrees and scaled by 260.
        m_Character = ((GameObject)GameObject.Instantiate(chara.gameObject)).GetComponent<Player>();
        m_Character.EquipWeapon = chara.EquipWeapon;
        m_Character.characterController.enabled = false;
        m_Character.transform.parent = m_TopLeftAnchor.transform;
        m_Character.transform.localPosition = new Vector3(100f, -320f, -60f);
        m_Character.TargetRotate = Quaternion.Euler(0f, 180f, 0f);
        m_Character.transform.localScale = Vector3.one * 260;
        // Every child transform, not just the root, is moved to the Player layer.
        Transform[] t = m_Character.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform tt in t)
        {
            tt.gameObject.layer = LayerMask.NameToLayer("Player");
        }

        Singleton<CharacterManager>.I.AttachPlayerAnimation(m_Character.gameObject, m_Character, 0);
        // AlwaysAnimate keeps the idle animation running even when Unity would otherwise cull it.
        m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;

        m_Character.Idle();

        Singleton<GraphicsManager>.I.lightDirection = new Vector4(0.15f, 0.2f, -1f, 0f);

        // Fills every window from the parent's card detail and activates the current one before
        // the caption text is set.
        SetUnit(parent.m_CardDetail, unit);
        m_Caption.text = GetMenuCaption(this.menuType);

        // Without a panel, panelWidth keeps its default of 600.
        if (this.panel != null)
            this.panelWidth = this.panel.width;
    }

	/// <summary>
	/// ユニットの基本パラメータをセットする
	/// </summary>
	/// <param name="unitParam">Unit param.</param>
    public void SetUnit(DeckUserCardDetailModel.CardDetail cardDetail, UnitModel.Param unit)
	{
		// Every window receives the same unit and card detail, but only menus[(int)menuType] stays
		// active. For example, with menuType Skill only menus[2] is shown.
		this.m_Unit = unit;

        m_PlayerName.text = m_Unit.Name;

		foreach (UI_UnitEnhanceTreeMenuWindowBase m in this.menus) {
			m.unit = this.m_Unit;
            m.cardDetail = cardDetail;
			m.gameObject.SetActive(this.menus[(int)this.menuType] == m);
		}

        // The limit-break button appears only when excludeFlag is 0. Stars are marked once per
        // exceed count: exceedCnt 2 calls SetupRainbow(0) and SetupRainbow(1). Calling SetUnit
        // again does not stack components.
        this.limitBreakButton.gameObject.SetActive(unit.Card.excludeFlag == 0);
        for (int i = 0; i < unit.Card.exceedCnt; i++)
        {
            this.limitBreakButton.SetupRainbow(i);
        }
	}

	void Update()
	{
	    // Refreshed every frame from the global player status. The "#,0" format adds digit
	    // grouping, so 12345 shows as 12,345 with comma grouping.
	    m_SoulNum.text				= Singleton<GlobalDataManager>.I.m_Player.status.soul.ToString( "#,0" );
	    m_CrystalNum.text			= Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString( "#,0" );

        this.m_PlayerLevel.text = this.m_Unit.Level.ToString();

        // Widths are reapplied every frame from the cached panelWidth, not read from panel.width.
        this.headerBG.width = (int)this.panelWidth;
        this.captionBG.width = (int)this.panelWidth;

        this.swipeArea.width = (int)this.panelWidth;
	}

	private void OnButton( GameObject buttonObj )
	{
		// Buttons are matched by their GameObject name, so a renamed button no longer reaches
		// either case.
		switch( buttonObj.name )
		{
		case "Button Back":
            this.m_ParentMenu.Close();
            break;

        case "Button Item":
            // The item list opens only when the OutGameManager singleton is valid; otherwise the
            // press does nothing.
            if (Singleton<OutGameManager>.IsValid())
            {
                Singleton<OutGameManager>.I.Menu.OpenItemList();
            }
			break;
		}
	}

    /// <summary>
    /// Steps forward through MenuType with wrap-around: Skill (2) + 1 reaches Max (3) and becomes
    /// Parameter (0). The press is ignored while a slide is running.
    /// </summary>
    private void OnClickLeftButton(GameObject buttonObj)
    {
        if (this.menuMove != MenuMove.Idle)
            return;

        int next = (int)this.menuType + 1;
        if (next >= (int)MenuType.Max)
            next = 0;
        this.ChangeDispMenu((MenuType)next);
    }

    private void OnClickRightButton(GameObject buttonObj)
    {
        if (this.menuMove != MenuMove.Idle)
            return;

        // Steps backward with wrap-around: Parameter (0) - 1 becomes Max - 1, which is Skill (2).
        int next = (int)this.menuType - 1;
        if (next < 0)
            next = (int)MenuType.Max - 1;
        this.ChangeDispMenu((MenuType)next);
    }

    /// <summary>
    /// 表示するメニューを変更する
    /// </summary>
    /// <param name="nextMenuType">Next menu type.</param>
	public void ChangeDispMenu( MenuType nextMenuType )
	{
        // 変更しない場合は何もしない
        if (nextMenuType == this.menuType)
            return;

        // direction[current] is the menu one step forward from the current one. When the requested
        // menu matches it, rtow is true: the old window exits to -panelWidth and the new one
        // enters from +panel.width. Otherwise both directions are mirrored.
        MenuType[] direction = {
        MenuType.StatusBlock, // ステ->状態異常
        MenuType.Skill, // 状態異常->スキル
        MenuType.Parameter, // スキル->ステ
        };
        bool rtow = false;
        if (direction[(int)menuType] == nextMenuType)
        {
            rtow = true;
        }

        // rtow is decided before this redirect. A request for StatusBlock becomes Skill when
        // coming from Parameter and Parameter from any other menu, so this method never leaves
        // menuType at StatusBlock. For example, Parameter to StatusBlock slides right to left but
        // lands on Skill.
        if (nextMenuType == MenuType.StatusBlock)
        {
            if (menuType == MenuType.Parameter)
            {
                nextMenuType = MenuType.Skill;
            }
            else
            {
                nextMenuType = MenuType.Parameter;
            }
        }

		Singleton<SoundManager>.I.Play( SoundManager.SE.off, false, 0f );

        float goto_x = rtow ? -panelWidth : panelWidth;
        // 今表示しているメニューを退出させる
        this.menus[(int)this.menuType].gameObject.transform.localPosition = Vector3.zero;
        // The outgoing window is reset to the origin, slid out over 0.5 s, then handed to
        // OnCompleteRemoveMenu. iTween finds its callbacks by name on this GameObject, so those
        // method names must stay in step with these strings.
        iTween.MoveTo(this.menus[(int)this.menuType].gameObject, iTween.Hash(
            "x", goto_x, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad,
            "oncomplete", "OnCompleteRemoveMenu", "oncompleteparams", this.menus[(int)this.menuType],
            "oncompletetarget", this.gameObject
        ));
        // The caption shrinks to zero height in 0.25 s. OnCompleteCaptionRemove then swaps the
        // text while the caption is flat and grows it back.
        iTween.ScaleTo(this.m_Caption.gameObject, iTween.Hash(
            "y", 0.0f, "time", 0.25f, 
            "oncomplete", "OnCompleteCaptionRemove",
            "oncompletetarget", this.gameObject
        ));

        float enter_x = rtow ? panel.width : -panel.width;
        // The incoming window is activated and placed off to one side before its tween starts. The
        // tween's completion returns menuMove to Idle.
        this.menus[(int)nextMenuType].gameObject.SetActive(true);
        this.menus[(int)nextMenuType].gameObject.transform.localPosition = new Vector3(enter_x, 0f, 0f);
        iTween.MoveTo(this.menus[(int)nextMenuType].gameObject, iTween.Hash(
            "x", 0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad,
            "oncomplete", "OnCompleteAppearMenu",
            "oncompletetarget", this.gameObject
        ));

        // menuType changes at once, before the tweens end, so the caption callback already reads
        // the new menu.
        this.menuType = nextMenuType;

        this.menuMove = MenuMove.Moving;
	}

    void OnCompleteCaptionRemove()
    {
        // Restores full height over 0.25 s. The text is set from menuType, which by now holds the
        // new menu.
        iTween.ScaleTo(this.m_Caption.gameObject, iTween.Hash(
            "y", 1.0f, "time", 0.25f,
            "oncomplete", "OnCompleteCaptionRemove",
            "oncompletetarget", this.gameObject
        ));
        this.m_Caption.text = GetMenuCaption( this.menuType );
    }

    /// <summary>
    /// Max and Unknown give an empty caption.
    /// </summary>
    string GetMenuCaption(MenuType mt)
    {
        switch (mt)
        {
            case MenuType.Parameter:
                return "ステータス";
            case MenuType.StatusBlock:
                return "状態異常耐性";
            case MenuType.Skill:
                return "スキル";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Hides the window once it has slid out, so only the incoming window stays active.
    /// </summary>
    void OnCompleteRemoveMenu(UI_UnitEnhanceTreeMenuWindowBase window)
    {
        window.gameObject.SetActive(false);
    }

    void OnCompleteAppearMenu()
    {
        this.menuMove = MenuMove.Idle;
    }

    void OnClickFullOpen()
    {
        this.m_ParentMenu.FullOpen();
    }

    /// <summary>
    /// 能力解放アイテムの能力をプレビューする
    /// </summary>
    public void PreviewItem(UI_UnitEnhanceTreeItem item)
    {
        // A null item turns preview off in every window.
        if (item == null)
        {
            foreach (UI_UnitEnhanceTreeMenuWindowBase m in this.menus)
            {
                m.PreviewOff();
            }
        }
        else
        {
            // Any item that is not Unknown first switches to its menu, subject to ChangeDispMenu's
            // StatusBlock redirect. The loop then compares list index with m_type: only the window
            // at that index gets PreviewOn, and the rest get PreviewOff. For Unknown (-1) no index
            // matches, so every window is turned off.
            MenuType m_type = item.GetMenuType();
            if (m_type != MenuType.Unknown)
            {
                this.ChangeDispMenu(m_type);
            }

            int id = 0;
            foreach (UI_UnitEnhanceTreeMenuWindowBase m in this.menus)
            {
                if (id == (int)m_type)
                {
                    m.PreviewOn(item);
                }
                else
                {
                    m.PreviewOff();
                }
                id++;
            }
        }
    }

    /// <summary>
    /// 限界突破情報を表示する
    /// </summary>
    public void DispLimitBreakDetail()
    {
        // Closes the enhance detail first so it does not sit under the bottom anchor alongside the
        // limit-break panel.
        this.CloseDetail();

        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceLimitBreakDetail")) as GameObject;
        obj.transform.parent = this.m_BottomAnchor.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_UI_UnitEnhanceLimitBreakDetail = obj.GetComponent<UI_UnitEnhanceLimitBreakDetail>();
        // The unit and exceed costs come from the parent menu, not from this menu's m_Unit.
        m_UI_UnitEnhanceLimitBreakDetail.Setup(this.m_ParentMenu.m_Unit, this.m_ParentMenu.m_ExceedCosts);

        // While the panel is open, the Parameter window shows what the limit break adds.
        PreviewLimitBreak(true);

        // Cancel destroys the panel at once, removes the preview and returns the model to idle.
        m_UI_UnitEnhanceLimitBreakDetail.m_OnClickCancel = delegate()
        {
            if (m_UI_UnitEnhanceLimitBreakDetail != null)
            {
                Destroy(m_UI_UnitEnhanceLimitBreakDetail.gameObject);
                m_UI_UnitEnhanceLimitBreakDetail = null;
            }
            PreviewLimitBreak(false);
            this.m_Character.Idle();
        };

        m_UI_UnitEnhanceLimitBreakDetail.m_OnClickRune = delegate(UI_UnitEnhanceLimitBreakRuneButton btn)
        {
            // Compares the stock of the cost item with the required count. For example, needing 3
            // while holding 1 shows the shortage dialog and stops, while holding 3 or more asks
            // for confirmation.
            int nowCost = Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(btn.cost.iId);
            if (nowCost < btn.cost.num)
            {
                string msg_ = string.Format(
                    "限界突破をするには、\n{0} が\n{1} 個　必要です。\n所持数　{2} 個", btn.cost.name, btn.cost.num, nowCost);
                Singleton<UIManager>.I.CommonUI.OpenDialog(
                    Dialog.Type.OK, msg_, delegate(Dialog.Result r) { return; });

                return;
            }

            string msg = string.Format(
                "{0} を\n{1} 個　消費して\n限界突破をしますか？\n所持数　{2} 個", btn.cost.name, btn.cost.num, nowCost);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, delegate(Dialog.Result sel)
            {
                if (sel == Dialog.Result.No)
                    return;

                // ユニット限界突破通信
                DeckExceedSendParam param = new DeckExceedSendParam();
                // The request identifies this menu's unit by ucId, together with the chosen rune's
                // exceedType.
                param.ucId = this.m_Unit.ucId;
                param.exceedType = btn.cost.exceedType;
                System.Action<DeckExceedModel> deckExceedCallback = delegate(DeckExceedModel result)
                {
                    // Any nonzero error shows the network error dialog and then moves to the Fatal
                    // out-game scene; nothing is refreshed.
                    if (result.error != 0)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)result.error, delegate(Dialog.Result r)
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            return;
                        });

                        return;
                    }

                    // 情報を差し替える
                    if (m_UI_UnitEnhanceLimitBreakDetail != null)
                    {
                        Destroy(m_UI_UnitEnhanceLimitBreakDetail.gameObject);
                        m_UI_UnitEnhanceLimitBreakDetail = null;
                    }
                    // On success, the server's card replaces the parent unit's card and its item
                    // list replaces the player's stock, so the next rune check sees the new
                    // counts. SetUnit then refreshes the windows, button and stars before the
                    // limit-break scene plays.
                    this.m_ParentMenu.m_Unit.Card = result.result.card;
                    Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;
                    this.SetUnit(this.m_ParentMenu.m_CardDetail, this.m_ParentMenu.m_Unit);

                    // 演出を行う
                    this.m_ParentMenu.PlayLimitBreakScene(delegate()
                    {
                        // After the scene ends, all of the parent's views refresh and the model is
                        // set active and idled before the jingle and the unit's voice play.
                        this.m_ParentMenu.UpdateViewAll();
                        this.m_Character.gameObject.SetActive(true);
                        this.m_Character.Idle();

                        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup, false);
                        Singleton<SoundManager>.I.PlayVoice(this.m_Character.unit.Card.cId, SoundManager.VoiceType.Compose);
                    });
                };

                Singleton<NetworkManager>.I.Request<DeckExceedSendParam, DeckExceedModel>(DeckExceedModel.URL, param, deckExceedCallback, string.Empty);
            });
        };
    }

    /// <summary>
    /// 限界突破情報表示を消す
    /// </summary>
    public void CloseLimitBreakDetail()
    {
        if (m_UI_UnitEnhanceLimitBreakDetail != null)
        {
            m_UI_UnitEnhanceLimitBreakDetail.Close();
        }
    }

    /// <summary>
    /// 限界突破情報をプレビューする
    /// </summary>
    /// <param name="isDisp"></param>
    public void PreviewLimitBreak(bool isDisp)
    {
        // Switches to the Parameter menu and gives menus[0] the current exceed count and the
        // parent's per-step additions.
        if (isDisp)
        {
            this.ChangeDispMenu(MenuType.Parameter);
            this.menus[0].PreviewOn(this.m_Unit.Card.exceedCnt, this.m_ParentMenu.m_ExceedAddParam);
        }
        else
        {
            this.menus[0].PreviewOff();
        }
    }

    /// <summary>
    /// 詳細情報を開く
    /// </summary>
    /// <param name="item"></param>
    public void OpenDetail(UI_UnitEnhanceTreeItem item)
    {
        // Previewing switches to the item's menu first. An open limit-break panel is asked to
        // close so that only one detail panel is shown.
        this.PreviewItem(item);
        if (m_UI_UnitEnhanceLimitBreakDetail != null)
        {
            m_UI_UnitEnhanceLimitBreakDetail.Close();
        }
        // The detail panel is created once, reused for later items, and shares this menu's panel.
        if (m_UI_UnitEnhanceDetail == null)
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceDetail")) as GameObject;
            obj.transform.parent = this.m_BottomAnchor.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            m_UI_UnitEnhanceDetail = obj.GetComponent<UI_UnitEnhanceDetail>();
            m_UI_UnitEnhanceDetail.panel = panel;
        }
        else if (m_UI_UnitEnhanceDetail.treeItem == item)
        {
            // 同じアイテムならなにもしない
            return;
        }
        // Reached for a new panel or for a different item. For the same item, the early return
        // keeps the existing setup and handler.
        m_UI_UnitEnhanceDetail.Setup(this.m_Unit, item);
        // The handler captures item, so each Setup replaces it with one for the newly shown item.
        // Only Normal and Crystal results act; any other type does nothing.
        m_UI_UnitEnhanceDetail.m_OnClick = delegate(UI_UnitEnhanceDetail.ResultType type, UI_UnitEnhanceDetail d)
        {
            switch (type)
            {
                case UI_UnitEnhanceDetail.ResultType.Normal:
                case UI_UnitEnhanceDetail.ResultType.Crystal:
                    // The checks run in order: already learned, prerequisite item not learned,
                    // still locked. Each failure shows an OK dialog and stops.
                    if (item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learned)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "既に解放済みです。", null);
                    }
                    else if (item.m_PrevItem != null && item.m_PrevItem.m_Skill.IsLearned() == false)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "前提スキルを解放していません。", null);
                    }
                    else if (item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Locked)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "この能力はまだ解放できません。", null);
                    }
                    else
                    {
                        // The Crystal dialog shows the crystal cost and the current holding; the
                        // Normal dialog only asks for confirmation.
                        string msg = type == UI_UnitEnhanceDetail.ResultType.Crystal ?
                    string.Format("{0}\n\nジュエルを{1}個\n使用してこのスキルを解放しますか？\n\n現在のジュエル所持数:{2}",
                        item.m_Skill.effectTypeName,
                        item.m_Skill.learnCost.crystalNum,
                        Singleton<GlobalDataManager>.I.m_Player.status.crystal) :
                    string.Format("{0}\n\nこの能力を解放しますか？",
                        item.m_Skill.effectTypeName);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, delegate(Dialog.Result sel)
                        {
                            if (sel == Dialog.Result.No)
                                return;
                            SkillTreeLearnSkillSendParam param = new SkillTreeLearnSkillSendParam();
                            param.no = item.m_Skill.no;
                            param.ucId = this.m_Unit.ucId;
                            // useCrystalFlag is 1 for Crystal and 0 for Normal, and the current
                            // crystal count is sent along.
                            param.useCrystalFlag = type == UI_UnitEnhanceDetail.ResultType.Crystal ? 1 : 0;
                            param.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

                            this.m_ParentMenu.RequestLearnSkill(param, delegate(bool bLearned)
                            {
                                // When the learn did not succeed, nothing changes.
                                if (!bLearned)
                                    return;

                                Singleton<SoundManager>.I.Play(SoundManager.SE.soul_open, false, 0f);
                                Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup, false);
                                Singleton<SoundManager>.I.PlayVoice(this.m_Character.unit.Card.cId, SoundManager.VoiceType.Compose);

                                this.CloseDetail();
                                this.PreviewItem(null);
                                // The item is marked learned locally after the detail closes and
                                // the previews clear.
                                item.m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
                                EffectController effect = Singleton<EffectManager>.I.Create(291, item.transform);
                                // A created effect is moved to the 3DEffect layer, parented to the
                                // item, and reset to the origin, unit scale and no rotation.
                                Transform[] transArray = effect != null ? effect.GetComponentsInChildren<Transform>() : new Transform[0];
                                foreach (Transform trans in transArray)
                                {
                                    trans.gameObject.layer = LayerMask.NameToLayer("3DEffect");
                                }
                                if (effect != null)
                                {
                                    effect.Parent = item.transform;
                                    effect.LocalPosition = Vector3.zero;
                                    effect.LocalScale = Vector3.one;
                                    effect.LocalRotation = Quaternion.identity;
                                }

                                // The windows refresh from the parent's unit and the parent's
                                // views update. Then the level-up logo plays and the parent's
                                // tutorial step runs.
                                this.SetUnit(this.m_ParentMenu.m_CardDetail, this.m_ParentMenu.m_Unit);
                                this.m_ParentMenu.UpdateViewAll();

                                PlayLevelUpLogo();
                                this.m_ParentMenu.TutorialEnhance();
                            });
                        });
                    }
                    break;
            }
        };
        m_UI_UnitEnhanceDetail.Open();
    }

    public void PlayLevelUpLogo()
    {
        // Only one logo exists at a time: any earlier one is destroyed before the new one is
        // placed under the top-left anchor.
        if (levelUpLogo != null)
        {
            Destroy(levelUpLogo);
            levelUpLogo = null;
        }
        levelUpLogo = GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_levelup")) as GameObject;
        levelUpLogo.transform.parent = m_TopLeftAnchor.transform;
        levelUpLogo.transform.localPosition = new Vector3(90f, -300f, -330f);
        levelUpLogo.transform.localRotation = Quaternion.identity;
        levelUpLogo.transform.localScale = Vector3.one * 400f;
        // The new logo destroys itself after 4 seconds.
        GameObject.Destroy(levelUpLogo, 4.0f);
    }
}
