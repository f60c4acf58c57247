/*
 * Drives the in-game HUD: the roster of party icons, the local character's HP/SP gauges and weapon
 * sprites, the stacked event-log messages, the pause and continue dialogs, and the slide-out
 * during skill cut-ins. Awake builds the virtual stick and configures the emotion menu for co-op
 * or solo play. SetupPlayerInfos must run before Update, because Update reads playerInfos by the
 * local player's slot number. Each frame, Update refreshes gauges and layout from the local Player
 * and then ages the event logs. AddEventLog and LateUpdate share a per-frame counter that staggers
 * logs added in the same frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InGame : UIController {

	public const int maxPlayerNum = 4;
	
	/// <summary>
	/// Roster slot positions, 128 units apart vertically; SetupTransforms and PlayAppearMyChara
	/// negate x when isLeft is set.
	/// </summary>
	static Vector2[] playerIconsPos = 
	{
		new Vector2(-91,-80),
		new Vector2(-91,-208),
		new Vector2(-91,-336),
		new Vector2(-91,-464),

	};

    /// <summary>
    /// One clone of the uiInGamePlayer template per slot, created by SetupPlayerInfos and indexed
    /// by slot number.
    /// </summary>
    public UI_InGamePlayer[] playerInfos { get; set; }

    public bool isLeft;
    public UnityEngine.GameObject pauseButton;
	public UIFont font;
	
	[SerializeField]
	MiniMap miniMap;
	public MiniMap MiniMap { get { return this.miniMap; } }
    public UI_InGamePlayer uiInGamePlayer;
    public UI_InGameHelper uiInGameHelper;
	
	public GameObject headerCharaRoot;
	public GameObject footerCharaRoot;

    public ChainLogo chainLogo;

	public Transform damageFontRoot;

	public UI_ItemIcon goldIcon;
	public UI_ItemIcon soulIcon;
	public UI_ItemIcon itemIcon;

	public UILabel locationName;
	public UILabel questName;

	public UIPanel panel;

	InGameManager gameManager;

	EffectController charaChangeEffect;

	public VirtualStick VirtualStick { get; set; }

	public bool IsHideWithoutMap { get; private set; }

	/// <summary>
	/// Spawns the virtual stick under object layer 9 of the common UI, then sets up the emotion
	/// menu; its emotion callback is only attached in co-op.
	/// </summary>
	void Awake()
    {
		gameManager = InGameManager.I;

		// バーチャルスティック
		VirtualStick = ((GameObject)Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick"))).GetComponent<VirtualStick>();
		VirtualStick.transform.parent = UIManager.I.CommonUI.m_ObjectLayer[9].transform;
		VirtualStick.transform.localPosition = Vector3.zero;
		VirtualStick.transform.localScale = Vector3.one;
        if( chainLogo != null ) chainLogo.gameObject.SetActive(false);

        emotionMenu.inGameUI = this;

		bool coopFlag = CoopManager.IsValid() && CoopManager.I.IsCoop;

		if (coopFlag)
		{
			emotionMenu.gameObject.SetActive(true);
			// The emotion plays only when the local character is a Player that is currently idle;
			// otherwise the request is dropped.
			emotionMenu.EmotionCallBack = delegate(Refer.EmotionType emotionType)
			{
				Player player = CharacterManager.I.myChara as Player;
				if ( player == null ) return;
				if ( !( player.StateContext.CurrentState is CharacterStateIdle ) ) return;
				player.PlayEmotion(emotionType, true);
			};

            // The helper panel is hidden in co-op; in solo it keeps its scene state.
            uiInGameHelper.gameObject.SetActive(false);
		}
		else
		{
			emotionMenu.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Caches the panel size for the layout in Update; without a panel, the 600 defaults stay in
    /// place.
    /// </summary>
    void Start ()
    {
		if( panel != null )
		{
			panelWidth  = panel.width;
			panelHeight = panel.height;
		}
	}

	/// <summary>
	/// Builds the four roster entries, decides which of them are visible, fills their icons and
	/// weapon bases, and positions them around the current slot.
	/// </summary>
	public void SetupPlayerInfos()
	{
		playerInfos = new UI_InGamePlayer[maxPlayerNum];
		for ( int i = 0; i < maxPlayerNum; i ++ )
		{
			playerInfos[i] = ((GameObject)Instantiate(uiInGamePlayer.gameObject)).GetComponent<UI_InGamePlayer>();
			playerInfos[i].name = "Player"+(i+1);
			playerInfos[i].transform.parent = headerCharaRoot.transform;
			playerInfos[i].transform.localScale = Vector3.one;
			playerInfos[i].transform.localPosition = Vector3.zero;
		}

		// In co-op, visibility follows slot status, and the current slot comes from the local
		// client's slot index rather than from gameManager's existing value.
		if (CoopManager.I.IsCoop)
		{
			for (int i = 0; i < maxPlayerNum; i++)
			{
				playerInfos[i].IsPlayerChangeable = false;
				playerInfos[i].gameObject.SetActive(CoopManager.I.SlotList[i].status == RoomModel.SlotInfo.Status.APPLIED);
			}
			gameManager.CurrentCharacterSlotNo = CoopManager.I.GetLocalClientInfo().slotIndex;
		}
		else
		{
			int handCount = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count;
			// Solo: entries 0..handCount-1 are shown and the rest are hidden; SetupTransforms may
			// hide more afterwards.
			for (int i = 0; i < maxPlayerNum; i++)
			{
				if (i < handCount)
				{
					playerInfos[i].gameObject.SetActive(true);
				}
				else
				{
					playerInfos[i].gameObject.SetActive(false);
				}
			}
		}

		// The order is icons, then bases, then transforms; SetupTransforms can override the
		// visibility set above.
		SetupIcons();
		SetupIconBases();

		SetupTransforms(gameManager.CurrentCharacterSlotNo);
	}

	/// <summary>
	/// Loads the face texture and mask for each roster slot from its card and applies background,
	/// evolve step and rarity. In solo it also loads the helper icon when a helper exists.
	/// </summary>
	void SetupIcons()
	{
		if ( CoopManager.I.IsCoop)
		{
			for (int i = 0; i < maxPlayerNum; i++)
			{
				// Empty co-op client slots are skipped and keep the template's icon.
				if (CoopManager.I.ClientList[i] == null) continue;

				CardModel.Param card = CoopManager.I.ClientList[i].card;
				Texture2D tex = Singleton<ResourceManager>.I.Load(card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
				Texture2D maskTex = Singleton<ResourceManager>.I.Load(card.GetIconMaskPath()) as Texture2D;
				playerInfos[i].icon.Setup(tex, maskTex);
				playerInfos[i].icon.SetBG(card.WeaponType);
				playerInfos[i].icon.SetEvol(card.evolveStep);
				playerInfos[i].icon.SetRare(card.rarity);
			}
		}
		else
		{
			int handCount = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count;
			// Solo values are gathered into parallel lists in hand order, so index i of every list
			// describes hand unit i and roster slot i.
			List<Texture2D> texs = new List<Texture2D>();
			List<Texture2D> masks = new List<Texture2D>();
			List<int> evols = new List<int>();
			List<int> rares = new List<int>();
			List<Refer.WeaponType> weapons = new List<Refer.WeaponType>();
			foreach (UnitModel.Param unit in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits)
			{
				texs.Add(Singleton<ResourceManager>.I.Load(unit.Card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D);
				masks.Add(Singleton<ResourceManager>.I.Load(unit.Card.GetIconMaskPath()) as Texture2D);
				evols.Add(unit.Card.evolveStep);
				rares.Add(unit.Card.rarity);
				weapons.Add(unit.Card.WeaponType);
			}
			for (int i = 0; i < handCount; i++)
			{
				playerInfos[i].icon.Setup(texs[i], masks[i]);
				playerInfos[i].icon.SetBG(weapons[i]);
				playerInfos[i].icon.SetEvol(evols[i]);
				playerInfos[i].icon.SetRare(rares[i]);
			}

            if (GlobalDataManager.I.m_Helper != null)
            {
                // 助っ人設定
                Texture2D tex = Singleton<ResourceManager>.I.Load(GlobalDataManager.I.m_Helper.Card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
                Texture2D maskTex = Singleton<ResourceManager>.I.Load(GlobalDataManager.I.m_Helper.Card.GetIconMaskPath()) as Texture2D;
                uiInGameHelper.icon.Setup(tex, maskTex);
                uiInGameHelper.icon.SetBG(GlobalDataManager.I.m_Helper.Card.WeaponType);
                uiInGameHelper.icon.SetEvol(GlobalDataManager.I.m_Helper.Card.evolveStep);
                uiInGameHelper.icon.SetRare(GlobalDataManager.I.m_Helper.Card.rarity);
            }
		}
	}
	
	/// <summary>
	/// Sets each roster entry's icon base from the equipped weapon type: the slot's client unit in
	/// co-op, or the hand unit in solo, plus the helper.
	/// </summary>
	void SetupIconBases()
	{
		if( CoopManager.I.IsCoop )
		{
			for( int i = 0 ; i < maxPlayerNum ; ++i )
			{
				if ( CoopManager.I.SlotList[i].clientInfo == null ) continue;
				Refer.WeaponType weaponType =
					CoopManager.I.SlotList[i].clientInfo.UnitParam.Weapon.WeaponType;
				playerInfos[i].SetIconBases(weaponType);
			}
		}
		else
		{
			int handCount = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count;
			for( int i = 0 ; i < handCount ; ++i )
			{
				Refer.WeaponType weaponType =
					GlobalDataManager.I.m_Player.CurrentDeck.HandUnits[i].Weapon.WeaponType;
				playerInfos[i].SetIconBases(weaponType);
			}

            if (GlobalDataManager.I.m_Helper != null)
            {
                Refer.WeaponType weaponType = GlobalDataManager.I.m_Helper.Weapon.WeaponType;
                uiInGameHelper.SetIconBases(weaponType);
            }
		}
	}

    /// <summary>
    /// Lays out the other party members' icons, walking from the last slot to the first and
    /// skipping the current slot and entries with no Player. For example, with current slot 0 and
    /// all players present, slots 3, 2 and 1 get y = -80, -208 and -336.
    /// </summary>
    public void SetupTransforms( int currentCharacterSlotNo )
    {
        int posIndex = 0;
        for (int i = playerInfos.Length - 1; i >= 0; i--)
        {
            UI_InGamePlayer playerInfo = playerInfos[i];
            if (i == currentCharacterSlotNo)
            {
                playerInfo.gameObject.SetActive(false);
                continue;
            }
            if (playerInfos[i].Player == null)
            {
                playerInfo.gameObject.SetActive(false);
                continue;
            }

            playerInfo.gameObject.SetActive(true);

            playerInfo.transform.parent = headerCharaRoot.transform;

            // posIndex only advances for shown entries, so the visible icons pack into consecutive
            // positions with no gaps.
            float x = playerIconsPos[posIndex].x;
            float y = playerIconsPos[posIndex].y;
            if (isLeft)
            {
                x *= -1; //flag true to x value minus
            }

            playerInfo.transform.localPosition = new Vector3(x, y, 0);
            posIndex++;
        }
    }

	/// <summary>
	/// Copies the current location and quest names into their labels; it needs both to be set in
	/// GlobalDataManager.
	/// </summary>
	public void SetupQuestInfos()
	{
		locationName.text = GlobalDataManager.I.m_CurrentLocation.name;
		questName.text = GlobalDataManager.I.m_CurrentQuest.name;
	}
	
	/// <summary>
	/// Public default, overwritten in Start when a panel is assigned; it drives the top-bar width
	/// and the crossfade size.
	/// </summary>
	public float panelWidth = 600f;
	private float panelHeight = 600f;
	
	List<UI_EventLog> eventLogs = new List<UI_EventLog>();
	/// <summary>
	/// Y of the first log line; each later line sits 32 units lower.
	/// </summary>
	static float eventLogOffsetY = -134f;
	/// <summary>
	/// Spawns an event-log line on the side opposite the roster, pivoted toward that screen edge,
	/// and stacks it below the existing lines. With two logs already present, the new one starts at
	/// y = 2 * -32 - 134 = -198.
	/// </summary>
	public void AddEventLog( string text )
	{
		UI_EventLog eventLog = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_EventLog"))).GetComponent<UI_EventLog>();
		if( isLeft )
		{
			eventLog.transform.parent = rightTopAnchor.transform;
			eventLog.label.pivot = UIWidget.Pivot.TopRight;
		}
		else
		{
			eventLog.transform.parent = leftTopAnchor.transform;
			eventLog.label.pivot = UIWidget.Pivot.TopLeft;
		}
		eventLog.label.transform.localPosition = Vector3.zero;
		eventLog.transform.localPosition = new Vector3(0f, eventLogs.Count * -32f + eventLogOffsetY, 0f);
		eventLog.transform.localScale = Vector3.one;
		// The appear delay grows by 0.3s for each log already added this frame, so a third log in
		// the same frame waits 0.6s.
		eventLog.Appear(text, eventLogAddCurrentFrameNum*0.3f, isLeft);
		eventLogs.Add(eventLog);
		eventLogAddCurrentFrameNum ++;
	}

	/// <summary>
	/// Per-frame refresh of the local player's HUD. It does nothing until a local Player exists
	/// with a valid slot (not -1), then updates the icon, gauges, labels, low-HP warning, weapon
	/// sprites and layout, and finally ages the event logs.
	/// </summary>
	void Update ()
	{

        if( !CharacterManager.IsValid() ) return;
        if( CharacterManager.I.myChara == null ) return;

        // 持ち主取得
        Character chara = CharacterManager.I.myChara;

        Player player = CharacterManager.I.myChara as Player;
        if( player == null ) return;
        int playerIndex = player.PlayerSlotNo;
        if( playerIndex == -1 ) return;


        if( null != chara ) {
            // The big face icon copies its textures from the roster entry for the player's own
            // slot, so SetupPlayerInfos must have run first.
            UI_InGamePlayer playerInfo = playerInfos[playerIndex];
            myCharaIcon.Setup(playerInfo.icon.charaTex, playerInfo.icon.maskTex);
            myCharaIcon.SetBG(player.EquipWeapon.type);
            myCharaIcon.SetEvol(player.unit.Card.evolveStep);
            myCharaIcon.SetRare(player.unit.Card.rarity);
        }

        int hp = player.Hp;
        int maxHp = player.MaxHp;
        int sp =  player.Sp;
        int maxSp = player.MaxSp;

        // Rates are fractions of the maximum that are used directly as x scale: 30 of 120 HP gives
        // a scale of 0.25.
        float hpRate = (float)hp / (float)maxHp;
        float spRate = (float)sp / (float)maxSp;

        myCharaHpGauge1.transform.localScale = new Vector3(hpRate,1,1);
        // Gauge1 jumps to the new rate, while Gauge2 eases toward it by DeltaTime3D each frame,
        // leaving a trailing bar behind damage or healing; while 3D time is stopped, Gauge2 stays
        // still.
        myCharaHpGauge2.transform.localScale = new Vector3(Mathf.Lerp(myCharaHpGauge2.transform.localScale.x,hpRate,TimeManager.I.DeltaTime3D),1,1);
        myCharaSpGauge1.transform.localScale = new Vector3(spRate,1,1);
        myCharaSpGauge2.transform.localScale = new Vector3(Mathf.Lerp(myCharaSpGauge2.transform.localScale.x,spRate,TimeManager.I.DeltaTime3D),1,1);

        myCharaHpLabel.text = hp.ToString();
        myCharaMaxHpLabel.text = "/" + maxHp;
        myCharaSpLabel.text = sp.ToString();
        myCharaMaxSpLabel.text = "/" + maxSp;
        myCharaIcon.chara.color = player.StatusColor;

        // At 20% HP or below, a black-to-red ping-pong tween is added once; later frames see the
        // component and skip. Above that threshold, StopColorLoop removes the tween.
        if( hpRate <= 0.2f ) {
            if( myCharaHpBG.GetComponent<TweenColor>() == null ) {
                TweenColor tween = myCharaHpBG.gameObject.AddComponent<TweenColor>();
                tween.from = Color.black;
                tween.to = Color.red;
                tween.style = UITweener.Style.PingPong;
                tween.duration = 0.5f;
            }
        } else {
            StopColorLoop(myCharaHpBG);
        }

        // 武器種類に応じてスキルアイコンと武器アイコンを変更
        Refer.WeaponType type = player.EquipWeapon.type;
        if( type != Refer.WeaponType.NONE ) {
            // Indexed by the weapon enum's integer value: a value of 1 gives "btn_skill_swd" and
            // "elm_swd". NONE leaves the current sprites in place.
            string[] name = new string[] { "None", "swd", "glv", "axe", "lnc", "bow", "rod" };
            // The sprite name is only assigned when it differs, so the sprite is not set again on
            // every frame.
            if( skillWeaponLabel.spriteName != "btn_skill_" + name[(int)type] ) {
                skillWeaponLabel.spriteName = "btn_skill_" + name[(int)type];
            }
            if( myCharaWeaponIcon.spriteName != "elm_" + name[(int)type] ) {
                myCharaWeaponIcon.spriteName = "elm_" + name[(int)type];
            }
        }

        // レイアウト設定
        if( topBG != null && miniMapRoot != null ) {

            // Stretches the top bar to fill the panel up to the minimap frame. With panelWidth
            // 600, topBG at x 0 and a 200-wide frame, the width is 600 + 16 - 200 + 64 = 480.
            topBG.width = (int)( panelWidth - (topBG.transform.localPosition.x) + 16 ) - miniMapFrame.width + 64;

            if (isLeft) {
                // On the left layout, the HP/SP and property groups are placed relative to the
                // bar's far edge: a 480 bar puts hpspRoot at x -396.
                hpspRoot.transform.localPosition = new Vector3((int)(-topBG.width + 84), hpspRoot.transform.localPosition.y, 0);
                propertyRoot.transform.localPosition = new Vector3((int)(-topBG.width + 50), propertyRoot.transform.localPosition.y, 0);
            } else {
                hpspRoot.transform.localPosition = new Vector3((int)(154), hpspRoot.transform.localPosition.y, 0);
                propertyRoot.transform.localPosition = new Vector3((int)(134), propertyRoot.transform.localPosition.y, 0);
            }
        }

        // The gauge widths follow the bar: a 480 bar gives 130-wide backgrounds, 138-wide gauges
        // and value labels at x 160, and the max labels sit one label-width to the right.
        myCharaHpBG.width = topBG.width - 350;
        myCharaSpBG.width = topBG.width - 350;
        myCharaHpGauge1.width = myCharaHpBG.width + 8;
        myCharaSpGauge1.width = myCharaHpBG.width + 8;
        myCharaHpLabel.transform.localPosition = new Vector3( myCharaHpBG.width + 30, myCharaHpLabel.transform.localPosition.y, 0 );
        myCharaSpLabel.transform.localPosition = new Vector3( myCharaSpBG.width + 30, myCharaSpLabel.transform.localPosition.y, 0 );
        myCharaMaxHpLabel.transform.localPosition = new Vector3( myCharaHpLabel.width, myCharaMaxHpLabel.transform.localPosition.y, 0 );
        myCharaMaxSpLabel.transform.localPosition = new Vector3( myCharaSpLabel.width,  myCharaMaxSpLabel.transform.localPosition.y, 0 );

        // キャラ切り替え用フェード
        if( crossfade.width != (int)panelWidth ) {
            crossfade.width = (int)panelWidth;
        }
        if( crossfade.height != (int)panelHeight ) {
            crossfade.height = (int)panelHeight;
        }

        // エネミーアンカーログの処理
        UpdateEnemyAppearLog();
    }

    /// <summary>
    /// エネミーアンカーログの処理
    /// </summary>
    private void UpdateEnemyAppearLog()
    {
        if (eventLogs.Count == 0)
        {
            return;
        }

        // Only the head is checked, so finished logs further down wait until they reach the front
        // of the list.
        if ( eventLogs[0].state == UI_EventLog.State.DestroyWait )
        {
            UI_EventLog eventLog = eventLogs[0];
            eventLogs.Remove ( eventLog );
            Destroy ( eventLog.gameObject );
        }

        int baseOffsetCount=0;
        foreach (UI_EventLog e in eventLogs)
        {
            if ( e.state == UI_EventLog.State.Appear || e.state == UI_EventLog.State.New)
            {
                return;
            }
        }

        //新規がなければ一段上に移動
        baseOffsetCount = 0;
        // baseOffsetCount is the slot index of each log in list order; every log takes a slot,
        // including those that are not idle. For slot 1 the target y is -32 - 134 = -166, so a log
        // at -198 moves up to it.
        foreach (UI_EventLog e in eventLogs)
        {
            if ( e.state == UI_EventLog.State.Idle )
            {
                if ( e.transform.localPosition.y < -baseOffsetCount * 32 + eventLogOffsetY )
                {
                    e.MoveToY( -baseOffsetCount * 32 + eventLogOffsetY );
                    baseOffsetCount ++;
                    continue;
                }
                // A log that is already in place and holds slot 0 is the oldest visible line, so
                // it starts leaving; the stack then shifts up once it reaches DestroyWait and is
                // destroyed.
                if ( baseOffsetCount == 0 )
                {
                    e.RemoveStart();
                }
            }
            baseOffsetCount ++;
        }
    }

	/// <summary>
	/// Resets the same-frame counter used by AddEventLog's stagger, after every Update of the frame
	/// has run.
	/// </summary>
	void LateUpdate()
	{
		eventLogAddCurrentFrameNum = 0;
	} 

	/// <summary>
	/// Removes the low-HP flash and puts the sprite back to black; it has no effect when no tween
	/// is attached.
	/// </summary>
	void StopColorLoop( UISprite sp )
	{
		if( sp.GetComponent<TweenColor>() != null) {
			Destroy( sp.GetComponent<TweenColor>() );
			sp.color = Color.black;
		}
	}

	/// <summary>
	/// Shows the HUD and reports success at once; there is no opening animation to wait for.
	/// </summary>
	public override void Open (System.Action<bool> onComplete)
	{
		base.gameObject.SetActive(true);
	
		if( onComplete != null ) onComplete(true);
	}

	public override void Close () {
		base.gameObject.SetActive(false);
	}

	public void ShakeHelperIcon()
	{
		ShakeIcon(((UI_InGameHelper)uiInGameHelper).icon.gameObject);
	}

	public void ShakeCharaIcon(int id)
	{
		ShakeIcon(playerInfos[id].icon.gameObject);
	}

	public void ShakeMyCharaIcon()
	{
		ShakeIcon(myCharaIcon.gameObject);
	}

	/// <summary>
	/// The shake ignores the time scale, so it still plays while time is stopped, for example
	/// behind the continue dialog.
	/// </summary>
	void ShakeIcon( GameObject obj ) 
	{
		iTween.ShakePosition(obj, iTween.Hash("x", 10f, "islocal", true, "time", 0.5f, "ignoretimescale", true ) );
	}

	public void SetColorCharaIcon( int id, Color col )
	{
		playerInfos[id].icon.chara.color = col;
	}

	/// <summary>
	/// Hides the helper panel and the background group and records this in IsHideWithoutMap;
	/// nothing in this class clears the flag.
	/// </summary>
	public void HideWithoutMap()
	{
		uiInGameHelper.gameObject.SetActive(false);
		bgRoot.SetActive(false);
		IsHideWithoutMap = true;
	}
	
	/// <summary>
	/// Asks whether to revive the character in slot id. It returns at once when 3D time is already
	/// stopped. In solo it stops time, and every path ends by resetting the stop from inside a
	/// dialog callback.
	/// </summary>
	public void CallOneCharaContinueDialog(int id)
	{
		if( TimeManager.I.DeltaTime3D <= 0f ) return;

		bool coopFlag = CoopManager.IsValid() && CoopManager.I.IsCoop;
		if( !coopFlag ) TimeManager.I.StopTimeScale();

		if (!InGameManager.I.IsEnableContinue)
		{
			UIManager.I.CommonUI.OpenDialog( Dialog.Type.OK, MessageManager.I.GetMessage( Message.Common_msg.INGAME_DISABLE_CONTINUE ), delegate( Dialog.Result res )
			{
				TimeManager.I.ResetTimeScaleFromStop();
			});
			return;
		}

		// The name shown is the slot's user name in co-op and the unit name in solo; the cost is
		// the quest's single-continue price.
		string charaName = coopFlag ? CoopManager.I.SlotList[id].clientInfo.userName : InGameManager.I.players[id].unit.Name;
		int gem = GlobalDataManager.I.m_CurrentGeneratedQuest.continueCostList.one;
		string message = string.Format( MessageManager.I.GetMessage( Message.Common_msg.REVIVAL_QUESTION ), gem, charaName );
		InGameManager.I.ShowRevivePlayerDialog(id,message,delegate( bool ret )
			{
				TimeManager.I.ResetTimeScaleFromStop();
				if( ret )
				{
					// On accepting in co-op, only the local continue count is raised. In solo, the
					// current character is returned and the chosen slot's player is brought in.
					if (coopFlag) 
					{
						CoopManager.I.IncrementMyCountinueCount();
					}
					else
					{
						InGameManager.I.ReturnPlayer((Player)CharacterManager.I.myChara);
						InGameManager.I.AppearPlayer(id);
					}
				}
			});
	}

	void OnClickAutoRun( GameObject buttonObj )
	{
		Debug.Log( "OnClickAutoRun() " + buttonObj.name );
	}

	/// <summary>
	/// ポーズメニューを開いているかどうか
	/// </summary>
	public bool IsOpenPauseDialog { get { return this.pauseMenu != null; } }

	/// <summary>
	/// ポーズメニューを開く
	/// </summary>
	public void OpenPauseDialog()
	{
		// A stopped time scale means a pause or dialog is already active, so this returns early;
		// in solo that also blocks a second pause menu.
		if( TimeManager.I.TimeScale <= 0f ) return;
		InGameManager.I.virtualStick.SetVirtualStickDisp(false);
		bool coopFlag = false;
		if( CoopManager.IsValid() && CoopManager.I.IsCoop ) coopFlag = true;
		if( !coopFlag ) TimeManager.I.StopTimeScale();
		pauseMenu = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_InGamePauseMenu"))).GetComponent<UI_InGamePauseMenu>();
		pauseMenu.transform.parent = UIManager.I.SystemGUIParent.transform;
		pauseMenu.transform.localPosition = Vector3.zero;
		pauseMenu.transform.localScale = Vector3.one;
		pauseMenu.Setup( coopFlag );
		// The quest view's panel is handed to the menu so the menu can show the in-quest screen
		// while it is open.
		pauseMenu.panel = panel;	// ゲーム描画中にクエスト中の画面を表示するためにパネルを渡す
		pauseMenu.onComplete = delegate( UI_InGamePauseMenu.PushedButton push )
		{
			switch( push )
			{
			case UI_InGamePauseMenu.PushedButton.Close:
				// Destroying the menu and clearing pauseMenu inside the close callback keeps
				// IsOpenPauseDialog true until the close animation ends.
				pauseMenu.Close(() => {
					Destroy(pauseMenu.gameObject);
					pauseMenu = null;
					TimeManager.I.ResetTimeScaleFromStop();
				});
				break;
			case UI_InGamePauseMenu.PushedButton.Option:
				pauseMenu.OpenOption();
				break;
			case UI_InGamePauseMenu.PushedButton.Retire:
				// Retiring needs a second confirmation; on Yes, time is resumed before
				// StageManager retires the mission.
				UIManager.I.CommonUI.OpenDialog( Dialog.Type.YesNo, "ゲームを終了してワールドマップへ戻りますか？", delegate ( Dialog.Result result  )
				{
					if( result == Dialog.Result.Yes )
					{
						pauseMenu.Close( () =>
						{
							Destroy(pauseMenu.gameObject);
							pauseMenu = null;
							TimeManager.I.ResetTimeScaleFromStop();
							StageManager.I.RetireMission();
						});
					}
				});
				break;
			}
		};
	}

	UI_InGamePauseMenu pauseMenu;

	/// <summary>
	/// Forwards to OpenPauseDialog, so the same time-scale guard applies.
	/// </summary>
	void OnClickPause( GameObject buttonObj )
	{
		OpenPauseDialog();
	}

	/// <summary>
	/// The exclamation icon follows the enemy transform through its parent field, while its
	/// GameObject lives under damageFontRoot with the damage numbers.
	/// </summary>
	public void RequestExplamationMark( Transform enemy )
	{
		GameObject exclamationObj = (GameObject)Instantiate(Resources.Load("MiniMap/ExclamationIcon"));
		ExclamationIcon exclamation = exclamationObj.GetComponent<ExclamationIcon>();
		exclamation.parent = enemy;
		exclamationObj.transform.parent = damageFontRoot;
	}

	/// <summary>
	/// Animates a character switch: the incoming player's roster icon flies into the big face icon,
	/// and the others, including the outgoing character, slide into packed roster slots. A null
	/// roster entry stops the whole loop.
	/// </summary>
	public void PlayAppearMyChara( Player nextPlayer )
	{
		int posIndex = 0;
		for (int i = playerInfos.Length - 1; i >= 0; i--)
		{
			UI_InGamePlayer playerInfo = playerInfos[i];
			if( playerInfo == null ) return;
			if (playerInfo.Player == null) continue;

			if (playerInfo.Player == nextPlayer)
			{

				// The path is a five-point arc in world space. For a start of (0,0) and an end of
				// (10,10): endTopPos is (0,10), the midpoint is (5,5), and the lerp by 0.6 gives
				// pathTopPos (2,8), so the path runs (0,0), (0,4), (2,8), (6,10), (10,10).
				Vector3 endTopPos = new Vector3( playerInfo.transform.position.x, myCharaIcon.transform.position.y, 0 );
				Vector3 pathTopPos = Vector3.Lerp( ( playerInfo.transform.position + myCharaIcon.transform.position )*0.5f, endTopPos, 0.6f );
				Vector3[] path = new Vector3[] {
					playerInfo.transform.position,
					new Vector3( playerInfo.transform.position.x, ( playerInfo.transform.position.y + pathTopPos.y )*0.5f, 0 ),
					pathTopPos,
					new Vector3( ( myCharaIcon.transform.position.x + pathTopPos.x )*0.5f, myCharaIcon.transform.position.y, 0 ),
					myCharaIcon.transform.position
				};

				iTween.MoveTo(playerInfo.gameObject, iTween.Hash(
					"path", path,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeInQuad,
					"oncomplete", (System.Action)(()=>
					{
						// Only once the flight finishes is the roster icon hidden and the big face
						// icon shown, so the icon appears to land in place.
						playerInfo.gameObject.SetActive(false);
						myCharaIcon.gameObject.SetActive(true);
					})
				));
			}
			else
			{
				playerInfo.gameObject.SetActive(true);
				bool isCopy = false;
				// The outgoing character has no roster icon on screen, so its entry jumps to the
				// big face icon's position and the face icon is hidden, making the entry look like
				// the face icon leaving.
				if(playerInfo.Player == CharacterManager.I.myChara) 
				{
					playerInfo.transform.position = myCharaIcon.transform.position;

					// マイキャラは元のアイコンを非表示にする
					myCharaIcon.gameObject.SetActive(false);
					isCopy = true;
				}

				float x = playerIconsPos[posIndex].x;
				float y = playerIconsPos[posIndex].y;
				if ( isLeft )
				{
					x *= -1; //flag true to x value minus
				}
				// The outgoing icon arcs in local space using the same five-point construction;
				// the other icons take a straight 0.5s move to their slots.
				if( isCopy )
				{
					Vector3 start = playerInfo.gameObject.transform.localPosition;
					Vector3 endTopPos = new Vector3( start.x, y, 0 );
					Vector3 pathTopPos = Vector3.Lerp( (start + new Vector3(x,y,0))*0.5f, endTopPos, 0.6f );
					Vector3[] path = new Vector3[] {
						start,
						new Vector3( start.x, (start.y + pathTopPos.y)*0.5f, 0 ),
						pathTopPos,
						new Vector3( ( pathTopPos.x + x )*0.5f, y, 0 ),
						new Vector3( x, y, 0 )
					};
					iTween.MoveTo(playerInfo.gameObject, iTween.Hash( "path", path, "islocal", true, "time", 0.5f, "movetopath", false, "easetype", iTween.EaseType.easeInQuad ) );
				}
				else
				{
					iTween.MoveTo(playerInfo.gameObject, iTween.Hash( "position", new Vector3(x,y,0), "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad ) );
				}
				// posIndex advances only for entries that are not the incoming player, so the
				// remaining icons pack into consecutive slots.
				posIndex ++;
			}
		}
	}
	
	void OnUpdateCharaChange( float value )
	{}
	
	/* スキルカットイン用 */

	public UIAnchor bodyRoot;
	public UIAnchor bottomLeftRoot;
	public UIAnchor bottomRightRoot;
	public GameObject radarRoot;
	public UI_FaceIcon myCharaIcon;

	public UISprite myCharaHpGauge1;
	public UISprite myCharaHpGauge2;
	public UILabel myCharaHpLabel;
	public UILabel myCharaMaxHpLabel;
	public UISprite myCharaSpGauge1;
	public UISprite myCharaSpGauge2;
	public UILabel myCharaSpLabel;
	public UILabel myCharaMaxSpLabel;

	public UISprite myCharaHpBG;
	public UISprite myCharaSpBG;
	public UISprite myCharaWeaponIcon;
	public UISprite skillButton;
	public UISprite skillWeaponLabel;
	
	public UIAnchor leftTopAnchor;
	public UIAnchor rightTopAnchor;
	public UIAnchor rightBottomAnchor;

	public UISprite topBG;
	public UISprite miniMapFrame;

	public GameObject bgRoot;
	public GameObject hpspRoot;

	public GameObject miniMapRoot;
	public GameObject propertyRoot;
	
	/// <summary>
	/// Slides the roster and the emotion menu off toward opposite sides (mirrored by isLeft) and
	/// drops the background and minimap 300 units, all over 0.5s.
	/// </summary>
	public void RemoveForSkillCutIn()
	{
		if( isLeft )
		{
			iTween.MoveTo( headerCharaRoot.gameObject, iTween.Hash( "x", -180, "islocal", true, "time", 0.5f ) );
			iTween.MoveTo( emotionMenu.gameObject, iTween.Hash( "x", 150, "islocal", true, "time", 0.5f ) );
		}
		else
		{
			iTween.MoveTo( headerCharaRoot.gameObject, iTween.Hash( "x", 180, "islocal", true, "time", 0.5f ) );
			iTween.MoveTo( emotionMenu.gameObject, iTween.Hash( "x", -150, "islocal", true, "time", 0.5f ) );
		}
		iTween.MoveTo( bgRoot.gameObject, iTween.Hash( "y", -300, "islocal", true, "time", 0.5f ) );
		iTween.MoveTo( miniMapRoot.gameObject, iTween.Hash( "y", -300, "islocal", true, "time", 0.5f ) );
	}
	
	/// <summary>
	/// Brings the roster, background and minimap back to 0. The emotion menu is closed rather than
	/// moved back.
	/// </summary>
	public void AppearForSkillCutInEnd()
	{
		iTween.MoveTo( headerCharaRoot.gameObject, iTween.Hash( "x", 0, "islocal", true, "time", 0.5f ) );
		emotionMenu.Close();
		iTween.MoveTo( bgRoot.gameObject, iTween.Hash( "y", 0, "islocal", true, "time", 0.5f ) );
		iTween.MoveTo( miniMapRoot.gameObject, iTween.Hash( "y", 0, "islocal", true, "time", 0.5f ) );
	}
	
	/* カットイン */

	public CutIn cutIn;

	/* エモーション */
	public UI_EmotionMenu emotionMenu;
	
	/* キャラ変更 */

	public UITexture crossfade;

	/// <summary>
	/// Counts the logs added during the current frame for AddEventLog's appear delay; LateUpdate
	/// sets it back to zero.
	/// </summary>
	private int eventLogAddCurrentFrameNum = 0;
}
