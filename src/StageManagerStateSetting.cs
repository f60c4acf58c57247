/*
 * Setup state. Start hides the stick, clears the kept time and asks the owner to build the current
 * stage asynchronously. In solo play the state moves to stage-in as soon as the build completes.
 * In coop, completion only marks this player as set up, and Update moves to stage-in once every
 * player has reported in. If 90 seconds of UI time pass first, the match is stopped, a loop-back
 * room-leave packet for the local player is processed, and the state then moves to stage-in.
 */
using UnityEngine;

/// <summary>
/// セットアップステート
/// </summary>
public class StageManagerStateSetting : StageManagerStateBase {

	private float elapsedTimer;

	/// <summary>
	/// Makes the timeout stop the match only once, even though Update keeps running until the stop
	/// callback fires.
	/// </summary>
	private bool isStopMatchRequested;

	/// <summary>
	/// Measured in seconds of UI delta time. For example, at 60 updates a second it triggers after
	/// about 5400 updates.
	/// </summary>
	private const float COOP_SETTING_TIME_OUT = 90f;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="sm">StageManager</param>
	public StageManagerStateSetting(StageManager sm) : base(sm) { }

	public override int GetID() { return (int)STAGE_MANAGER_STATE_ID.SETTING; }
	
	/// <summary>
	/// 開始
	/// </summary>
	public override void Start() {
		//バーチャルスティック非表示
		if(Singleton<InGameManager>.IsValid()){
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( false );
		}

		owner.ClearKeepTime();
		owner.CreateAsyncStageRequest( Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId], OnCompleteSetting );
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	/// <returns>自分、または事前に設定したステート</returns>
	public override IState Update() {

		// Keeps the base result, so a state set beforehand is still returned.
		IState state = base.Update();

		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if( isCoop ){
			if( Singleton<CoopManager>.I.IsValidPlayersSettingCompleteStatus() ){
      			owner.StateContext.SetState(new StageManagerStateStageIn(owner));
			}else{
				if( !isStopMatchRequested && COOP_SETTING_TIME_OUT <= elapsedTimer ){
					isStopMatchRequested = true;
					// 時間切れなのでCoop Matchを解消
					Singleton<CoopManager>.I.StopMatch(()=>{

						// 自分宛てのRoomLeaveパケットを作成して処理する
						Coop_Model_RoomLeave roomLeave = Singleton<CoopManager>.I.CreateLoopBackRoomLeavePacket( Singleton<CoopManager>.I.GetLocalAccessId() );
						// The leave packet goes to the lobby handler or the in-game handler,
						// depending on where the coop manager is; if it is in neither, the packet
						// is not processed.
						if( Singleton<CoopManager>.I.IsInLobby() ){
							Singleton<CoopManager>.I.ProcessRoomRoomLeavePacket( roomLeave );	
						}else if( Singleton<CoopManager>.I.IsInGame() ){
							Singleton<CoopManager>.I.ProcessInGameRoomLeavePacket( roomLeave );
						}
						
						owner.StateContext.SetState(new StageManagerStateStageIn(owner));
					});
				}
			}
		}

		// The timer advances after the checks, so a timeout is acted on one update after it is
		// reached.
		elapsedTimer += Singleton<TimeManager>.I.DeltaTimeUI;
		return state;
	}
	
	/// <summary>
	/// 設定完了
	/// </summary>
	private void OnCompleteSetting() {

		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if( isCoop ){
			// 協力プレイ時は、設定完了ステータスに入れる
			Singleton<CoopManager>.I.SetSettingCompleteStatus();

		}else{
      		owner.StateContext.SetState(new StageManagerStateStageIn(owner));
		}
	}
}
