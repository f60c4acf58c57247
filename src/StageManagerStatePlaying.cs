/*
 * Main play state. Start shows the virtual stick with its move circle hidden, keeps time,
 * re-enables the local character's controller and activates the stage event listener. Each update
 * checks event triggers and adds 3D delta time to the play timer. Unlike the base, it reports
 * input as enabled.
 */
using UnityEngine;

/// <summary>
/// ゲーム中ステート
/// </summary>
public class StageManagerStatePlaying : StageManagerStateBase {
  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="sm">StageManager</param>
  public StageManagerStatePlaying(StageManager sm) : base(sm) {}

  public override int GetID() { return (int)STAGE_MANAGER_STATE_ID.Playing; }
	
	public override void Start(){
		//バーチャルスティック表示
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( true );
		Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();

		owner.KeepTime();
		if (Singleton<CharacterManager>.I.myChara != null) {
			// Turns movement back on; the stage change state turns this controller off.
			Singleton<CharacterManager>.I.myChara.characterController.enabled = true;
		}

		if (owner.StageEventListener != null) {
			owner.StageEventListener.gameObject.SetActive (true);
		}

  }

	public override IState Update()
	{

		owner.UpdateEventTrigger (false);


		// プレイ経過時間計測
		Singleton<InGameManager>.I.playingTimer += Singleton<TimeManager>.I.DeltaTime3D;
		return this;
	}

	public override bool IsInputEnable() {
		return true;
	}
}
