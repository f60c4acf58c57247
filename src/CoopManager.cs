/*
 * Runs co-op rooms and routes their network traffic: rooms are created, joined, cancelled and
 * refreshed through HTTP requests, and a web socket carries packets between members. A delegate
 * registered in Awake queues each received packet in the PacketReceiver, and Update drains that
 * queue every frame. Room-level packets go to this manager, state packets go to the StageManager
 * state context, and all others go to the addressed StageObject; a packet is removed only when its
 * handler reports it consumed. Room state is the server snapshot in RoomInfo plus slotList, which
 * UpdateClientInfo rebuilds from it. The local identity is found through RoomInfo, so most lookups
 * return null or empty until a room exists. The usual order is CreateRoom or JoinRoom, then
 * connect, then a join ack that sets LOBBY, then StartMatch, which sets MATCH; leaving ends in
 * Clear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;
using System.Linq;

public class CoopManager : Singleton<CoopManager>
{
	/// <summary>
	/// NowStatus is reset to NONE when create, join or cancel begins, set to LOBBY after a positive
	/// join ack, and set to MATCH after a successful match start.
	/// </summary>
	public enum RoomStatus
	{
		NONE = 0,
		LOBBY,
		MATCH,
	}

	/// <summary>
	/// The declaration order is relied on: IsInLobby and IsInGame compare against START, and
	/// ProcessInGameRoomLeavePacket treats CLEAR and later as finished. New values must keep these
	/// comparisons correct; for example SETTING_MAP sorts after START, so a client in that status
	/// counts as in game.
	/// </summary>
	public enum ClientStatus
	{
		NONE = 0,
		WAIT,					// 受付した時点.通常受付時はWAIT, 参加できない(部屋がいっぱい・解散etc)場合はLEAVE
		READY,
		START,					// ※マッチング開始アクションによって発行
		SETTING_MONSTER,		// モンスター生成開始
		SETTING_MAP,			// マップ生成開始
		SETTING_OBJECT,			// オブジェクト生成開始
		SETTING_FIELD,			// フィールド生成完了
		SETTING_PLAYER,			// キャラクター生成完了
		SYNC_COMPLETE,			// 同期完了
		PLAY_INGAME,			// ゲーム中
		CLEAR,					// ゲームクリア
		LEAVE,					// 退室
	}

	/// <summary>
	/// One seat in the room; a null clientInfo marks the seat as empty. UpdateClientInfo carries
	/// lobbyPlayer over from the previous SlotInfo when it rebuilds an occupied seat.
	/// </summary>
	public class SlotInfo
	{
		public RoomModel.SlotInfo.Status	status;
		public ClientInfo	clientInfo;
		public Player		lobbyPlayer;
	}

	/// <summary>
	/// Per-member record keyed by accessId, which is the member's server token. CLIENT_STATE
	/// packets update status, CLIENT_INFO packets update message, and continue handling updates
	/// continueCount.
	/// </summary>
	public class ClientInfo
	{
		public string	accessId = string.Empty;
		public ClientStatus status;
		public bool  isOwner;
		public int   userId;
		public string userName;
		public int	slotIndex;
		public string message = string.Empty;
		public int level;
		public string bpName;
		public RoomModel.Equipment equipment;
		public int continueCount;
		public CardModel.Param card;
		public WeaponModel.Param weapon;

		/// <summary>
		/// Builds a new param on every call from the equipment ids plus card and weapon; equipment
		/// must already be set, which UpdateClientInfo does on every refresh of an occupied slot.
		/// </summary>
		public UnitModel.Param UnitParam
		{
			get
			{
				UnitModel.Param uParam = new UnitModel.Param()
				{
					ueId  = this.equipment.eid,
					ucId  = this.equipment.ucid,
					uwId  = this.equipment.uwid,
				};
				uParam.Card   = this.card;
				uParam.Weapon = this.weapon;
				return uParam;
			}
		}
	}

	/// <summary>
	/// Gates SendRoomPacketTo, SendRoomPacketBroadcast and the auto-refresh loop; it is set true
	/// once room create or join succeeds and false by Clear.
	/// </summary>
	[SerializeField]
	private bool m_IsCoop;
	[SerializeField]
	private PacketReceiver m_PacketReceiver;
	public	PacketReceiver	PacketReceiver
	{
		get
		{
			// Adds the component on first access when none is assigned, so the queue always exists
			// on this GameObject.
			if (m_PacketReceiver == null)
			{
				m_PacketReceiver = gameObject.AddComponent<PacketReceiver>();
			}
			
			return m_PacketReceiver;
		}
	}

	/// <summary>
	/// Closes the socket first, then passes a loopback leave for the local client straight to a
	/// handler without queueing it. Once the socket is closed IsRoomOwner returns true, so
	/// GetOwnerAccessId equals the local id. The lobby handler therefore reports
	/// ERR_COOP_CANCEL_ALREADY, and the in-game handler switches to single play.
	/// </summary>
	private IEnumerator OnApplicationPause(bool isPause)
	{
		if (isPause)
		{
			yield return StartCoroutine(
				RequestCoroutineStopMatch( 
				() => 
				{
					var model = CreateLoopBackRoomLeavePacket( GetLocalAccessId() );
					if ( IsInLobby() )
					{
						ProcessRoomRoomLeavePacket( model );                   
					}
					else if ( IsInGame() )
					{
						ProcessInGameRoomLeavePacket( model );
					}
				}
	            ) 
	        );
		}
	}

	/// <summary>
	/// The handlers are registered once per instance; a second RegisterPacketRecieveAction call
	/// would add second subscriptions, and each packet would then be queued twice.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		RegisterPacketRecieveAction();
	}

	// 受信パケットをハンドリングするデリゲートを登録
	public void RegisterPacketRecieveAction()
	{
		Singleton<ValnetixWebSocket>.I.ReceivePacketAction += (model) =>
		{
            // Packets addressed to -1 and heartbeats are dropped here; every other packet is only
            // queued, and it is handled later in Update.
            if (model.dest_object_id == -1)
            {
                return ;
            }
            if (model.packet_type == PACKET_TYPE.HEARTBEAT)
            {
                return ;
            }
    
			this.PacketReceiver.Set(model);
		};

		// Heartbeat停止時
		Singleton<ValnetixWebSocket>.I.HeartbeatDisconnected += (sender, e) =>
		{
			// A lost heartbeat becomes a leave packet for the local client, pushed through the
			// same receive delegate so it is queued and handled like a leave sent by the server.
			var model = CreateLoopBackRoomLeavePacket( GetLocalAccessId() );
			Singleton<ValnetixWebSocket>.I.ReceivePacketAction(model);                                
		};
	}

	//	追加クライアントのパケットを受け取ったらリフレッシュ
	private bool CoopManagerIsNewCommerPacket( Coop_Model_Base model )
	{
		// Returns true when the sender has no ClientInfo, meaning slotList is stale. Only one
		// refresh runs at a time, guarded by bRefreshRoomInfoOnce, which the callback clears
		// whatever the error. Packets from the fixed literal sender id are not treated as
		// newcomers.
		var id = model.from_user_id;
		
		if ( GetClientInfo(id) == null )
		{
			if ( id != "                                " )
			{
				if ( !this.bRefreshRoomInfoOnce )
				{
					this.bRefreshRoomInfoOnce = true;
					RefreshRoomInfoOnce( (error)=>{this.bRefreshRoomInfoOnce=false;} );
				}

				return true;
			}
		}
		return false;
	}
	

	/// <summary>
	/// Returns true when the packet is consumed and can be deleted. A false return leaves the
	/// packet queued, and it is retried on the next frame.
	/// </summary>
	private bool CoopManagerPacketProcess( Coop_Model_Base model )
	{
		//	追加クライアントのパケットを受け取ったらリフレッシュ
		if ( CoopManagerIsNewCommerPacket(model) )
		{
			// The newcomer's packet stays queued until the refresh has added the sender to
			// slotList.
			return false;
		}
		
		bool del = false;
		switch (model.packet_type)
		{
			case PACKET_TYPE.CLIENT_STATE:
			{
				var packet = model as Coop_Model_ClientStatus;
				del = ProcessRoomClientStatePacket(packet);
			}
				break;
			case PACKET_TYPE.CLIENT_INFO:
			{
				var packet = model as Coop_Model_ClientInfo;
				del = ProcessRoomClientInfoPacket(packet);
			}
				break;
			case PACKET_TYPE.CLIENT_ACTION:
			{
				var packet = model as Coop_Model_ClientAction;
				del = ProcessRoomClientActionPacket(packet);
			}
				break;
			// ROOM_JOIN leaves del false, so such a packet stays in the queue.
			case PACKET_TYPE.ROOM_JOIN:
				break;
			case PACKET_TYPE.MATCH_START:
			{
				var packet = model as Coop_Model_MatchStart;
                // The match request is built from this client's own lobby id and quest token, not
                // from data in the packet.
                var requestData = new QuestGenerateModel.RequestCoop();
                requestData.id = RoomInfo.userLobby.id;
                requestData.questToken = CoopQuestToken;
				del = ProcessRoomMatchStartPacket(requestData, packet);
			}
				break;
			case PACKET_TYPE.ROOM_LEAVE:
			{
				var disconnectModel = model as Coop_Model_RoomLeave;
				
				if( IsInLobby() )
				{
					del = ProcessRoomRoomLeavePacket( disconnectModel );
				}
				else if( IsInGame() )
				{                   
					del = ProcessInGameRoomLeavePacket( disconnectModel );
				}
				else
				{
					// A leave that arrives while the local client has no ClientInfo stays queued.
					del = false;
				}
			}
				break;
			case PACKET_TYPE.CONTINUE:
			{
				var continueModel = model as Coop_Model_Continue;
				// A CONTINUE packet outside the game leaves del false and stays queued.
				if ( IsInGame() )
				{
					del = ProcessInGameContinuePacket( continueModel );
				}
			}
				break;
			case PACKET_TYPE.ROOM_STATUS_RESPONSE:
			{
				var roomStatusResponseModel = model as Coop_Model_RoomStatusResponse;
				
				//	ゲーム中にサーバーから切断！
				del = true;
				if( IsInGame() )
				{
					del = ProcessInGameRoomStatusResponsePacket( roomStatusResponseModel );
				}
			}
				break;
			default:
				del = false;
				break;
		}

		return del;
	}

	/// <summary>
	/// Returns false while no StageManager exists, so the packet waits. Otherwise the packet is
	/// consumed even when it is not a state packet or ToState yields null.
	/// </summary>
	private bool StageManagerPacketProcess( Coop_Model_Base model )
	{
        if( Singleton<StageManager>.IsValid() == false )
        {
            return false;
        }
        
		Coop_Model_StatePacket sm = model as Coop_Model_StatePacket;
		if (sm != null)
		{
			IState state = sm.ToState();
			if ( state != null )
			{
				Singleton<StageManager>.I.StateContext.SetState(state, false);
			}
		}

		return true;
	}
    
	private bool StageObjectPacketProcess( Coop_Model_Base model )
	{
        if( Singleton<StageManager>.IsValid() == false )
        {
            return false;
        }
        
		// A packet for an object not yet spawned stays queued until GetStageObject finds that
		// object.
		StageObject obj = Singleton<StageManager>.I.GetStageObject( model.dest_object_id );
		if ( obj == null )
		{
			return false;
		}
        
		obj.PacketReceiver.Set(model);

		return true;
	}

	private void Update()
	{
		// The loop runs over a copy, because handlers can push new packets through the receive
		// delegate during the loop. Deletions are only marked with AddDeleteQueue and are applied
		// once by EraseUsedPacket after the loop.
		var packets = new List<Coop_Model_Base>(Singleton<CoopManager>.I.PacketReceiver.packets);
		foreach (var packet in packets)
		{
			if ( packet.dest_object_id == (int)StageObject.SpecialTargetId.AllRoomCharacters )
			{
				if ( CoopManagerPacketProcess(packet) )
				{
					this.PacketReceiver.AddDeleteQueue(packet);
				}
			}
			else if ( packet.dest_object_id == (int)StageObject.SpecialTargetId.AllStageObjects )
			{
				if ( StageManagerPacketProcess(packet) )
				{
					this.PacketReceiver.AddDeleteQueue(packet);
				}
			}
			else if ( StageObjectPacketProcess(packet) )
			{
				this.PacketReceiver.AddDeleteQueue(packet);
			}
		}

		this.PacketReceiver.EraseUsedPacket();
	}

	public bool IsCoop
	{
		get
		{
			return m_IsCoop;
		}
		set
		{
			m_IsCoop = value;
		}
	}

	/// <summary>
	/// Resets room state, which includes a new quest token, drops every queued packet and turns
	/// co-op off; RequestCoroutineLeave calls this at its end.
	/// </summary>
	public void Clear()
	{
		RoomClear();
		PacketReceiver.EraseAllPackets();
		IsCoop = false;
	}

	#region web socket
	// ネットワーク接続要請
	private IEnumerator RequestCoroutineConnect(string path, string fromId, int ackPrefix)
	{
		// 切断してから接続
		yield return StartCoroutine(RequestCoroutineClose());

		// Polls frame by frame for up to CONNECT_TIMEOUT (15 s) and ends quietly on timeout, so
		// callers must check IsConnected afterwards, as both room coroutines do.
		float timeoutTimer = CONNECT_TIMEOUT;
		Singleton<ValnetixWebSocket>.I.Connect(path, fromId, ackPrefix);
		while (!Singleton<ValnetixWebSocket>.I.IsConnected() && 0.0f < timeoutTimer)
		{
			timeoutTimer -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}                                            
	}

	/// <summary>
	/// Waits frame by frame until the socket reports disconnected; there is no timeout.
	/// </summary>
	private IEnumerator RequestCoroutineClose()
	{
		if (Singleton<ValnetixWebSocket>.I.IsConnected())
		{
			Singleton<ValnetixWebSocket>.I.Close();
			while (Singleton<ValnetixWebSocket>.I.IsConnected())
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	// 送信
	private int SendTo<T>( string accessId, T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null ) where T : Coop_Model_Base
	{
		return SendTo( accessId, model, typeof(T), promise, onReceiveAck );
	}

	// 送信
	private int SendTo( string accessId, Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		// Returns -1 without sending when disconnected; otherwise it returns the value from Send,
		// which RequestCoroutineCancel passes to IsCompleteSend as an id.
		if (!Singleton<ValnetixWebSocket>.I.IsConnected())
		{
			return -1;
		}

		return Singleton<ValnetixWebSocket>.I.Send( model, type, accessId, promise, onReceiveAck );
	}

	// 送信
	private int SendToHost<T>( T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null ) where T : Coop_Model_Base
	{
		return SendToHost( model, typeof(T), promise, onReceiveAck );
	}

	// 送信
	private int SendToHost( Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		// When the local client is owner this is the local access id, so the packet is addressed
		// to itself.
		string ownerAccessId = GetOwnerAccessId();
		return SendTo( ownerAccessId, model, type, promise, onReceiveAck );
	}

	// ブロードキャスト
	private int SendBroadcast<T>( T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null ) where T : Coop_Model_Base
	{
		return SendBroadcast( model, typeof(T), promise, onReceiveAck );
	}

	// ブロードキャスト
	private int SendBroadcast( Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		if (!Singleton<ValnetixWebSocket>.I.IsConnected())
		{
			return -1;
		}
		
		// A broadcast goes to a fixed literal destination id instead of to each member.
		return Singleton<ValnetixWebSocket>.I.Send( model, type, "@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@", promise, onReceiveAck );
	}
	#endregion
	
	#region coop status
	public bool IsInGame()
	{
		// Both IsInGame and IsInLobby return false when the local ClientInfo is missing, so
		// handlers that depend on them leave their packets queued.
		var info = GetLocalClientInfo();
		if ( info == null )
			return false;
		
		return ClientStatus.START <= info.status;
	}

	public bool IsInLobby()
	{
		ClientInfo info = GetLocalClientInfo();
		if ( info == null )
			return false;
		
		return info.status < ClientStatus.START;
	}
	#endregion

	#region coop match
	/// <summary>
	/// Set only when a match start succeeds, and cleared by RoomClear.
	/// </summary>
	public QuestGenerateModel.Param QuestData { get; private set; }

	public void StartMatch( QuestGenerateModel.RequestCoop requestData, Action<bool> onComplete )
	{
		StartCoroutine( RequestCoroutineStartMatch( requestData, onComplete ) );
	}

	public void StopMatch( Action onComplete )
	{
		// When not connected the callback runs at once; otherwise it runs after the close has
		// completed.
		if ( !Singleton<ValnetixWebSocket>.I.IsConnected() )
		{
			if ( onComplete != null )
			{
				onComplete();
			}
		}
		else
		{
			StartCoroutine( RequestCoroutineStopMatch( onComplete ) );
		}
	}

	private IEnumerator RequestCoroutineStartMatch( QuestGenerateModel.RequestCoop requestData, Action<bool> onComplete )
	{
		// The request callback stores its result in these locals, and the switch runs once the
		// request coroutine has finished.
		Error retError = Error.Unknown;
		QuestGenerateModel retData = null;

		// パーティクエスト開始リクエスト
		yield return StartCoroutine
		(
			Singleton<NetworkManager>.I.RequestCoroutine<QuestGenerateModel.RequestCoop, QuestGenerateModel>
			(
				QuestGenerateModel.RequestCoop.path, 
				requestData, 
				(ret) =>
				{
					retError = ret.Error;
					retData = ret;
				}
			)
		);

		switch(retError)
		{
		case Error.None:
			// マッチング成功
			QuestData = retData.result; 
			NowStatus = RoomStatus.MATCH;
			// The local ClientInfo must exist here; setting START moves IsInGame to true.
			GetLocalClientInfo().status = ClientStatus.START;

			// ここに入ってきたタイミングで必要な情報は全て揃ってるはず
			if (onComplete != null)
			{
				onComplete( true );
			}
			break;
			
			//	既にスタートしてる！
		case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK, 
				retError, 
				(sel) => 
				{	
					if ( onComplete != null )
					{
						onComplete( false );
					}
				}
			);
			break;
			
		default:
			// 失敗したらリトライできるように
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.YesNo, 
				retError, 
				(sel) => 
				{
					if (sel == Dialog.Result.Yes)
					{
						StartMatch(requestData, onComplete);
					}
					else
					{
						onComplete( false );
					}
				}
			);
			break;
		}
	}

	//	マッチング中止
	private IEnumerator RequestCoroutineStopMatch( Action onComplete )
	{
		yield return StartCoroutine( RequestCoroutineClose() );
		
		if ( onComplete != null )
		{
			onComplete();
		}
		
		yield return null;
	}
	#endregion

	#region InGame

	private void InGameClear()
	{
        // Cleared so that a later wipe can open its dialog again.
        IsCoopQuestFailedFlag = false;
	}

	// ゲーム中コンティニューパケット受取
	private List<int> usedContinuePacketSequenceNums = new List<int>();
	private bool ProcessInGameContinuePacket( Coop_Model_Continue continueModel )
	{
		if ( usedContinuePacketSequenceNums.Contains( continueModel.sequence_no ) )
		{
			return true;
		}
		usedContinuePacketSequenceNums.Add( continueModel.sequence_no );

		// 蘇生させる
		int playerId = continueModel.playerId;
		// playerId is a slot index; an index out of range or an empty seat is consumed with no
		// effect.
		if ( playerId < 0 || SlotList.Length <= playerId
			|| SlotList[playerId] == null || SlotList[playerId].clientInfo == null )
		{
			return true;
		}
		
		Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Continue_alone, false );
		Singleton<StageManager>.I.RevivePlayer( playerId, false );
		
		// The count goes up for the sender, not for the revived player: if A revives B, A's
		// continueCount increases. The sender is known here because the newcomer check runs first.
		IncrementFriendContinueCount( continueModel.from_user_id );
		
		string actorName      = GetClientInfo( continueModel.from_user_id ).userName;
		string continueTarget = SlotList[playerId].clientInfo.userName;
		string message        = string.Empty;
		
		if ( continueModel.from_user_id == SlotList[playerId].clientInfo.accessId )
		{
			message = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_REVIVE_MYSELF),continueTarget);
		}
		else
		{
			message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_REVIVE_OTHER),actorName,continueTarget );
		}
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(message, null);

		// 蘇生したプレイヤーがローカルの場合
		bool isLocalClientReborn = ( GetLocalAccessId() == SlotList[playerId].clientInfo.accessId );
		if ( isLocalClientReborn )
		{
			CloseCoopDialogs(); // コンティニューダイアログを閉じる
		}

		// ホストでコンティニューポーズ中の場合はゆるーく解放する
		bool isAfterReviveProcessRequired = 
			IsRoomOwner()
            && (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue);
		if (isAfterReviveProcessRequired)
		{
            Singleton<StageManager>.I.StateContext.SetState(new StageManagerStatePlaying(Singleton<StageManager>.I), true);
        }

		return true;
	}

	// ゲーム中に退室パケットを受け取ったときの処理
	public bool ProcessInGameRoomLeavePacket( Coop_Model_RoomLeave disconnectModel )
	{
        // Returns false, keeping the packet queued, until all four managers exist. Once the local
        // status is CLEAR or later, the packet is consumed with no effect.
        if (!Singleton<InGameManager>.IsValid()
            || !Singleton<UIManager>.IsValid()
            || !Singleton<CharacterManager>.IsValid()
            || !Singleton<StageManager>.IsValid()
        )
        {
            return false;
        }

        if (GetLocalClientInfo().status >= ClientStatus.CLEAR)
        {
            return true;
        }

		// ホストが消えたら：シングルプレイに移行
		// ゲストに切断される：AI切替
		if( GetOwnerAccessId() == disconnectModel.token || GetLocalAccessId() == disconnectModel.token )
		{
			OnDisconnectHost( disconnectModel );
		}
		else
		{
			OnDisconnectGuest( disconnectModel );
		}
        
        CheckCoopQuestFailed();
        return true;
	}

	//	ゲーム中にサーバーから切断！
	private bool ProcessInGameRoomStatusResponsePacket( Coop_Model_RoomStatusResponse roomStatusResponseModel )
	{
		// Each member who has not left and is absent from the server's user list gets a loopback
		// leave through the receive delegate; it is queued and handled by a later Update pass.
		foreach (var clientSlot in SlotList)
		{
			var info = clientSlot.clientInfo;
			if ( info == null )
				continue;

			if ( info.status == ClientStatus.LEAVE )
				continue;
			string accessId = info.accessId;

			if (!roomStatusResponseModel.UserIds.Contains(accessId)) 
			{
				var leaveModel = CreateLoopBackRoomLeavePacket( accessId );
				
				Singleton<ValnetixWebSocket>.I.ReceivePacketAction( leaveModel );                                
			}
		}

		return true;
	}
	
	/// <summary>
	/// The token must belong to a known client. The client is marked LEAVE and its player becomes a
	/// locally run friend AI; the players array is indexed by slotIndex.
	/// </summary>
	private void OnDisconnectGuest( Coop_Model_RoomLeave model )
	{
		// 切断
		ClientInfo clientInfo = GetClientInfo( model.token );
		clientInfo.status = ClientStatus.LEAVE;
		ShowDisconnectMessage(clientInfo.userName);

		var player = Singleton<InGameManager>.I.players[ clientInfo.slotIndex ];
		if ( player != null )
		{
			// プレイヤーをフレンドAI化
			SetFriendAIController( player );

			// プレイヤーをIdleさせる
			if ( player.IsAlive() )
			{
				player.Idle ();
			}
		}
	}

	/// <summary>
	/// Closes the socket and marks every other client LEAVE. Every character and stage object not
	/// already run locally is then taken over: players become friend AI, monsters get enemy AI, and
	/// other objects become standalone.
	/// </summary>
	private void OnDisconnectHost( Coop_Model_RoomLeave model )
	{
		string message = "ホストとの接続がきれました。\nシングルプレイに切り替えます。";
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(message, null);

		// webソケット切断
		Singleton<ValnetixWebSocket>.I.Close();

		// 全プレイヤーを切断扱いにする
		foreach (var slotInfo in Singleton<CoopManager>.I.SlotList)
		{
			if (slotInfo == null || slotInfo.clientInfo == null || slotInfo.clientInfo.accessId == GetLocalAccessId() )
				continue;

			slotInfo.clientInfo.status = ClientStatus.LEAVE;
		}

		// Character放流
		foreach (var instance in Singleton<CharacterManager>.I.characters)
		{
			if (instance == null)
				continue;
			if ( IsControlledByLocal( instance ) )
				continue;

			// playerならフレンド化
			Player player = instance as Player;
			if( player != null)
			{
				SetFriendAIController( player );
			}
			else
			{
				// monsterならAI差し替え
				Monster monster = instance as Monster;
				if( monster != null)
				{				
					SetMonsterAIController( monster );
				}
			}
		}

		// StageObject放流
		foreach( var obj in Singleton<StageManager>.I.stageObjects )
		{
			if (obj == null)
				continue;
			if ( IsControlledByLocal( obj ) )
				continue;

			obj.CoopMode = StageObject.CoopModeType.STANDALONE;
		}
	}

	private void ShowDisconnectMessage( string userName )
	{
		// The user name is put in front of a fixed message that is shown as a line dialog.
		string message = userName+ "との接続がきれました。\nAIに切り替えます。";
		Singleton<UIManager>.I.CommonUI.OpenLineDialog( message, null );
	}
	
	public void ShowAppealTimeMessage()
	{
		// Formats the value 10 into the message template.
		float time = 10;
		string message = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_APPEAL_TIME_MESSAGE),time );
		Singleton<UIManager>.I.CommonUI.OpenLineDialog( message, null );
	}

	private void SetFriendAIController( Player player )
	{
		// Destroy takes effect at the end of the frame, while the new controller is added and
		// assigned at once. It follows the local character as leader, and the standalone mode
		// stops syncing this player.
		UnityEngine.Object.Destroy(player.controller);
		var controller = player.gameObject.AddComponent<FriendAIController>();
		
		CharacterManager charManager = Singleton<CharacterManager>.I;
		controller.SetLeaderCharacter( charManager.myChara );
		controller.SetupAIController ( player.EquipWeapon.type,0 );
		player.controller = controller;

		player.gameObject.layer = LayerMask.NameToLayer("Friend");
		player.CoopMode = StageObject.CoopModeType.STANDALONE;
	}

	private void SetMonsterAIController( Monster monster )
	{
		// Size type, monster type padded to three digits and AI number padded to two are joined.
		// For example size 1, type 25, AI 3 gives "AISystem/Monster/AI102503".
		var path = "AISystem/Monster/AI" 
			+ ( (int)monster.sizeType ).ToString("0") 
				+ monster.MonsterType.ToString( "000" )
				+ monster.MonsterAi.ToString( "00" );

		UnityEngine.Object.Destroy(monster.controller);
		var controller = monster.gameObject.AddComponent<EnemyAIController>();
		
		controller.SetupAIController ( path );
		monster.controller = controller;
		monster.CoopMode = StageObject.CoopModeType.STANDALONE;
	}

	// オブジェクト制御権が自分にあるか?
	private bool IsControlledByLocal( StageObject obj )
	{
		// True when this client owns the object, either as its original or after taking it over as
		// standalone.
		return obj.IsOriginal || obj.IsStandalone;
	}
	private bool IsControlledByUser( StageObject obj )
	{
		// True for originals and puppets, as opposed to standalone objects.
		return obj.IsOriginal || obj.IsPuppet;
	}
	#endregion

	/// <summary>
	/// Empty seats and clients who have left are skipped, so with no such members the result is
	/// true.
	/// </summary>
	public bool IsValidPlayersSettingCompleteStatus()
	{
		//	同期完了していない者が居たらfalse
		foreach (var clientSlot in Singleton<CoopManager>.I.SlotList)
		{
			if ( clientSlot == null )
				continue;
			var info = clientSlot.clientInfo;
			if ( info == null )
				continue;
			if ( info.status == ClientStatus.LEAVE )
				continue;
			if ( info.status != ClientStatus.SYNC_COMPLETE )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Changes only local records of members who have not left; nothing is sent.
	/// </summary>
	public void SetValidPlayersStatus( ClientStatus status )
	{
		foreach (var clientSlot in Singleton<CoopManager>.I.SlotList)
		{
			if ( clientSlot == null )
				continue;
			var info = clientSlot.clientInfo;
			if ( info == null )
				continue;
			if ( info.status == ClientStatus.LEAVE )
				continue;

			info.status = status;
		}
	}
	
	public void SetLocalClientStatus( ClientStatus status, bool isSyncBroadcast = true )
	{
		// Requires the local ClientInfo; receivers apply the broadcast status in
		// ProcessRoomClientStatePacket.
		GetLocalClientInfo().status = status;
		
		if ( isSyncBroadcast )
		{
			Coop_Model_ClientStatus model = new Coop_Model_ClientStatus();
			model.status = (int)GetLocalClientInfo().status;
			model.dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters;
			SendBroadcast(model);
		}
	}

	public void SetSettingCompleteStatus()
	{
		GetLocalClientInfo().status = ClientStatus.SYNC_COMPLETE;

		// Guests report SYNC_COMPLETE to the host only; the host just sets its own record.
		if( CoopManager.I.IsRoomOwner() == false )
		{
			// ホストにステータスを送信
			var model = new Coop_Model_ClientStatus();
			model.status         =  (int)ClientStatus.SYNC_COMPLETE;
			model.dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters;
			SendToHost( model );
		}
	}
	#region Continue
	public void OnCoopCharacterDeath( Character character )
	{
        // When the party is wiped, CheckCoopQuestFailed has already opened the wipe dialog, so no
        // continue dialog is shown.
        if(CheckCoopQuestFailed())
        {
            return;
        }
        
		if (Singleton<CharacterManager>.I.myChara == character)
		{
			// With a maximum of 3, a count of 2 opens the continue dialog and a count of 3 opens
			// the waiting dialog.
			if( GetLocalClientInfo().continueCount < Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount )
			{
				OpenCoopContinueDialog(character);
			}
			else 
			{
				OpenWaitForCoopContinueDialog();
			}
		}
		else if (Singleton<CharacterManager>.I.GetFriends().Contains(character))
		{
			OpenCoopFriendDeathDialog(character);
		}
	}
	
	private void OpenCoopContinueDialog(Character character)
	{
		ClientInfo localClientInfo = GetLocalClientInfo();
		int localPlayerId = localClientInfo.slotIndex;
		
		// コンティニューさせる？させない？
		Singleton<InGameManager>.I.ShowCoopContinueDialog( localPlayerId, (ret) => 
		{
			if (ret)
			{
				// The count rises only locally here; other members count continues when a CONTINUE
				// packet reaches them.
				IncrementMyCountinueCount();
				Singleton<StageManager>.I.StateContext.SetState( new StageManagerStatePlaying(Singleton<StageManager>.I), true );
			}
			else
			{
				// リタイアする
				Singleton<StageManager>.I.RetireMission();
			}
		} );
	}
	
	public int GetRemainContinueCount()
	{
		// For example a maximum of 3 and a count of 1 gives 2.
		var remainValue = (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount - GetLocalClientInfo().continueCount);
		return remainValue; 
	}
	
	private void OpenWaitForCoopContinueDialog()
	{
		Singleton<UIManager>.I.CommonUI.OpenWaitForContinueDialog();
	}

	private void OpenCoopFriendDeathDialog(Character character)
	{
		Player targetPlayer   = character as Player;
		// The index in the players array is used as a slot index, so the array must share indices
		// with SlotList.
		int friendPlayerId    = System.Array.FindIndex<Player>(Singleton<InGameManager>.I.players, (player) => player == targetPlayer);
		string targetPlayName = Singleton<CoopManager>.I.SlotList[friendPlayerId].clientInfo.userName;
		string message        = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PLAYER_DEATH),targetPlayName);
		
		//	ダイアログ表示
		Singleton<UIManager>.I.CommonUI.OpenLineDialog( message, null );
	}
	
	public void CloseCoopDialogs()
	{
		Singleton<UIManager>.I.CommonUI.CloseCoopContinueDialog();
		Singleton<UIManager>.I.CommonUI.CloseWaitForContinueDialog();
	}
	#endregion

	// ホスト/ゲストのどちらかにしか送ってはいけないパケットはこちらを使う
	public int SendInGamePacketTo( string accessId, Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		bool invalid = !Singleton<InGameManager>.IsValid();
		if (invalid)
		{
			return -1;
		}
		
		return SendTo( accessId, model, type, promise, onReceiveAck );
	}

	// ホスト/ゲストのどちらかにしか送ってはいけないパケットはこちらを使う
	public int SendInGamePacketToHost( Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		bool invalid = !Singleton<InGameManager>.IsValid();
		if (invalid)
		{
			return -1;
		}
		
		return SendToHost( model, type, promise, onReceiveAck );
	}

	// ホスト/ゲストのどちらかにしか送ってはいけないパケットはこちらを使う
	public int SendInGamePacketBroadcast( Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		bool invalid = !Singleton<InGameManager>.IsValid();
		if (invalid)
		{
			return -1;
		}
		
		return SendBroadcast( model, type, promise, onReceiveAck );
	}
	
	
	public int SendInGameStatePacketTo<T>( string accessId, T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null ) where T : Coop_Model_Base
	{
		// State senders skip the stage check, so they work outside the playing and continue
		// states.
		return SendInGameStatePacketTo( accessId, model, typeof(T), promise, onReceiveAck );
	}
	public int SendInGameStatePacketTo( string accessId, Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		return SendInGamePacketTo( accessId, model, type, promise, onReceiveAck );
	}
	
	public int SendInGameEventPacketTo<T>( string accessId, T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null ) where T : Coop_Model_Base
	{
		return SendInGameEventPacketTo( accessId, model, typeof(T), promise, onReceiveAck );
	}
	public int SendInGameEventPacketTo( string accessId, Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		// Event senders return -1 unless the stage is playing or paused for continue.
		if( !IsInStage() )
			return -1;
		return SendInGamePacketTo( accessId, model, type, promise, onReceiveAck );
	}
	
	
	public int SendInGameStatePacketToHost<T>( T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null ) where T : Coop_Model_Base
	{
		return SendInGameStatePacketToHost( model, typeof(T), promise, onReceiveAck );
	}
	public int SendInGameStatePacketToHost( Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		return SendInGamePacketToHost( model, type, promise, onReceiveAck );
	}
	
	public int SendInGameEventPacketToHost<T>( T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null ) where T : Coop_Model_Base
	{
		return SendInGameEventPacketToHost( model, typeof(T), promise, onReceiveAck );
	}
	public int SendInGameEventPacketToHost( Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		if( !IsInStage() )
			return -1;
		
		return SendInGamePacketToHost( model, type, promise, onReceiveAck );
	}
	
	
	public int SendInGameStatePacketBroadcast<T>( T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null ) where T : Coop_Model_Base
	{
		return SendInGameStatePacketBroadcast( model, typeof(T), promise, onReceiveAck );
	}
	public int SendInGameStatePacketBroadcast( Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		return SendInGamePacketBroadcast( model, type, promise, onReceiveAck );
	}
	
	public int SendInGameEventPacketBroadcast<T>( T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null ) where T : Coop_Model_Base
	{
		return SendInGameEventPacketBroadcast( model, typeof(T), promise, onReceiveAck );
	}
	public int SendInGameEventPacketBroadcast( Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null )
	{
		if( !IsInStage() )
			return -1;
		return SendInGamePacketBroadcast( model, type, promise, onReceiveAck );
	}
	

	private bool IsInStage()
	{
		//	インゲーム管理もあるけど、ここではステージマネージャーから取る
		if ( !Singleton<StageManager>.IsValid() )
			return false;
		// Only these two stage states count as being in the stage.
		return ( Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying ) ||
			( Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue );
	}
	
	
	public bool canCoopContinue() 
	{
		// Uses the same comparison as OnCoopCharacterDeath to decide whether a continue is left.
		return (GetLocalClientInfo().continueCount < Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount);
	}
	
	public void IncrementMyCountinueCount()
	{
		IncrementFriendContinueCount(GetLocalAccessId());
	}
	
	private void IncrementFriendContinueCount(string accessId)
	{
		// The accessId must belong to a known client.
		GetClientInfo(accessId).continueCount++;
	}

	// パーティが壊滅しているかどうか
	public bool isCoopQuestFailed()
	{
		// Stays true unless some member who has not left is alive, has no player object, or still
		// has continues. With A dead at 3/3 and B dead at 1/3, B clears the flag. An empty party
		// gives true.
		bool result = true;
        foreach (var clientSlot in Singleton<CoopManager>.I.SlotList)
		{
			var remoteInfo = clientSlot.clientInfo;
			if (remoteInfo == null)
            {
                continue;
            }
			if (remoteInfo.status == ClientStatus.LEAVE)
            {
                continue;
            }
			var player = Singleton<InGameManager>.I.players[remoteInfo.slotIndex];
			bool dead  = (player != null && player.IsDead());
			if ((Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount <= clientSlot.clientInfo.continueCount) && dead)
            {
                continue;
            }
			
			result = false;
            break;
		}
		
		return result;
	}
	
	// Kickする
	public void KickUser( string accessId )
	{
		// Null and unknown ids are ignored; the kick names its target in token and is sent to the
		// fixed literal id, not to the target.
		if ( accessId == null )
		{
			return;
		}
		if ( GetClientInfo(accessId) == null )
		{
			return;
		}
		
		Coop_Model_RoomKick model = new Coop_Model_RoomKick();
		model.token = accessId;
		SendTo( "                                ",  model );
	}

	//	パーティ全滅した
	//	全員が死亡＆コンテニュー最大回数、またはパーティメンバーが存在しないこと
	private bool IsCoopQuestFailedFlag = false;
	private bool CheckCoopQuestFailed()
	{
		if(isCoopQuestFailed()) //全滅条件は生死の条件が入るのでここではSlot[i].IsDeadとかは見ない方が良いよ
		{
            if (IsCoopQuestFailedFlag == false)
            {
                IsCoopQuestFailedFlag = true;
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PARTY_FULLY_DESTROYED),
    		                  (Dialog.Result ret) =>
    		                  {
                                  IsCoopQuestFailedFlag = false;
    		                      Singleton<StageManager>.I.StateContext.SetState(new StageManagerStateStageFail(Singleton<StageManager>.I), true);
    		                  } );
            }
			
			return true;
		}                                

		return false;
	}

	#region room
	public RoomStatus NowStatus { get; private set; }
	public RoomModel.Param RoomInfo { get; private set; }
	// スロット情報
	public SlotInfo[] SlotList
	{ 
		get
		{
			return slotList;
		}
	}
	
	/// <summary>
	/// Always MaxClient (4) entries. They start null until ClearAllSlotInfo fills them, and the
	/// loops here index them without null checks.
	/// </summary>
	private SlotInfo[] slotList = new SlotInfo[MaxClient];

	// スロットに入っているクライアント情報
	public ClientInfo[] ClientList
	{ 
		get 
		{
			// Builds a new array on each access; empty seats appear as null.
			ClientInfo[] retList = new ClientInfo[MaxClient];
		
			for (int i = 0; i < MaxClient; ++i)
			{
				retList[i] = slotList[i].clientInfo;
			}
		
			return retList;
		}
	}
	/// <summary>
	/// RoomClear makes a new one, and match start requests send it.
	/// </summary>
	public string CoopQuestToken { get; private set; }
	
    public void CreateRoom( int questId, Action<bool> onComplete )
	{
		NowStatus = RoomStatus.NONE;
		StartCoroutine( RequestCoroutineCreateRoom( questId, onComplete ) );
	}

	public void JoinRoom( int questId, string partyNumber, RoomModel.SlotInfo.Status slotStatus, Action<bool> onComplete )
	{
		NowStatus = RoomStatus.NONE;
		StartCoroutine( RequestCoroutineJoinRoom( questId, partyNumber, slotStatus, onComplete ) );
	}

	//	更新
	public void UpdateRoomInfo( Action<bool> onComplete = null )
	{
		RefreshRoomInfoOnce(
			( error ) =>
			{
				if( error == Error.None )
				{
					if( onComplete != null )
					{
						onComplete( true );
					}
					return;
				}
				
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo, 
					error, 
					( sel ) =>
					{
						if( sel == Dialog.Result.Yes )
						{
							UpdateRoomInfo( onComplete );
						}
						else
						{
							if( onComplete != null )
							{
								onComplete( false );
							}
						}
					}
				);
			}
		);
	}
	
	//	キャンセル
	public void CancelRoom( Action<bool> onComplete )
	{
		// With no room there is nothing to cancel, so success is reported at once.
		NowStatus = RoomStatus.NONE;
		if ( RoomInfo == null )
		{
			// ロビー未作成なら何もすることがない
			if ( onComplete != null )
			{
				onComplete( true );
			}
		}
		else
		{
			StartCoroutine( RequestCoroutineCancel( onComplete ) );
		}
	}

	//	脱退
	public void LeaveRoom( Action onLeave = null )
	{
		if ( RoomInfo == null )
		{
			// ロビー未作成なら何もすることがない
			if ( onLeave != null )
			{
				onLeave();
			}
		}
		else
		{
			StartCoroutine( RequestCoroutineLeave( onLeave ) );                        
		}
	}

	// ステータス更新
	public void StartRefreshRoomInfo( Action<Error> callback = null, float span = 0.0f )
	{
		// A span of zero or less keeps the previous interval, which defaults to 5 s. Starting by
		// name lets StopCoroutine stop the loop by name too.
		bAutoRefreshRoomInfo = true;
		refreshCallback = callback;

		if ( 0.0f < span )
		{
			refreshRoomInfoSpan = span;
		}

		StartCoroutine( "RefreshRoomInfo" );                        
	}

	// ステータス更新
	public void StopRefreshRoomInfo()
	{
		bAutoRefreshRoomInfo = false;
		StopCoroutine( "RefreshRoomInfo" );
		refreshCallback = null;
	}

	public void UpdateDeck( ulong ueId, Action<bool> onComplete = null )
	{
		// Each call starts its own request coroutine, and failures offer a retry dialog.
		StartCoroutine( RequestCoroutineUpdateDeck( ueId, onComplete ) );                               
	}

	// ロビーID取得
	public string GetRoomId()
	{
		if( RoomInfo == null )
		{
			return string.Empty;
		}
        return RoomInfo.userLobby.id;
	}

	// 自分の作ったパーティか
	public bool IsRoomOwner()
	{
		// Returns false with no room. When the socket is down it returns true, so after a drop
		// this client acts as host for GetOwnerAccessId and SendToHost.
		if( RoomInfo == null )
		{
			return false;
		}
        if (Singleton<ValnetixWebSocket>.I.IsConnected() == false)
        {
            return true;
        }
        return ( RoomInfo.userLobby.hostUserId == Singleton<GlobalDataManager>.I.m_Player.info.id );
	}

	// オーナーのアクセスIDを取得
	public string GetOwnerAccessId()
	{
		if( RoomInfo == null )
		{
			return string.Empty;
		}
		if( IsRoomOwner() )
		{
			return GetLocalAccessId();
		}
        // Returns the first slot flagged isOwner, or empty when no seat has one.
        foreach( SlotInfo soltInfo in slotList )
        {
			if( soltInfo.clientInfo == null )
				continue;
            if( soltInfo.clientInfo.isOwner )
            {
                return soltInfo.clientInfo.accessId;
            }
        }
		return string.Empty;
	}

	// 自身のアクセスIDを取得
	public string GetLocalAccessId()
	{
		if( RoomInfo == null )
		{
			return string.Empty;
		}
		// Searches the server snapshot, not slotList, matching the player id and returning that
		// slot's token.
		foreach (RoomModel.SlotInfo slotInfo in CoopManager.I.RoomInfo.userLobby.slotInfos)
		{
			if ( slotInfo.userInfo != null && slotInfo.userInfo.userId == Singleton<GlobalDataManager>.I.m_Player.info.id)
			{
				return slotInfo.userInfo.token;
			}
		}
		
		return string.Empty;
	}

    // オーナー情報取得
    public ClientInfo GetOwnerClientInfo()
    {
        return GetClientInfo(GetOwnerAccessId());
    }

	// 自クライアント情報取得
	public ClientInfo GetLocalClientInfo()
	{
		// Null when no room exists or when the local token is not yet in slotList.
		return GetClientInfo(GetLocalAccessId());
	}

	// クライアントが自クライアントか
	public bool IsLocalClient( ClientInfo info )
	{
		// Requires the local ClientInfo to exist.
		return ( GetLocalClientInfo().accessId == info.accessId );
	}

	// 有効クライアント数を取得
	public int GetValidClientCount()
	{
		int ret = 0;
		
		// Clients marked LEAVE still count, because only empty seats are skipped.
		foreach ( SlotInfo slot in slotList )
		{
			if ( slot.clientInfo == null )
				continue;
			ret++;
		}

		return ret;
	}

	// 管理しているクライアントから該当するクライアントを探す
	public ClientInfo GetClientInfo( string accessId )
	{
        // Returns null while no room exists, even for a matching id.
        if (this.RoomInfo == null)
        {
            return null;
        }
        foreach (SlotInfo slot in slotList)
        {
            if (slot.clientInfo == null)
            {
                continue;
            }
            if (slot.clientInfo.accessId == accessId)
            {
                return slot.clientInfo;
            }
        }
        return null;
	}

	// ルームパケット送信
	public int SendRoomPacketTo<T>( string accessId, T model, bool promise = true ) where T : Coop_Model_Base
	{
		// Returns -1 when co-op is off. A dropped socket, a missing room or a missing local id
		// leaves the room, stops refreshing and moves to the Fatal scene.
		if( ! IsCoop )
		{
			return -1;
		}
		
		bool connected = Singleton<ValnetixWebSocket>.I.IsConnected()    ;
		connected      = connected && ( null     != CoopManager.I.RoomInfo       );
		connected      = connected && ( string.Empty != CoopManager.I.GetLocalAccessId() );

		if ( ! connected )
		{
			CoopManager.I.LeaveRoom( null );
			CoopManager.I.StopRefreshRoomInfo();
			SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			return -1;
		}
		
		// Room packets are addressed to AllRoomCharacters, so receivers route them to
		// CoopManagerPacketProcess.
		model.dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters;
		return SendTo<T>( accessId, model, promise );
	}

	// ルームパケットブロードキャスト
	public int SendRoomPacketBroadcast<T>( T model, bool promise = true, bool loopback = false ) where T : Coop_Model_Base
	{
		if( ! IsCoop )
		{
			return -1;
		}

		bool connected = Singleton<ValnetixWebSocket>.I.IsConnected()       ;
		connected      = connected && ( null     != CoopManager.I.RoomInfo    );
		connected      = connected && ( string.Empty != CoopManager.I.GetLocalAccessId() );

		// Unlike SendRoomPacketTo this path does not call LeaveRoom before moving to the Fatal
		// scene.
		if ( ! connected )
		{
			CoopManager.I.StopRefreshRoomInfo();
			SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			return -1;
		}
		
		model.dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters;
		
		// 自分自身に返す
		if ( loopback )
		{
			// The loopback copy passes the newcomer check only if the local ClientInfo exists; it
			// is queued before the broadcast is sent.
			model.from_user_id = GetLocalAccessId();
			model.to_user_id = GetLocalAccessId();
			model.p = false;
			Singleton<ValnetixWebSocket>.I.ReceivePacketAction( model );           
		}

		return SendBroadcast( model, promise );
	}
	#endregion

    #region room_status
	// ルーム情報を初期化
	private void RoomClear()
	{
		// Clears every piece of room state and gives a new quest token; the slots return to empty
		// seats.
		NowStatus             = RoomStatus.NONE;
		QuestData             = null;
		RoomInfo              = null;
		refreshCallback       = null;
		bAutoRefreshRoomInfo  = false;
		bRefreshRoomInfoOnce  = false;
		CoopQuestToken        = QuestGenerateModel.CreateQuestToken();
		ClearAllSlotInfo();
	}

	/// <summary>
	/// Marks the seat APPLIED and stores the client in the SlotInfo currently held by slotList.
	/// </summary>
	private void SetClientInfo( ClientInfo setInfo, int slotIndex )
	{
		slotList[slotIndex].status     = RoomModel.SlotInfo.Status.APPLIED;
		slotList[slotIndex].clientInfo = setInfo;
	}
	
	private void ClearClientInfo( string accessId )
	{
		// Clears only the first seat whose token matches.
		for ( int i = 0; i < MaxClient; ++i )
		{
			if ( slotList[i].clientInfo != null )
			{
				if ( slotList[i].clientInfo.accessId == accessId )
				{
					ClearSlotInfo( i );
					break;
				}
			}
		}
	}
	
	
	private SlotInfo GetSlotInfo( int slotIndex )
	{
		// An index past the end returns null; a negative index is not handled.
		if ( slotList.Length <= slotIndex )
			return null;
		
		return slotList[slotIndex];
	}
	
	
	private SlotInfo GetSlotInfo( ClientInfo info )
	{
		// Searches the seats by accessId.
		return System.Array.Find( slotList, o => o.clientInfo.accessId == info.accessId );
	}
	
	
	private void SetSlotInfo( SlotInfo setInfo, int slotIndex )
	{
		// SetClientInfo writes into the old SlotInfo, which is then replaced by setInfo, so the
		// stored status is the one setInfo carries.
		if ( setInfo.clientInfo != null ) 
		{
			SetClientInfo( setInfo.clientInfo, slotIndex ); // ClientInfoをセットすると勝手にスロットは管理情報で埋まる
		}
		slotList[slotIndex] = setInfo;
	}
	
	
	private void ClearAllSlotInfo()
	{
		for ( int i = 0; i < MaxClient; ++i )
		{
			ClearSlotInfo( i );
		}
	}

	private void ClearSlotInfo( int slotIndex )
	{
		// Creates the seat on first use; lobbyPlayer is kept, while status and client are reset.
		if ( slotList[slotIndex] == null )
		{
			slotList[slotIndex] = new SlotInfo();
		}
        slotList[slotIndex].status     = RoomModel.SlotInfo.Status.WAITING;
        slotList[slotIndex].clientInfo = null;
	}

	//	クライアントステータスパケットを受け取った
	private bool ProcessRoomClientStatePacket( Coop_Model_ClientStatus statusModel )
	{
		// An unknown sender is ignored, but the packet is still consumed and the refresh callback
		// still gets None so the view redraws.
		ClientInfo info = GetClientInfo( statusModel.from_user_id );

		if ( info != null )
		{
			info.status = (ClientStatus)statusModel.status;
		}
        
        if (refreshCallback != null)
        {
            refreshCallback( Error.None );
        }
        
		return true;
	}
	
	//	クライアント情報パケットを受け取った
	private bool ProcessRoomClientInfoPacket( Coop_Model_ClientInfo infoModel )
	{
		// Same pattern as status packets: the message is updated if the sender is known, then the
		// view is notified.
		ClientInfo info = GetClientInfo( infoModel.from_user_id );
			
		if ( info != null )
		{
			info.message = infoModel.message;
		}
        
        if (refreshCallback != null)
        {
            refreshCallback( Error.None );
        }
        
		return true;
	}

    //	アピールパケットを受け取った
	private bool ProcessRoomClientActionPacket( Coop_Model_ClientAction actionModel )
	{
        if (actionModel == null)
        {
			return false;
        }

		string actorId            = actionModel.from_user_id;
		// The sender must be known; the newcomer check ensures this before dispatch.
		int playerIndex           = GetClientInfo( actorId ).slotIndex;
		Player lobbyPlayer        = SlotList[playerIndex].lobbyPlayer;
		
		// The emote plays only when the lobby player is idle; otherwise the action is dropped but
		// still consumed.
		if ( (null != lobbyPlayer) 
			&& ( lobbyPlayer.StateContext.CurrentState is CharacterStateIdle) )
		{
			lobbyPlayer.PlayEmotion( (Refer.EmotionType)actionModel.actionId, true );
		}
        
        return true;
	}

	
	//　マッチング開始パケットを受け取った
	private bool ProcessRoomMatchStartPacket( QuestGenerateModel.RequestCoop requestData, Coop_Model_MatchStart matchStartModel )
	{
		// ホスト以外はマッチングを開始し、失敗したらポータルに戻る
		if (!IsRoomOwner() )
        {
            StartMatch( requestData, 
	             (ret) => 
	             {
		             if (!ret)
		             {
			             SceneManager.ChangeOutGame( OutGameManager.Scene.Portal );
		             }
	             } 
	        );                            
        }
        
        return true;
	}


	// ロビー中に退室パケットを受け取ったときの処理
	public bool ProcessRoomRoomLeavePacket( Coop_Model_RoomLeave disconnectModel )
	{
		// The owner check runs first, so an owner, or a client with a closed socket, that receives
		// its own leave takes this branch.
		if( disconnectModel.token == GetOwnerAccessId() )
		{
			if ( refreshCallback != null )
			{
				refreshCallback( Error.ERR_COOP_CANCEL_ALREADY );                
			}
		}
		else if( disconnectModel.token == GetLocalAccessId() )
		{
			if ( refreshCallback != null ) 
			{
				refreshCallback( Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY );                                
			}
		}
		else
		{
			// ルーム情報更新のコールバックが呼ばれる
			RefreshRoomInfoOnce( (error) =>
		    {
				if ( refreshCallback != null ) 
				{
					refreshCallback( error );                                
				}
			} );
		}

		return true;
	}	

	private bool bAutoRefreshRoomInfo = false;
	private Action<Error> refreshCallback = null;
	public string GenerateToken()
    {
		var guid = System.Guid.NewGuid();
        // A GUID without hyphens gives a 32-character hex string.
        var token = guid.ToString().Replace( "-", string.Empty );
        return token;
    }
	// ステータス更新
	private IEnumerator RefreshRoomInfo()
	{
        // The refresh is not awaited, so its response can arrive after the wait below.
        RefreshRoomInfoOnce
		(
	        (error) => 
	        {
                if (refreshCallback != null)
                {
                    refreshCallback( error );
                }
	        }
	    );
        
		// 一定時間待つ
		yield return new WaitForSeconds(refreshRoomInfoSpan);

		// Each cycle starts a new coroutine by name while co-op and auto-refresh stay on.
		if (IsCoop && bAutoRefreshRoomInfo)
		{
			StartCoroutine( "RefreshRoomInfo" );                        
		}
	}

	// ステータス更新(1回分のステータスを取得)
	private bool bRefreshRoomInfoOnce = false;
	private void RefreshRoomInfoOnce( Action<Error> onComplete )
	{
		var requestData = new RoomModel.RequestRoomInfo();
		// RoomInfo must be set; the lobby id comes from it.
		requestData.id = RoomInfo.userLobby.id;

		Singleton<NetworkManager>.I.Request<RoomModel.RequestRoomInfo, RoomModel>
		(
			RoomModel.RequestRoomInfo.path, requestData,
			(ret)=> 
			{
				if ( ret.Error == Error.None )
				{
					// On success RoomInfo is replaced and the seats are rebuilt; the callback gets
					// the error in every case.
					RoomInfo = ret.result;
				
					UpdateClientInfo();
				}
				
				if ( onComplete != null )
				{
					onComplete(ret.Error);        
				}

			}
		);
	}
	
	/// <summary>
	/// Seats past the server's slot count are left untouched; for example 6 server slots still give
	/// 4 seats.
	/// </summary>
	private void UpdateClientInfo()
	{
		// -------- スロット情報更新 --------
		int slotNum = Mathf.Min( MaxClient, RoomInfo.userLobby.slotInfos.Count  ); // サーバーから送られてくる数＋MAXClient数取る
		
		//	全スロットをループする
		for( int currentCounter = 0; currentCounter < slotNum; ++currentCounter )
		{
            // -------- セット用スロット情報生成 ----------
            var slotInfo = new SlotInfo();
			var status = (RoomModel.SlotInfo.Status)RoomInfo.userLobby.slotInfos[currentCounter].status;
            switch( status )
            {
            // 現在スロットが空っぽ
            case RoomModel.SlotInfo.Status.WAITING:
                // ---- スロットを空に戻す
                slotInfo.status     = status;
                slotInfo.clientInfo = null;
                
                // ---- スロットに情報を格納
                    SetSlotInfo(slotInfo, currentCounter);
                break;
                
            // スロットに他PTメンバーが来た
            case RoomModel.SlotInfo.Status.APPLIED:
                // ---- サーバー情報からクライアント情報を生成
                RoomModel.UserInfo userInfo = RoomInfo.userLobby.slotInfos[currentCounter].userInfo;
                var token = userInfo.token;
		
				//	トークンがなかったら、早々に終了
				if ( string.IsNullOrEmpty( token ) )
				{
					// An applied seat without a token is left as it was.
					break;
				}
				
				ClientInfo clientInfo = null;
				//	トークンで検索する
				ClientInfo findClientInfo = GetClientInfo( token );
				//	無い場合は作る
				if ( findClientInfo == null )
				{
					// SendRoomPacketTo returns -1 while IsCoop is false, as it is during the first
					// build in the create and join coroutines, since they set IsCoop only after
					// the build.
					if ( GetLocalClientInfo() != null )
					{
						//	ステータスをクライアント同士でやりとりする
						var model = new Coop_Model_ClientStatus();
		                model.status = (int)Singleton<CoopManager>.I.GetLocalClientInfo().status;
		                Singleton<CoopManager>.I.SendRoomPacketTo<Coop_Model_ClientStatus>(token, model);
					}
				 	
	                // A new member starts with zero continues, READY if owner and otherwise WAIT.
	                clientInfo          = new ClientInfo    ();          // ---- クライアント情報新規作成
	                clientInfo.isOwner   = ( RoomInfo.userLobby.hostUserId == userInfo.userId );
	                clientInfo.userId    = userInfo.userId;
	                clientInfo.slotIndex = currentCounter;
					clientInfo.accessId  = token;
					
					// Only the local user's record gets its own comment.
					clientInfo.message = ( userInfo.userId == Singleton<GlobalDataManager>.I.m_Player.info.id ) ? Singleton<GlobalDataManager>.I.m_Player.info.comment : string.Empty;
                    clientInfo.status = (clientInfo.isOwner) ? ClientStatus.READY : ClientStatus.WAIT;
					clientInfo.userName  = userInfo.name;
                    clientInfo.level     = userInfo.level;
                    clientInfo.bpName    = userInfo.bpName;
                    clientInfo.continueCount = 0;
				// 管理しているクライアントに既にいたら
				} else
				{
					// An existing record keeps its status, message and continue count; only its
					// seat index and gear are refreshed.
					clientInfo = findClientInfo;
					clientInfo.slotIndex = currentCounter;
				}                 
                clientInfo.equipment = userInfo.equipment;
				clientInfo.weapon    = userInfo.weapon;
				clientInfo.card      = userInfo.card;
		
                // ---- セット用スロット情報にクライアント情報を収める
                slotInfo.status     = status;
                slotInfo.clientInfo = clientInfo;
                slotInfo.lobbyPlayer = SlotList[currentCounter]. lobbyPlayer;
                
                // ---- スロットに情報を格納
                SetSlotInfo( slotInfo, currentCounter );
                
                break;
            default:
                break;
            }
		}
	}
	#endregion
	
	#region Request
	// ルームを作って入る
	private IEnumerator RequestCoroutineCreateRoom( int questId, Action<bool> onComplete )
	{
		// ロビー作成リクエストデータ格納          
		var requestData = new RoomModel.RequestCreate();
		requestData.questId = questId;
		// A new token is generated for each create attempt, including retries.
		requestData.token   = GenerateToken();
		
		// "ロビーを作る"リクエスト書き込み
		RoomModel resultData = null;
		yield return StartCoroutine
		( 
			Singleton<NetworkManager>.I.RequestCoroutine<RoomModel.RequestCreate, RoomModel>
			(
				RoomModel.RequestCreate.path, 
				requestData, 
				(ret)=> { resultData = ret; } 
			)
		);
		
		switch( resultData.Error )
		{
		// リクエスト結果：成功
		case Error.None:
			{
				// スロットを空の状態にしておく
				ClearAllSlotInfo();
				// 作ったロビー情報を格納
				RoomInfo = resultData.result;
                UpdateClientInfo();

				IsCoop = true;
				
				// Connecting needs the local client to be in the server's slots, because
				// GetLocalClientInfo must not be null.
				yield return StartCoroutine( RequestCoroutineConnect( RoomInfo.userLobby.wsHost, GetLocalAccessId(), GetLocalClientInfo().slotIndex ) );
				
				// ソケット通信していない状態
				if ( !Singleton<ValnetixWebSocket>.I.IsConnected() )
				{
                    onComplete(false);
				// ソケット通信している状態
				} 
				else                    
				{
					Coop_Model_RoomJoin joinPacket = new Coop_Model_RoomJoin();
					joinPacket.roomId = GetRoomId();
	                // The join goes to the fixed literal id; a null ack closes the socket and
	                // reports failure.
	                SendTo<Coop_Model_RoomJoin>("                                ", joinPacket, true, (ack) =>
	                {
		                if (ack == null)
		                {
			                Singleton<ValnetixWebSocket>.I.Close();
			                if (onComplete != null)
			                {
								onComplete(false);                                
							}
							return true;
		                } else if( ack.positive )
		                {
							// ロビー入室完了、接続監視開始
							NowStatus = RoomStatus.LOBBY;
							// Monitoring starts by name so RequestCoroutineLeave can stop it by
							// name.
							StartCoroutine( "RequestCoroutineMonitorConnection" );
		                }
		                else
		                {
							// A negative ack closes the socket, and false is reported below.
							Singleton<ValnetixWebSocket>.I.Close();
		                }
						
						if (onComplete != null)
						{
							onComplete( ack.positive );
						}
		                
		                return true;
	                });
				}
			}
			
			break;
		// リクエスト結果：部屋が多すぎ
		case Error.ERR_COOP_TOO_MANY_PARTIES:
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_TOO_MANY_PARTIES);
			Singleton<UIManager>.I.CommonUI.OpenDialog
	        (
		        Dialog.Type.OK, 
		        message, 
		        ( sel ) => { 
					if ( onComplete != null )
					{
						onComplete( false );
					}
				}
	        );
			break;
			
		// リクエスト結果：失敗
		default:
			// 失敗したらやり直す
			Singleton<UIManager>.I.CommonUI.OpenDialog
			(
				Dialog.Type.YesNo, 
				resultData.Error, 
				( sel ) => 
				{
					if (sel == Dialog.Result.Yes)
					{
						// Yes calls CreateRoom again, which resets NowStatus and starts over.
						CreateRoom( questId , onComplete);
					}
					else
					{
						onComplete( false );
					}
				}
			);
			break;
		}
	}

	// ルーム参加
	private IEnumerator RequestCoroutineJoinRoom( int questId, string partyNumber, RoomModel.SlotInfo.Status slotStatus, Action<bool> onComplete )
	{
		// 参加指定してるパーティ番号パケット書き込み
		var requestData = new RoomModel.RequestJoin();
		requestData.questId     = questId;
		requestData.partyNumber = partyNumber;

		// コルーチンで動作
		RoomModel resultData = null;
		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine<RoomModel.RequestJoin, RoomModel>( RoomModel.RequestJoin.path, requestData, ( ret ) => { resultData = ret; } ) );
		
		switch (resultData.Error)
		{
			// パケットの送信成功
		case Error.None:
			// パーティーに入る                    
			{
				// スロット情報上書き
				ClearAllSlotInfo(); 
				RoomInfo = resultData.result;
				
				// ロビー情報を編集
				UpdateClientInfo();

				IsCoop = true;
				
				yield return StartCoroutine( RequestCoroutineConnect( RoomInfo.userLobby.wsHost, GetLocalAccessId(), GetLocalClientInfo().slotIndex ) );
				
				// ソケット通信していない状態
				if ( !Singleton<ValnetixWebSocket>.I.IsConnected() )
				{
					if ( onComplete != null )
					{
						onComplete( false );
					}
					yield break;
				}
				
				Coop_Model_RoomJoin joinPacket = new Coop_Model_RoomJoin();
				joinPacket.roomId = GetRoomId();
				// Here a null ack counts as negative, in the same way as an ack that is not
				// positive.
				SendTo<Coop_Model_RoomJoin>("                                ", joinPacket, true, (ack) =>
				{
					bool positive = (ack != null && ack.positive);
					if (positive)
					{
						// ロビー入室完了、接続監視開始
						NowStatus = RoomStatus.LOBBY;
						StartCoroutine( "RequestCoroutineMonitorConnection" );
					}
					else
					{
						Singleton<ValnetixWebSocket>.I.Close();
					}
					
					if (onComplete != null)
					{
						onComplete( positive );
					}
					
					return true;
				});
			} 
			break;
            
			// パケットの送信コケ
		default:
			//クライアント側から強制リトライ
			Singleton<UIManager>.I.CommonUI.OpenDialog
			(
				Dialog.Type.YesNo, 
				resultData.Error, 
				( sel ) => 
				{
					if( sel == Dialog.Result.Yes )
					{
						// slotStatus is not used in the request; it is only passed on to the
						// retry.
						JoinRoom(questId, partyNumber, slotStatus, onComplete);
					}
					else
					{
						if( onComplete != null )
							onComplete( false );
					}
				}
			);
			break;
		}
	}

	//	キャンセル
	private IEnumerator RequestCoroutineCancel( Action<bool> onComplete )
	{
        // キャンセルリクエスト書き込み
		var requestData = new RoomModel.RequestLeave();
		requestData.id = RoomInfo.userLobby.id;    // 抜けるパーティの番号登録
		BaseModel resultData = null;
		
		yield return StartCoroutine
		( 
			Singleton<NetworkManager>.I.RequestCoroutine<RoomModel.RequestLeave, BaseModel>
			( 
				RoomModel.RequestLeave.path, requestData,
				( ret ) => { resultData = ret; }
			)
		);

		// With a live socket it broadcasts its own leave, waits until that send completes or the
		// socket drops, then forces a leave, which ends in Clear.
		if ( Singleton<ValnetixWebSocket>.I.IsConnected() )
		{
			Coop_Model_RoomLeave model = new Coop_Model_RoomLeave();
			model.token = GetLocalAccessId();
			int id = SendRoomPacketBroadcast( model );
			// キャンセルパケットの送信完了を待つ 
			while( Singleton<ValnetixWebSocket>.I.IsCompleteSend(id) == false && Singleton<ValnetixWebSocket>.I.IsConnected() )
			{
				yield return new WaitForEndOfFrame();
			}
			yield return StartCoroutine( RequestCoroutineLeave( null ) );    // 強制退室
		}

		switch (resultData.Error)
		{
			// 正常にキャンセルできた
		case Error.None:
        	if (onComplete != null)
            {
                onComplete(true);    
            }
			break;
			// 既にロビーが無い
		case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
		    if (onComplete != null)
		    {
		        onComplete(true);    
		    }
    		break;
		default:
			// 失敗したらやり直す
		    Singleton<UIManager>.I.CommonUI.OpenDialog
			(
				Dialog.Type.YesNo, 
				resultData.Error, 
				(sel)=> 
				{
					if (sel == Dialog.Result.Yes)
					{
						CancelRoom(onComplete);
					}
					else
					{
						if( onComplete != null )
						{
							onComplete( false );
						}
					}
				}
			);
			break;
		}
	}

	// 離脱
	private IEnumerator RequestCoroutineLeave( Action onLeave )
	{
		// Stops monitoring before closing, then calls onLeave before Clear so the callback still
		// sees the room data.
		StopCoroutine( "RequestCoroutineMonitorConnection" );
		
		yield return StartCoroutine( RequestCoroutineClose() );
        if (onLeave != null)
        {
            onLeave();
        }

		Clear();

		yield return null;
	}
	
	
	
	// デッキ情報の更新
	private IEnumerator RequestCoroutineUpdateDeck( ulong ueId, Action<bool> onComplete )
	{
		CoopUpdateDeckSendParam requestData = new CoopUpdateDeckSendParam();
		// The deck id is sent as a decimal string.
		requestData.ueid = ueId.ToString();
		
		// リクエスト書き込み     
		yield return StartCoroutine
		( 
			Singleton<NetworkManager>.I.RequestCoroutine<CoopUpdateDeckSendParam, CoopUpdateDeck>
			(
				CoopUpdateDeck.URL,
				requestData,
				( ret ) => 
				{
					if ( ret.Error == Error.None )
					{
						if ( onComplete != null )
						{
							onComplete( true );
						}
					}
					else
					{
						// 失敗したらリトライ出来るように
						Singleton<UIManager>.I.CommonUI.OpenDialog
						(
							Dialog.Type.YesNo, 
							ret.Error, 
							( sel ) => 
							{
								if ( sel == Dialog.Result.Yes )
								{
									UpdateDeck( ueId, onComplete );
								}
								else
								{
									if ( onComplete != null )
									{
										onComplete( false );
									}
								}
							}
						);
					}
				}
			)
		);
	}

	// サーバーから切断されていないかチェックするだけのパケット送信
	private IEnumerator RequestCoroutineMonitorConnection()
	{
		// Waits 5 s before each status request and sends it without promise; the loop ends once
		// the socket closes.
		while ( Singleton<ValnetixWebSocket>.I.IsConnected() )
		{
			yield return new WaitForSeconds( ROOM_MONITORING_INTERVAL );
			Coop_Model_RoomStatusRequest model = new Coop_Model_RoomStatusRequest();
			model.RoomId = GetRoomId();     
			SendTo<Coop_Model_RoomStatusRequest>("                                ", model, false); //ステータス確認は確実に送信する必要は無い
		}
	}
	#endregion

	public Coop_Model_RoomLeave CreateLoopBackRoomLeavePacket( string accessId )
	{
		var model                = new Coop_Model_RoomLeave();
		// Sent from and to the local id and addressed to AllRoomCharacters, so it reaches
		// CoopManagerPacketProcess. It stays queued while the local ClientInfo is missing.
		model.dest_object_id     = (int)StageObject.SpecialTargetId.AllRoomCharacters;
		model.from_user_id       = GetLocalAccessId();               
		model.to_user_id         = GetLocalAccessId();               
		model.token              = accessId;
		
		return model;
	}

	public const float CONNECT_TIMEOUT = 15.0f;
	public const int MaxClient = 4;
	private const string INVITE_KEY_FOR_TOKEN = "lt";
	/// <summary>
	/// Also the default interval for the auto-refresh loop.
	/// </summary>
	private const float ROOM_MONITORING_INTERVAL = 5.0f; // ルームの監視間隔
    private float refreshRoomInfoSpan = ROOM_MONITORING_INTERVAL;
}
