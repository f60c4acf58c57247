/*
 * Drives the co-op room screen, where a host and guests gather in four player slots before a quest
 * starts. Open resets per-session flags, fills the slots from CoopManager.SlotList, and starts a
 * periodic room refresh whose error callback can push the player out through LeaveRoomMenu. Each
 * frame, Update either starts the game once the local client reaches START or re-evaluates which
 * buttons are usable through UpdateUIInfo. The equip and character buttons hide the room with
 * ScreenOut, open a prefab editor, send server updates, and then return with ScreenIn. Close stops
 * the refresh, destroys any open editor, and cancels the room over the network unless the room was
 * left by starting the game.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Shares state with CoopManager and the owning UI_Portal. Owner must be assigned before Start and
/// Open run, because both read it.
/// </summary>
public class UI_PortalRoomMenu : MonoBehaviour 
{
    /// <summary>
    /// ゲスト待ち時間(秒)
    /// </summary>
    private const float GUEST_WATING_TIME_LIMIT = 2 * 60;

    /// <summary>
    /// The title label.
    /// </summary>
    [SerializeField]
    private UILabel titleLabel;

    /// <summary>
    /// The party number label.
    /// </summary>
    [SerializeField]
    private UILabel partyNumberLabel;

    /// <summary>
    /// The slot objects.
    /// </summary>
    [SerializeField]
    private UI_PortalPlayer[] slotObjects;

    /// <summary>
    /// The decide button.
    /// </summary>
    [SerializeField]
    private UIButton decideButton;

    /// <summary>
    /// The host decide label.
    /// </summary>
    [SerializeField]
    private UISprite hostDecideLabel;

    /// <summary>
    /// The client decide label.
    /// </summary>
    [SerializeField]
    private UISprite clientDecideLabel;

    /// <summary>
    /// The leaving label.
    /// </summary>
    [SerializeField]
    private UISprite leavingLabel;

    /// <summary>
    /// The quit label.
    /// </summary>
    [SerializeField]
    private UISprite quitLabel;

    /// <summary>
    /// The cancel button.
    /// </summary>
    [SerializeField]
    private UIButton cancelButton;

    /// <summary>
    /// ボタンスイープ
    /// </summary>
    [SerializeField]
    private GameObject buttonSweep;

    /// <summary>
    /// The invite menu.
    /// </summary>
    [SerializeField]
    private UI_PortalInviteMenu inviteMenu;

    /// <summary>
    /// The emotion menu.
    /// </summary>
    [SerializeField]
    private UI_EmotionMenu emotionMenu;

    /// <summary>
    /// The change character button.
    /// </summary>
    [SerializeField]
    private UIButton changeCharacterButton;

    /// <summary>
    /// The change weapon button.
    /// </summary>
    [SerializeField]
    private UIButton changeWeaponButton;

    /// <summary>
    /// 部屋が存在してる時間(秒)
    /// </summary>
    private float lobbyLifeTime = 0.0f;

    /// <summary>
    /// クエスト開始の合図を受け取ったかどうか
    /// </summary>
    private bool bStartWait = false;

    /// <summary>
    /// 部屋から退出するときに、ネットワーク通信が走り、そのリターンを待っているかどうか
    /// </summary>
    private bool bCalcelWait = false;

    /// <summary>
    /// 正常に部屋から退出しているかどうか
    /// </summary>
    private bool bPositiveClose = false;

    /// <summary>
    /// リフレッシュによるコールバックダイアログを表示しているか
    /// </summary>
    private bool bShowRefreshRoomCallbackDialog = false;

    /// <summary>
    /// The weapon edit object.
    /// </summary>
    private GameObject weaponEditObject = null;

    /// <summary>
    /// The charactor select object.
    /// </summary>
    private GameObject charaSelectObject = null;

    /// <summary>
    /// Gets or sets the owner.
    /// </summary>
    /// <value>The owner.</value>
    public UI_Portal Owner { get; set; }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Start only seeds the timer; Open resets it again for each new room session.
        lobbyLifeTime = 0.0f;

        // エモーション設定コールバック
        this.emotionMenu.EmotionCallBack = (emotionType) =>
        {
            // Forwards the chosen emotion to OnEmotion, which broadcasts it as a client action
            // packet.
            OnEmotion(emotionType);
        };

        // エモーション自動クローズ無効
        this.emotionMenu.isAutoClose = false;

        // スロットの初期化
        foreach (var slot in this.slotObjects)
        {
            // Each slot gets back-references to this menu and the portal. Owner is read at this
            // moment, so assigning it later does not reach the slots.
            slot.Owner = this;
            // Copies the current Owner value; the slot is not updated if Owner changes afterwards.
            slot.Portal = Owner;
        }
    }

    /// <summary>
    /// Openこれシーンの初期化処理
    /// </summary>
    public void Open()
    {
        // These flags carry over from any earlier session, so they are cleared before anything
        // else can read them.
        this.bStartWait = false;
        // While bCalcelWait is true, Update stops calling UpdateUIInfo, so this must be false for
        // the buttons to track room state.
        this.bCalcelWait = false;
        // Close cancels the room over the network unless this is true, and only the START branch
        // in Update sets it.
        this.bPositiveClose = false;
        // Clearing this allows one refresh-error dialog to be shown again.
        this.bShowRefreshRoomCallbackDialog = false;
        // UpdateUIInfo compares this timer with GUEST_WATING_TIME_LIMIT (2 * 60 = 120 seconds) to
        // decide whether guest readiness still gates the start.
        this.lobbyLifeTime = 0.0f;

        // ボタンを押せるように
        this.decideButton.collider.enabled = (this.decideButton.isEnabled = true);
        this.cancelButton.collider.enabled = (this.cancelButton.isEnabled = true);

        // プレイヤー部分表示
        leavingLabel.gameObject.SetActive(true);
        // The leaving label is shown and the quit label hidden here; UpdateUIInfo later flips both
        // on the client side according to WAIT status.
        quitLabel.gameObject.SetActive(false);

        // The sweep object is shown here, and UpdateUIInfo hides it again whenever the decide
        // button is inactive.
        buttonSweep.SetActive(true);

        // キャラ と 武器ボタン
        changeCharacterButton.collider.enabled = (changeCharacterButton.isEnabled = true);
        changeWeaponButton.collider.enabled = (changeWeaponButton.isEnabled = true);

        // Any invite menu left open from an earlier session is closed.
        this.inviteMenu.Close();

        // タイトル部分表示設定
        this.titleLabel.text = Owner.SelectQuest.name;
        // The party number comes from the lobby CoopManager currently holds, so the room must
        // already be joined when Open is called.
        this.partyNumberLabel.text = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;

        // プレイヤー部分No設定
        for (int i=0; i < 4; i++)
        {
            // The fixed bound of 4 requires slotObjects to hold at least four entries, or indexing
            // throws.
            slotObjects[i].Open();
            // Every slot starts empty; RefreshRoomInfo then fills the occupied ones from SlotList.
            slotObjects[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
        }

        // Slots are filled first so that UpdateUIInfo, which re-setups the local client's slot,
        // works on populated slots.
        RefreshRoomInfo();
        // Sets the initial button state, so the buttons do not stay in the all-enabled state set
        // above until the first Update.
        UpdateUIInfo();

        // クライアント側の状態をホストに送信
        SendClientStatus();

        // メニュー表示
        Owner.m_RoomInfo.AnimateFromBackWard(() => {});

        // 部屋情報更新開始
        StartRefreshRoomInfo();

        // ホスト、クライアントの表示分け
        hostDecideLabel.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
        // Exactly one of the two decide labels is visible, chosen by whether the local player owns
        // the room.
        clientDecideLabel.gameObject.SetActive(!Singleton<CoopManager>.I.IsRoomOwner());

        // BGM再生
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Song_Portal, true, null);
    }

    /// <summary>
    /// 部屋情報更新開始
    /// </summary>
    private void StartRefreshRoomInfo()
    {
        // 部屋の情報を更新
        Singleton<CoopManager>.I.StartRefreshRoomInfo((error) =>
        {
            // Only three error values are handled. Any other error leaves the screen unchanged and
            // waits for the next refresh.
            switch (error)
            {
                // On success, the slot visuals are rebuilt from the freshly updated SlotList.
                case App.Network.Error.None:
                    RefreshRoomInfo();
                    break;

                // 部屋が解散された
                case App.Network.Error.ERR_COOP_CANCEL_ALREADY:
                    // ダイアログ表示
                    if (this.bShowRefreshRoomCallbackDialog == false)
                    {
                        // The flag stops repeated refresh errors from stacking dialogs. It is
                        // cleared only after LeaveRoom completes.
                        this.bShowRefreshRoomCallbackDialog = true;
                        // After the OK press, the room is left through CoopManager.LeaveRoom, and
                        // the menu is only dismissed inside its completion callback.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "ホストによってパーティーが解散されました。", (ret) =>
                        {
                            // 正常に部屋を抜ける
                            Singleton<CoopManager>.I.LeaveRoom(() =>
                            {
                                // Cleared before LeaveRoomMenu runs, so a later session can show a
                                // dialog again.
                                this.bShowRefreshRoomCallbackDialog = false;
                                // 部屋から抜けるときの処理
                                LeaveRoomMenu();

                            });
                        });
                    }
                    // Other error values fall through the switch without any action.
                    break;

                // 部屋が存在してない
                case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
                    // ダイアログ表示
                    if (this.bShowRefreshRoomCallbackDialog == false)
                    {
                        // Same single-dialog guard as the disband case.
                        this.bShowRefreshRoomCallbackDialog = true;
                        // Unlike the disband case, no LeaveRoom call is made here; the OK press
                        // goes straight to LeaveRoomMenu.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "接続が切断されました。", (ret) =>
                        {
                            // The flag is reset directly in the dialog callback because there is
                            // no network step to wait for.
                            this.bShowRefreshRoomCallbackDialog = false;
                            // 部屋から抜けるときの処理
                            LeaveRoomMenu();
                        });
                    }
                    // Ends the not-found case; the final 0f argument is passed through to
                    // StartRefreshRoomInfo unchanged.
                    break;
            }
        }, 0f);
    }

    /// <summary>
    /// 部屋情報更新停止
    /// </summary>
    private void StopRefreshRoomInfo()
    {
        // Used by Close, StartInGame and ScreenOut, so the refresh callback cannot act while the
        // room is hidden or being left.
        Singleton<CoopManager>.I.StopRefreshRoomInfo();
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close()
    {
        // 部屋情報更新停止
        StopRefreshRoomInfo();

        // 武器編集画面のクローズ
        if (null != this.weaponEditObject)
        {
            // An editor opened by OnButtonEquip or OnButtonCharaChange is still alive if Close
            // runs before its close callback, so it is destroyed here.
            Destroy(this.weaponEditObject);
            this.weaponEditObject = null;
        }
        
        // キャラクター編集画面のクローズ
        if (null != this.charaSelectObject)
        {
            // The field is nulled so a later Close or editor callback does not act on a destroyed
            // object.
            Destroy(this.charaSelectObject);
            this.charaSelectObject = null;
        }

        // As in Open, the loop assumes at least four slots.
        for (int i = 0; i < 4; i++)
        {
            // Each slot is closed before the network cancel below.
            this.slotObjects[i].Close();
        }

        // 正常に部屋から抜けていない場合は、ネットワーク通信で抜ける
        if (!this.bPositiveClose)
        {
            // Reached whenever the room was not left by starting the game. A false result sends
            // the player to the fatal scene.
            Singleton<CoopManager>.I.CancelRoom((ret) => 
            {
                if (!ret)
                {
                    // The cancel failing leaves no way to recover on this screen.
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            });
        }
    }

    /// <summary>
    /// スロットのインデックスを取得
    /// </summary>
    /// <returns>The slot index.</returns>
    /// <param name="obj">Object.</param>
    public int getSlotIndex(UI_PortalPlayer obj)
    {
        // Returns -1 when obj is not one of this menu's slots.
        return System.Array.IndexOf(this.slotObjects, obj);
    }

    /// <summary>
    /// Shows the invite menu.
    /// </summary>
    public void ShowInviteMenu(Action<UI_PortalInviteMenu.InviteType> onComplete)
    {
        // onComplete receives the invite type picked in the invite menu.
        this.inviteMenu.Open(onComplete);
    }
    // Update is called once per frame
    void Update() 
    {
        // Outside co-op, nothing runs, including the lifetime timer.
        if (!Singleton<CoopManager>.I.IsCoop) { return; }

        // Local client info can be missing during connection changes; in that case the frame is
        // skipped and lobbyLifeTime does not advance.
        var myClientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();

        // Skipping here also pauses the lifetime timer.
        if (myClientInfo == null) { return; }

        // クライアントの状態がスタートになったので、クエストのゲーム開始の合図
        // これは、ホスト、クライアントともに
        if (myClientInfo.status == CoopManager.ClientStatus.START)
        {
            // Setting this first means Close will not send CancelRoom once the game is starting.
            this.bPositiveClose = true;
            // Runs on every frame while status stays START, but the bStartWait guard inside
            // StartInGame makes only the first call take effect.
            StartInGame(Singleton<CoopManager>.I.QuestData);
        }
        // 部屋No押下、キャンセルボタン押下時は画面が変わってしまうので
        else if (!this.bCalcelWait)
        {
            // Skipped once LeaveRoomMenu has run, so its disabled buttons are not switched back on
            // during the exit animation.
            UpdateUIInfo();
        }

        // 部屋が存在してる時間を計算
        lobbyLifeTime += Time.deltaTime;
    }

    /// <summary>
    /// Uis the info.
    /// </summary>
    private void UpdateUIInfo()
    {
        // 自分がオーナーのときは、ゲストの状態をチェックして、決定ボタンを活性化を切り替えます。
        if (Singleton<CoopManager>.I.IsRoomOwner())
        {
            // okToStart starts true and is cleared by any applied slot that is not yet READY while
            // within the waiting limit.
            bool okToStart = true;
            // Counts every slot with APPLIED status; other statuses are ignored.
            int appliedCount = 0;

            // 参加者の状態をチェック
            foreach (var info in Singleton<CoopManager>.I.SlotList)
            {
                // オーナー以外の状態をチェック
                if (info.status == RoomModel.SlotInfo.Status.APPLIED)
                {
                    // Counted even after the waiting limit, because the later count check still
                    // needs at least two applied slots.
                    appliedCount++;

                    // Readiness only gates the start for the first 120 seconds. Example: with
                    // three applied slots and one guest still in WAIT at 30 seconds, the button
                    // stays off; at 121 seconds the check is skipped and the button turns on.
                    if (lobbyLifeTime < GUEST_WATING_TIME_LIMIT)
                    {
                        if (info.clientInfo.status != CoopManager.ClientStatus.READY)
                        {
                            // A single unready slot is enough to block the start, so the scan
                            // stops early.
                            okToStart = false;
                            // The break also stops appliedCount, which is safe because okToStart
                            // is already false.
                            break;
                        }
                    }
                }
            }

            // オーナー自身 or オーナーだけ参加の場合はスタートできないようにする
            okToStart &= (appliedCount > 1);

            // 決定ボタンの活性非活性
            decideButton.collider.enabled = (decideButton.isEnabled = okToStart);
            // The sweep effect follows the decide button's state.
            buttonSweep.SetActive(okToStart);
        }
        // クライアントの場合は、自分のプレイヤー番号に対応する部分を「遷移中」にして、決定ボタンを押せないようにします。
        // そうじゃない場合は、決定ボタンを押せるようにします。
        else
        {
            // Clients re-read their own info each frame because remote packets or
            // OnButtonDecide/OnButtonCancel may have changed its status.
            var myClientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
            // Only WAIT makes the client controls active. READY and any other status disable them,
            // and so does missing info.
            bool isActive = myClientInfo != null && CoopManager.ClientStatus.WAIT == myClientInfo.status;

            // 決定ボタンの活性非活性
            decideButton.collider.enabled = (decideButton.isEnabled = isActive);
            buttonSweep.SetActive(isActive);

            // キャラ、武器ボタンの活性非活性
            changeCharacterButton.collider.enabled = (changeCharacterButton.isEnabled = isActive);
			// The character and weapon buttons are disabled once a client has declared itself
			// ready, so its loadout cannot change after confirming.
			changeWeaponButton.collider.enabled = (changeWeaponButton.isEnabled = isActive);

            // プレイヤー部分表示
            leavingLabel.gameObject.SetActive(isActive);
            // The leaving and quit labels are always opposite: leaving while in WAIT, quit
            // otherwise.
            quitLabel.gameObject.SetActive(!isActive);

            // プレイヤー部分表示も合わせて更新
            if (myClientInfo != null)
            {
                // slotIndex is used directly as an index into slotObjects, so it must fall within
                // the array.
                var slot = slotObjects[myClientInfo.slotIndex];
                // Keeps the slot's current style and only replaces the client info, so the local
                // slot reflects its new status.
                slot.Setup(slot.StyleType, myClientInfo);
            }
        }
    }

    /// <summary>
    /// ゲーム開始
    /// </summary>
    /// <param name="data">Quest.</param>
    private void StartInGame(QuestGenerateModel.Param data)
    {
        // 二重処理対策
        if (this.bStartWait) { return; }
        // Set before any work, so repeated calls from Update return at the guard above.
        this.bStartWait = true;

        // Stops the refresh so a late error callback cannot open a dialog or call LeaveRoomMenu
        // during the scene change.
        StopRefreshRoomInfo();

        // ボタンを押せないように
        decideButton.collider.enabled = (decideButton.isEnabled = false);
        cancelButton.collider.enabled = (cancelButton.isEnabled = false);
        // Decide and cancel are locked so neither can fire while the scene changes.
        buttonSweep.SetActive(false);

        // The quest parameters are stored globally before the scene change so they are available
        // after it.
        Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = data;
        // Requests the switch to the in-game scene.
        Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
    }

    /// <summary>
    /// Raises the button decide event.
    /// </summary>
    private void OnButtonDecide()
    {
        // ホストはゲーム開始
        if (Singleton<CoopManager>.I.IsRoomOwner())
        {
            // The request is built from the current lobby id and the co-op quest token.
            QuestGenerateModel.RequestCoop sendData = new QuestGenerateModel.RequestCoop();
            sendData.id = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
            sendData.questToken = Singleton<CoopManager>.I.CoopQuestToken;

            // On success, clients learn of the start through the MatchStart broadcast, and each
            // side reaches START status, which Update detects.
            Singleton<CoopManager>.I.StartMatch(sendData, (ret) =>
            {
                if (ret)
                {
                    // If the socket is not connected, no start signal is broadcast, even though
                    // StartMatch succeeded.
                    if (Singleton<KtbWebSocket>.I.IsConnected())
                    {
                        // クライアントにもゲーム開始の合図を送る
                        var sendData2 = new Coop_Model_MatchStart();
                        // The boolean flags differ from OnEmotion's call (true, true); they are
                        // passed to CoopManager as given.
                        Singleton<CoopManager>.I.SendRoomPacketBroadcast(sendData2, true, false);
                    }
                }
                else
                {
                    // A failed match start sends the player back to the portal scene, not the
                    // fatal scene.
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
                }
            });
        }
        // クライアントは決定完了ステータスに変更
        else
        {
            // Marks the local client READY, then refreshes the buttons at once, which disables
            // decide, character and weapon.
            var clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
            // The local state changes before the host is told, so the UI responds without waiting
            // for the network.
            clientInfo.status = CoopManager.ClientStatus.READY;
            // Without this call, the buttons would stay active until the next Update.
            UpdateUIInfo();

            // クライアント側の状態をホストに送信
            SendClientStatus();
        }
    }

    /// <summary>
    /// Raises the button cancel event.
    /// </summary>
    private void OnButtonCancel()
    {   
        // Reads isOwner and status from this value, so it must be non-null when the button is
        // pressed.
        var myClientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();

		// 部屋の人数は多いけど、自分は決定完了ステータスだった場合
		if (!myClientInfo.isOwner && myClientInfo.status == CoopManager.ClientStatus.READY)
		{
			// A ready guest's cancel only returns it to WAIT, without leaving the room; a second
			// press then leaves.
			myClientInfo.status = CoopManager.ClientStatus.WAIT;
			// Turns the client controls back on.
			UpdateUIInfo();

			// クライアント側の状態をホストに送信
			SendClientStatus();
		}
		else
		{
            // Hosts, and guests still in WAIT, leave the room.
            LeaveRoomMenu();
        }
    }

    /// <summary>
    /// Shared exit path for the cancel button and both refresh-error dialogs. It locks the screen
    /// and plays the counter's exit animation, then returns to the co-op top.
    /// </summary>
    private void LeaveRoomMenu()
    {
        // Stops Update from calling UpdateUIInfo, which would otherwise re-enable the buttons
        // disabled below.
        this.bCalcelWait = true;

        // ボタンを押せないように
        decideButton.collider.enabled = (decideButton.isEnabled = false);
        // Every control is disabled so nothing can be pressed during the exit animation.
        cancelButton.collider.enabled = (cancelButton.isEnabled = false);
        buttonSweep.SetActive(false);

        // キャラ と 武器ボタン
        changeCharacterButton.collider.enabled = (changeCharacterButton.isEnabled = false);
        // The character and weapon buttons are included so no editor can open while leaving.
        changeWeaponButton.collider.enabled = (changeWeaponButton.isEnabled = false);

        // メニュー非表示
        UI_PortalCounter.Anim taraAnim = UI_PortalCounter.Anim.Normal_Out;
        // A different exit animation is used when an event mission is selected and no regular
        // mission is.
        if(Owner.SelectEventMission != null && Owner.SelectMission == null)
        {
            // The exit animation is chosen by the same rule as UI_PortalQuestMenu.OnButtonCancel.
            taraAnim = UI_PortalCounter.Anim.Take_0012;
        }

        // OnSelectCoopTop runs only in the completion callback, after the animation has finished.
        Owner.PortalCount.Play(taraAnim, Owner.OnFadeOutBlackBG, () =>
        {
            // Returns the portal to the co-op top screen.
            Owner.OnSelectCoopTop();      
        });

    }

    /// <summary>
    /// Refreshs the info.
    /// </summary>
    private void RefreshRoomInfo()
    {
        // プレイヤー部分No設定
        for (int i=0; i < 4; i++)
        {
            // SlotList is indexed in step with slotObjects and must hold at least four entries.
            var status = Singleton<CoopManager>.I.SlotList[i].status;
            // Only WAITING and APPLIED change the slot. Any other status leaves the slot as it was
            // last set up.
            switch (status)
            {
                // An open seat is shown as a public slot with no client.
                case RoomModel.SlotInfo.Status.WAITING:
                    // Passing null clears any player shown before.
                    slotObjects[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
                    break;

                // An occupied seat is shown in the Join style with that seat's client info.
                case RoomModel.SlotInfo.Status.APPLIED:
                    var client = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                    // Uses the Join style with the seat's client info.
                    slotObjects[i].Setup(UI_PortalPlayer.Style.Join, client);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Raises the button player1 event.
    /// </summary>
    private void OnButtonPlayer1()
    {
    }

    /// <summary>
    /// Raises the button player2 event.
    /// </summary>
    private void OnButtonPlayer2()
    {
    }

    /// <summary>
    /// Raises the button player3 event.
    /// </summary>
    private void OnButtonPlayer3()
    {
    }
    
    /// <summary>
    /// Raises the button player4 event.
    /// </summary>
    private void OnButtonPlayer4()
    {
    }

    /// <summary>
    /// Raises the emotion event.
    /// </summary>
    /// <param name="emotionType">Emotion type.</param>
    private void OnEmotion(Refer.EmotionType emotionType)
    {
        // エモーションパケットを作成して、自分以外に配信
        var data = new Coop_Model_ClientAction();
        // The enum value is cast to int and sent as the action id, so receivers must map it back
        // the same way.
        data.actionId = (int)emotionType;
        // Broadcast through the same room packet channel as the client status.
        Singleton<CoopManager>.I.SendRoomPacketBroadcast(data, true, true);
    }

    /// <summary>
    /// Raises the button equip event.
    /// </summary>
    private void OnButtonEquip()
    {
        // Without local client info there is no card or equipment to edit, so nothing opens.
        var clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        // The room stays visible and refreshing in this case.
        if (clientInfo == null) { return; }

        // Hides the room and stops the refresh before the editor appears. ScreenIn reverses both
        // when the editor closes.
        this.ScreenOut();

        // The editor is kept in weaponEditObject so Close can destroy it if the room shuts first.
        this.weaponEditObject = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListEq")) as GameObject;
        // Parented under the UI camera, not this menu, so it stays visible while this object is
        // deactivated.
        this.weaponEditObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        // Scale and position are reset after reparenting so the prefab sits at the camera's
        // origin.
        this.weaponEditObject.transform.localScale = Vector3.one;
        // Positioned at the camera's origin.
        this.weaponEditObject.transform.localPosition = Vector3.zero;
        // The editor component is read from the prefab instance.
        var uiWeaponEditList = this.weaponEditObject.GetComponent<UI_WeaponEditList>();

        // The list opens in equipment mode.
        uiWeaponEditList.mMode = UI_WeaponEditList.MODE.EQUIPMENT;

        // 指定された職業のが先
        var stockList = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.WeaponType == clientInfo.card.WeaponType);
        // Only stock weapons whose type matches the current card's weapon type are offered.
        var weaponList = stockList.ToList();

        // デフォルトの
        var defaultWeaponList = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons.Where(w => w.WeaponType == clientInfo.card.WeaponType);

        // Only the first matching default weapon is used.
        var defaultWeapon = defaultWeaponList.FirstOrDefault();
        // Lists up to one default weapon at the front. Example: stock swords A and B with default
        // sword D give D, A, B; with no matching default the list is A, B.
        if (defaultWeapon != null)
        {
            // Inserting at index 0 puts the default ahead of every stock weapon.
            weaponList.Insert(0, defaultWeapon);
        }
        
        // Collects units from every deck, and the editor receives them as the second list.
        var equipments = new List<UnitModel.Param>();
        // Each deck is walked in turn.
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach((deck) =>
        {
            // Units whose uwId is the string "0" are left out.
            var leftOvers = deck.units.Where(u => u.uwId != "0");
            // Units from all decks are concatenated in deck order.
            equipments.AddRange(leftOvers);
        });

        // The editor receives the weapon list, the deck units and the current unit.
        uiWeaponEditList.Open(weaponList, equipments, clientInfo.UnitParam);
        // The callback receives the chosen weapon, or null; null counts as no change.
        uiWeaponEditList.m_OnClose = new System.Action<WeaponModel.Param>((weapon) => 
        {
            // The editor is destroyed before any network work so it cannot be used again.
            Destroy(this.weaponEditObject);
            // Nulled so Close does not destroy it a second time.
            this.weaponEditObject = null;

            // 開いた武器編集画面でユーザーが武器を変更したとき
            var hasChanged = false;
            // No weapon means nothing changed, so the room is shown again at once.
            if(weapon != null)
            {
                // A change is detected by comparing weapon ids with the unit's current weapon.
                hasChanged = (clientInfo.UnitParam.Weapon.weaponId != weapon.weaponId);
            }

            // Only a real change triggers server calls.
            if(hasChanged)
			{
                // 装備を変更する流れ
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

                // パラメータ設定
                DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
                // The equipment id comes from the local client and the weapon id from the chosen
                // weapon.
                sendParam.ueid = clientInfo.equipment.eid;
                // The chosen weapon's uwId is sent.
                sendParam.uwid = weapon.uwId;

                // After the equipment request succeeds, the room info is synced, and only then is
                // the room shown again.
                RequestWeaponUpdate(sendParam, () => 
                {             
                    // Serer通信をした場合は、ホスト側ネットワークテーブルへ同期かける
                    Singleton<CoopManager>.I.UpdateRoomInfo((updateRet) =>
                    {
                        // Cleared before branching, so it is off on both success and failure.
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        // データを通信で更新
                        if (updateRet)
                        {
                            // ScreenIn also restarts the room refresh stopped by ScreenOut.
                            ScreenIn();
						}
                        // 部屋の更新失敗
                        else
                        {
                            // A failed room sync leaves the game in the fatal scene.
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
				});
            }
            else
            {
                // Unchanged weapon: the room is shown again without any network calls.
                ScreenIn();
            }
        });
    }

    /// <summary>
    /// 武器装備変更のリクエストを投げる
    /// </summary>
    /// <param name="sendParam">Send param.</param>
    /// <param name="onComplete">On complete.</param>
    private void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, Action onComplete)
    {
        // The collider stays set until success, or until the player declines a retry.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        // The final empty-string argument is passed through to the request unchanged.
        Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(DeckUpdateEquipmentModel.URL, sendParam,
            (DeckUpdateEquipmentModel ret) =>
            {
                // The error is checked before ret.result is read.
                var error = ret.Error;
                // Any error opens a retry prompt instead of continuing.
                if (error != App.Network.Error.None)
                {
                    // Yes repeats the same request with the same parameters and callback, so it
                    // can run any number of times.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s => 
                    {
                        // Only Yes retries; every other result ends in the fatal scene.
                        if (s == Dialog.Result.Yes)
                        {
                            // やり直し
                            RequestWeaponUpdate(sendParam, onComplete);
                        }
                        else
                        {
                            // Cleared before leaving, since the request is being abandoned.
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            // Declining the retry sends the player to the fatal scene.
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    // Stops the success path from running after an error.
                    return;
                }

                // Cleared before onComplete, which may set it again for its own requests.
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                // データを更新
                Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                // The player's decks are replaced with the server's copy, then refreshed.
                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                // onComplete may be null; the deck update still applies.
                if (onComplete != null)
				{
					// Reached only on success.
					onComplete();
				}
			},
            string.Empty);
    }

    /// <summary>
    /// Raises the button chara change event.
    /// </summary>
    private void OnButtonCharaChange()
    {
        // Same guard as OnButtonEquip: nothing opens without local client info.
        var clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        // The room stays visible in this case.
        if (clientInfo == null) { return; }

        // Hides the room and stops the refresh while the character list is shown.
        this.ScreenOut();

        // Held in charaSelectObject so Close can destroy it.
        this.charaSelectObject = Instantiate(Resources.Load("UI/Prefabs/UI_UnitCoopList")) as GameObject;
        // Parented under the UI camera so it stays visible while this menu is inactive.
        this.charaSelectObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        // Scale and position are reset after reparenting.
        this.charaSelectObject.transform.localScale = Vector3.one;
        // Positioned at the camera's origin.
        this.charaSelectObject.transform.localPosition = Vector3.zero;
        // The list component is read from the prefab instance.
        var uiUnitCoopList = this.charaSelectObject.GetComponent<UI_UnitCoopList>();

        // The callback receives the chosen unit, or null, which counts as no change.
        uiUnitCoopList.Open(clientInfo.UnitParam, (unit) => 
        {
            // The list is destroyed before any network work.
            Destroy(this.charaSelectObject);
            // Nulled so Close does not destroy it again.
            this.charaSelectObject = null;

            // 開いたキャラクター編集画面で、ユーザーがユニットを変更したとき
            var hasChanged = false;
            // A null unit skips the comparison below.
            if(unit != null)
            {
                // The equipment id is stored as a string and parsed to ulong for comparison;
                // parsing throws if it is not numeric.
                hasChanged = (ulong.Parse(clientInfo.equipment.eid) != unit.UeId);
            }
            
            // Only a real change triggers server calls.
            if(hasChanged)
			{
                // キャラクター編集画面で、ユニットを変更した場合、
                // 次はデッキのデータを更新する通信をします。
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                // Two requests run in sequence: the deck update, then the room sync. Each failure
                // goes to the fatal scene.
                Singleton<CoopManager>.I.UpdateDeck(unit.UeId, (deckRet) => 
                {
                    // Cleared before the outcome is checked.
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // データの更新に成功
                    if (deckRet)
                    {
                        // Serer通信をした場合は、スロットにユニットを設定する
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                        // The collider is set again for the second request.
                        Singleton<CoopManager>.I.UpdateRoomInfo((updateRet) =>
                        {
                            // Cleared before the outcome is checked.
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            // データを通信で更新
                            if (updateRet)
                            {
                                // ScreenIn also restarts the room refresh.
                                ScreenIn();
                            }
                            // 部屋の更新失敗
                            else
                            {
                                // A failed room sync ends in the fatal scene.
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    // データの更新に失敗
                    else
                    {
                        // A failed deck update ends in the fatal scene.
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
			}
			else
			{
                // Unchanged unit: the room is shown again without any network calls.
                ScreenIn();
            }
        });
    }
    
    /// <summary>
    /// Screens the out.
    /// </summary>
    private void ScreenOut()
    {
        // 部屋情報更新停止
        StopRefreshRoomInfo();

        // 陣営用プレイヤーアイコンを閉じる
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0f);        
        // メニューを閉じる
        this.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Screens the in.
    /// </summary>
    private void ScreenIn()
    {
        // メニューを開く
        this.gameObject.SetActive(true);
        // 陣営用プレイヤーアイコンを開く
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0f);

        // 部屋情報更新開始
        StartRefreshRoomInfo();

        // 情報の更新
        for(int i=0; i<this.slotObjects.Length; i++)
        {
            // Iterates over slotObjects.Length, not 4, and indexes SlotList with the same i, so
            // SlotList must be at least as long.
            var slot = this.slotObjects[i];
            // SlotList holds the room's current data for each slot.
            var data = Singleton<CoopManager>.I.SlotList[i];
            // The slot keeps its existing style and only receives the latest client info; clients
            // that left during editing are not restyled here.
            var client = data.clientInfo;
            // Re-setup each slot with its current style and the latest client info.
            slot.Setup(slot.StyleType, client);
            // Only seats with a lobby player get their idle motion replayed.
            if (data.lobbyPlayer != null)
            {
                // Plays the idle motion again on return.
                data.lobbyPlayer.PlayMotionIdle();
            }
        }
    }

    /// <summary>
    /// Sends the client status.
    /// </summary>
    private void SendClientStatus()
    {
        // クライアント側の状態をホストに送信
        var sendData = new Coop_Model_ClientStatus();
        // Reads the local client info without a null check, so it must exist when this is called.
        // The status enum is sent as an int.
        sendData.status = (int)Singleton<CoopManager>.I.GetLocalClientInfo().status;
        // Called from Open, OnButtonDecide and OnButtonCancel, each time after the local status is
        // set.
        Singleton<CoopManager>.I.SendRoomPacketBroadcast(sendData, true, false);
    }
}
