/*
 * Runs a stage door whose opening and closing conditions come from quest generation data. While
 * the door is closed, Update grows the closed timer and calls JudgeOpen; while it is open, Update
 * grows the open timer and calls JudgeClose. A met condition calls Open or Close, and the new
 * state drives the animator, writes isOpen and an open or close count to the quest door record,
 * and resets both timers. IsOpen reads that record first, so entering the state is what switches
 * Update to the other judge.
 */
using UnityEngine;
using System.Collections.Generic;


public class Door : PlacementObject
{
	/// <summary>
	/// Values start at 3 so they follow PlacementObject.StateID, where Idle, Crush and Pressing
	/// take 0 to 2; OPEN is 4 and Max is 5.
	/// </summary>
	public enum StateID
	{
		CLOSE = 3,
		OPEN,

		Max,
	}
	
	[System.Serializable]
	public new class SaveData : PlacementObject.SaveData
	{
		public bool			isDefaultOpen;
		public int			doorId = -1;
	}
	
	/// <summary>
	/// This state is entered by Open or by an incoming cooperative packet, and its OnEnter does the
	/// actual opening work.
	/// </summary>
	public class DoorStateOpen : PlacementObjectStateIdle
	{
		public bool		WithMessage { get; set; }
		
		public DoorStateOpen(Door p) : base(p)
		{
		}
		
		public override int GetID()
		{
			return (int)StateID.OPEN;
		}
		
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			Door door = owner as Door;
			if (door == null)
				return;
			
			if (WithMessage == true)
				Singleton<UIManager>.I.CommonUI.OpenLineDialog("扉が開く音がした");

			if (door.animator != null)
				door.animator.SetBool("isOpen", true);
			
			// リプレイ時
			if (door.baseData != null)
			{
				
				InGameManager.Door doorData = door.baseData as InGameManager.Door;
				
				if (doorData != null)
				{
					// Writing the record makes IsOpen report true, so the next Update runs
					// JudgeClose instead of JudgeOpen; openCount gates JudgeOpen case 5.
					doorData.isOpen = true;
					doorData.openCount++;
				}
			}
			
			// Both timers restart so that a timed condition counts from this transition, not from
			// time spent earlier in either state.
			door.openingTimer = 0.0f;
			door.closingTimer = 0.0f;
		}
		
		/// <summary>
		/// This flag lives on each state instance, and Open builds a new state on every call, so
		/// the obstacle refresh below happens once per opening.
		/// </summary>
		private bool			isMoving = true;
		public override IState Update()
		{
			IState	iRet = base.Update();
			
			if (isMoving == true)
			{
				Door	door = (owner as Door);
				// Waits until animator layer 0 is in the Opening state, then rebuilds the grid
				// obstacle graphs and stops checking.
				if (door.animator != null && door.animator.GetCurrentAnimatorStateInfo(0).IsName ("Opening") == true)
				{
					door.DoUpdateDynamicGridObstacle();
					isMoving = false;
				}
			}
			
			return iRet;
		}
	}
	
	/// <summary>
	/// Works like DoorStateOpen for closing: it clears the animator flag, marks the record closed,
	/// increments closeCount for JudgeClose case 5 and refreshes obstacles once Closing starts.
	/// </summary>
	public class DoorStateClose : PlacementObjectStateIdle
	{
		public bool		WithMessage { get; set; }
		
		public DoorStateClose(Door p) : base(p)
		{
		}
		
		public override int GetID()
		{
			return (int)StateID.CLOSE;
		}
		
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			Door door = owner as Door;
			if (door == null)
				return;
			
			if (WithMessage == true)
				Singleton<UIManager>.I.CommonUI.OpenLineDialog("扉が閉まる音がした");

			if (door.animator != null)
				door.animator.SetBool("isOpen", false);
			
			// リプレイ時
			if (door.baseData != null)
			{
				
				InGameManager.Door doorData = door.baseData as InGameManager.Door;
				
				if (doorData != null)
				{
					doorData.isOpen = false;
					doorData.closeCount++;
				}
			}
			
			door.openingTimer = 0.0f;
			door.closingTimer = 0.0f;
		}
		
		private bool			isMoving = true;
		public override IState Update()
		{
			IState	iRet = base.Update();
			
			if (isMoving == true)
			{
				Door	door = (owner as Door);
				if (door.animator != null && door.animator.GetCurrentAnimatorStateInfo(0).IsName ("Closing") == true)
				{
					door.DoUpdateDynamicGridObstacle();
					isMoving = false;
				}
			}
			
			return iRet;
		}
	}
	
	private Animator	animator;
	public bool			isDefaultOpen = false;
	public int			doorId = -1;
	
	/// <summary>
	/// Holds the grid obstacles found on child colliders in Start; DoUpdateDynamicGridObstacle
	/// refreshes each of them when a door animation begins.
	/// </summary>
	List< DynamicGridObstacle > dgos = new List< DynamicGridObstacle >();
	
	/// <summary>
	/// Seconds of TimeManager 3D time spent open and spent closed since the last state entry, read
	/// by the timed judge cases.
	/// </summary>
	protected float openingTimer;
	protected float closingTimer;
	
	public Door() {}
	
	public SaveData CreateSaveData()
	{
		SaveData sd = new SaveData();
		
		sd.SetParam(this);
		
		sd.doorId 			= doorId;
		sd.isDefaultOpen	= isDefaultOpen;
		
		return sd;
	}
	
	protected override void Awake()
	{
		base.Awake();

		StateContext = new DoorStateContext();
		
		animator = GetComponent< Animator >();

		// The room owner's door is ORIGINAL and runs its own judgements; on other clients it is
		// MIRROR, so their Open and Close return at once.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				CoopMode = CoopModeType.ORIGINAL;
			}
			else
			{
				CoopMode = CoopModeType.MIRROR;
			}
		}
	}
	
	public void SetupQuestData(InGameManager.Door data)
	{
		baseData = data;
	}
	
	// ドアパーツすべてに動的障害物を設定する.
	public virtual void SetupDynamicGridObstacle()
	{
		// Must run before Start, because Start only collects obstacles already present on child
		// colliders; obstacles added later are never refreshed by this door.
		foreach(Collider collider in GetComponentsInChildren<Collider>())
		{
			collider.gameObject.AddComponent< DynamicGridObstacle >();
		}
	}
	
	protected override void Start()
	{
		base.Start();

		foreach(Collider collider in GetComponentsInChildren< Collider >())
		{
			DynamicGridObstacle	dgo = collider.gameObject.GetComponent< DynamicGridObstacle >();
			if (dgo == null)
				continue;

			dgo.updateError = 0.01f;
			
			dgos.Add(dgo);
		}
		
		// A door that the record or animator already marks as open re-enters the open state
		// silently, which also re-applies the animator flag.
		if (IsOpen == true)
		{
			Open(false);
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (baseData == null)
			return;

		InGameManager.Door	doorData = baseData as InGameManager.Door;
		if (doorData.generateData == null)
			return;
		
		// Only doors with generation data are judged, and exactly one timer advances per frame.
		if (IsOpen == false)
		{
			closingTimer += Singleton<TimeManager>.I.DeltaTime3D;
			JudgeOpen();
		}
		else
		{
			openingTimer += Singleton<TimeManager>.I.DeltaTime3D;
			JudgeClose();
		}
	}

	public void DoUpdateDynamicGridObstacle()
	{
		dgos.ForEach((dgo) =>
		{
			dgo.DoUpdateGraphs();
		});
	}

	
	public void JudgeOpen()
	{
		if (Singleton<InGameManager>.IsValid() == false)
			return;

		if (baseData == null)
			return;

		InGameManager.Door	doorData = baseData as InGameManager.Door;
		if (doorData.generateData == null)
			return;
		
		// open0 selects the condition type. open0_val1 is a group, switch or event id, or a time
		// in seconds. open0_val2 is a required count, where -1 means all.
		switch(doorData.generateData.open0)
		{
		case 0: // 開かない.
			break;
		case 1: // エネミー撃破.
			// クエスト内で定義されたグループIDのエネミーデータ一覧を取得し、
			// 消滅状態(死んでる or 未発生)のデータ数を数える.
			List< InGameManager.Enemy >	enemyDatas = InGameManager.I.GetEnemyDatasFromGroup(StageManager.I.CurrentStage.data.stageId, doorData.generateData.open0_val1);
			
			int deadEnemyNum = 0;
			foreach (InGameManager.Enemy data in enemyDatas)
			{
				if (data.IsAlive == false)
					deadEnemyNum++;
			}
			

			// 消滅数が-1の場合は全て倒した時.
			if (doorData.generateData.open0_val2 == -1)
			{
				// With -1, every enemy in the group must be gone; an empty group satisfies this at
				// once, since 0 <= 0.
				if (enemyDatas.Count <= deadEnemyNum)
					Open(true);
			}
			// それ以外は指定した数を超えた時.
			else if (doorData.generateData.open0_val2 <= deadEnemyNum)
			{
				Open(true);
			}
				
			break;
		case 2: // スイッチ起動.
			List< SwitchBase >	switchs = StageManager.I.GetSwitchs(doorData.generateData.open0_val1);
			
			int	needonNum = doorData.generateData.open0_val2;
			if (needonNum == -1)
				needonNum = switchs.Count;
			
			int	onNum = 0;
			foreach(SwitchBase sw in switchs)
			{
				if (sw.IsValid == true)
					onNum++;
			}
			
			// This needs an exact match: with open0_val2 = 2 and three switches on, 3 != 2 and the
			// door stays closed; with -1 and no switches, 0 == 0 opens it.
			if (needonNum == onNum)
			{
				Open(true);
			}
			break;
		case 3: // 一定時間経過.
			// closingTimer restarted at the last state entry, so open0_val1 = 5 opens the door
			// five seconds after it last closed.
			if (closingTimer >= doorData.generateData.open0_val1)
			{
				Open(true);
			}
			break;
		case 4: // スイッチ停止.
			List< SwitchBase >	switchs2 = StageManager.I.GetSwitchs(doorData.generateData.open0_val1);
			
			int	needonNum2 = doorData.generateData.open0_val2;
			if (needonNum2 == -1)
				needonNum2 = switchs2.Count;
			
			int	onNum2 = 0;
			foreach(SwitchBase sw in switchs2)
			{
				if (sw.IsValid == false)
					onNum2++;
			}
			
			if (needonNum2 == onNum2)
			{
				Open(true);
			}
			break;
		// This case only acts while openCount is 0, so once the door has opened by any means it
		// stops firing; one matching stage event that reports IsTouchTrigger is enough.
		case 5: // 踏破フラグ
			// 開閉回数 ０の時だけ処理.
			if (doorData.openCount > 0)
				break;

			// イベントから条件を満たす踏破トリガー一覧を抽出する.
			List< StageEvent >	touchTriggers = new List< StageEvent >();
			foreach (StageObject stageObject in StageManager.I.stageObjects)
			{
				StageEvent eventObject = stageObject as StageEvent;
				if (eventObject == null)
					continue;
				
				if (eventObject.EventID != doorData.generateData.open0_val1)
					continue;

				touchTriggers.Add(eventObject);
			}
			
			bool	isTouch = false;
			foreach (StageEvent touchTrigger in touchTriggers)
			{
				// 一つでも踏破状態だったら終了.
				if (touchTrigger.IsTouchTrigger == true)
				{
					isTouch = true;
					break;
				}
			}
			
			// 踏破成功時.
			if (isTouch == true)
			{
				Open(true);
			}
			break;
		}
	}
	
	public void JudgeClose()
	{
		InGameManager.Door	doorData = baseData as InGameManager.Door;
		if (doorData.generateData == null)
			return;

		switch(doorData.generateData.close0)
		{
		case 0: // 開かない.
			break;
		case 1: // エネミー撃破.
			// クエスト内で定義されたグループIDのエネミー一覧を取得し、死亡数を数える.
			List< Character >	enemies = CharacterManager.I.GetEnemiesFromGroup(doorData.generateData.close0_val1);
			int deadEnemyNum = 0;
			foreach (Character character in enemies)
			{
				if (character.IsAlive() == false)
					deadEnemyNum++;
			}
			
			// close0_val2 = -1 uses the list size; otherwise it is a minimum, so with 2 required
			// and three dead the door closes, since 2 <= 3.
			int enemyNum = (doorData.generateData.close0_val2 == -1)? enemies.Count: doorData.generateData.close0_val2;
			if (enemyNum <= deadEnemyNum)
				Close(true);
			break;
		case 2: // スイッチ起動.
			List< SwitchBase >	switchs = StageManager.I.GetSwitchs(doorData.generateData.close0_val1);
			
			int	needonNum = doorData.generateData.close0_val2;
			if (needonNum == -1)
				needonNum = switchs.Count;
			
			int	onNum = 0;
			foreach(SwitchBase sw in switchs)
			{
				if (sw.IsValid == true)
					onNum++;
			}
			
			if (needonNum == onNum)
			{
				Close(true);
			}
			break;
		case 3: // 一定時間開いた.
			if (openingTimer >= doorData.generateData.close0_val1)
			{
				Close(true);
			}
			break;
		case 4: // スイッチ停止.
			List< SwitchBase >	switchs2 = StageManager.I.GetSwitchs(doorData.generateData.close0_val1);
			
			int	needonNum2 = doorData.generateData.close0_val2;
			if (needonNum2 == -1)
				needonNum2 = switchs2.Count;
			
			int	onNum2 = 0;
			foreach(SwitchBase sw in switchs2)
			{
				if (sw.IsValid == false)
					onNum2++;
			}
			
			if (needonNum2 == onNum2)
			{
				Close(true);
			}
			break;
		case 5: // 踏破フラグ
			// 開閉回数 ０の時だけ処理.
			if (doorData.closeCount > 0)
				break;

			// イベントから条件を満たす踏破トリガー一覧を抽出する.
			List< StageEvent >	touchTriggers = new List< StageEvent >();
			foreach (StageObject stageObject in StageManager.I.stageObjects)
			{
				StageEvent eventObject = stageObject as StageEvent;
				if (eventObject == null)
					continue;
				
				if (eventObject.EventID != doorData.generateData.close0_val1)
					continue;

				touchTriggers.Add(eventObject);
			}
			
			bool	isTouch = false;
			foreach (StageEvent touchTrigger in touchTriggers)
			{
				// 一つでも踏破状態だったら終了.
				if (touchTrigger.IsTouchTrigger == true)
				{
					isTouch = true;
					break;
				}
			}
			
			// 踏破成功時.
			if (isTouch == true)
			{
				Close(true);
			}
			break;
		}
	}
	
	public virtual void Open(bool withMessage)
	{
		// Mirror clients never change state here; their door state is set through HandleCoopEvent.
		if (CoopMode == CoopModeType.MIRROR) return;
		DoorStateOpen		state = new DoorStateOpen(this);
		state.WithMessage		= withMessage;
		StateContext.SetState(state);
	}
	
	public virtual void Close(bool withMessage)
	{
		if (CoopMode == CoopModeType.MIRROR) return;
		DoorStateClose		state = new DoorStateClose(this);
		state.WithMessage		= withMessage;
		StateContext.SetState(state);
	}
	
	/// <summary>
	/// The quest record takes precedence when set, which covers replays; otherwise the animator's
	/// isOpen flag is used, and a door with neither reads as closed.
	/// </summary>
	public virtual bool IsOpen
	{
		get
		{
			// リプレイ時
			if (baseData != null)
			{
				
				InGameManager.Door	doorData = baseData as InGameManager.Door;
				
				return doorData.isOpen;
			}

			if (animator != null)
				return animator.GetBool("isOpen");
			
			return false;
		}
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		// Door packets are turned into states and applied directly, and the method returns true;
		// other packet types go to the base handler.
		switch (model.packet_type)
		{
		case PACKET_TYPE.DOOR_OPEN:
		{
			var packet = model as Coop_Model_DoorOpen;	
			var state = packet.ToState ();

			StateContext.SetState (state, false);
			break;
		}
		case PACKET_TYPE.DOOR_CLOSE:
		{
			var packet = model as Coop_Model_DoorClose;
			var state = packet.ToState ();

			StateContext.SetState (state, false);
			break;
		}
		default:
			return base.HandleCoopEvent (model);
		}
		return true;
	}
}
