/*
 * Stage transition state. On entry it records the next stage and event IDs and stops the local
 * character. It also stops the current BGM if the next stage's default track differs, using the
 * second track when the last difficulty was hard, and notes whether the next stage is a boss
 * stage. Start collects every dropped item. Update fades out for a boss stage or crossfades
 * otherwise, then idles living characters with gravity off, cleans up and returns a new setting
 * state. The owner's stage-change flag is set in Start and cleared on exit.
 */
using UnityEngine;

/// <summary>
/// ステージ遷移
/// </summary>
public class StageManagerStateStageChange : StageManagerStateBase {
	/// <summary>
	/// ステップ
	/// </summary>
	private enum Step {
		Crossfade,
		Fading,
		PlayerIdle,
		Destroy,
		Max,
	}
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="sm">StageManager</param>
	public StageManagerStateStageChange(StageManager sm) : base(sm) { }
	
	private Step step;
	/// <summary>
	/// Must be set before the state is entered: OnEnter reads StageId and EventId, and Direction
	/// orients the crossfade plane.
	/// </summary>
	public int StageId { get; set; }
	public int EventId { get; set; }
	public Vector3 Direction { get; set; }
	
	private bool isNextBossStage;
	
	public override int GetID() { return (int)STAGE_MANAGER_STATE_ID.STAGECHANGE; }
	
	public override void OnEnter(IState prev_state) {
		
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( false );
		
		//ステージID更新
		Singleton<InGameManager>.I.currentStageId = StageId;
		owner.StartEventId = this.EventId;
		
		//プレイヤーの移動停止
		if(Singleton<CharacterManager>.I.myChara != null){
			Singleton<CharacterManager>.I.myChara.characterController.enabled = false;
		}
		
		// 次のステージで再生するBGMと現在再生しているBGMを比較して
		// 変わっていたら現在再生しているBGMを停止する
		SoundManager.BGM currentBGM = SoundManager.BGM.None;
		// A track name that is not a BGM enum member throws and is swallowed, leaving None, so the
		// BGM stops unless the last index is also None.
		try{
			if(Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard){
				currentBGM = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM),Singleton<InGameManager>.I.stages[StageId].map.DefaultBgmID2);	
			}
			else{
				currentBGM = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM),Singleton<InGameManager>.I.stages[StageId].map.DefaultBgmID);	
			}
		}
		catch{
		}
		
		if(currentBGM != Singleton<SoundManager>.I.m_LastBgmIndex){
			Singleton <SoundManager >.I.StopBGM(0.5f);
		}
		isNextBossStage = Singleton<InGameManager>.I.stages[StageId].map.IsBoss;
	}
	
	public override void Start() {
		foreach (DropItem i in owner.dropItems) {
			i.ItemGet();
		}
		// The list is cleared after the loop rather than inside it.
		owner.dropItems.Clear();
		//バーチャルスティック非表示
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( false );
		
		//ステージ遷移開始
		owner.IsWhileStageChange = true;
		
		step = Step.Crossfade;
	}
	
	public override IState Update() {
		
		switch (step){
		case Step.Crossfade:
			if(isNextBossStage){
				Singleton<TransitionManager>.I.FadeOut(0.0f, 0.4f, null, OnCompleteFadeOut);
				step = Step.Fading;
			}
			else {
				// クロスフェード開始
				Singleton<TransitionManager>.I.CaptureCrossFade ();
				Singleton<TransitionManager>.I.EnableCrossFadePlane (this.Direction);
				// The crossfade path advances at once; the boss path waits in Fading for the
				// fade-out callback.
				OnCompleteFadeOut ();
			}
			break;
		case Step.Fading: break;
		case Step.PlayerIdle:
			foreach (Character c in Singleton<CharacterManager>.I.GetCharas()) {
				if (c == null) {continue;}
				// Gravity is turned off for every non-null character, dead or alive; only living
				// ones are forced idle.
				c.IsGravity = false;
				if (c.IsDead()) {
					continue;
				}
				c.Idle(false);
			}
			step = Step.Destroy;
			break;
		case Step.Destroy:
			// Returning the setting state rebuilds the stage from the currentStageId set in
			// OnEnter.
			owner.Cleanup();							//ここでステージ遷移の遷移先準備
			return new StageManagerStateSetting(owner);
		}
		return this;
	}
	
	/// <summary>
	/// フェードアウト完了
	/// </summary>
	private void OnCompleteFadeOut() {
		step = Step.PlayerIdle;
	}
	
	public override void OnExit(IState next_state) {
		//ステージ遷移終了
		owner.IsWhileStageChange = false;
	}
}
