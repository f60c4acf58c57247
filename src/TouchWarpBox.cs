/*
 * Warps on touch, but only while the stage manager is playing. When a player-layer stage object
 * that is neither a mirror nor a puppet enters the trigger, a box in mirror coop mode sends a
 * collide packet to the host; otherwise it calls the stage manager's warp-box handler directly. A
 * collide packet received through HandleCoopEvent also calls that handler, and other packets go to
 * the base.
 */
using UnityEngine;

/// <summary>
/// 触れたらワープするボックス
/// ボックスでワープすることを保証しない
/// </summary>
public class TouchWarpBox : StageEvent {

	[System.Serializable]
	public class SaveData : StageEvent.SaveData {
		/// <summary>
		/// -1 means unset; CreateSaveData copies the box's own ID alongside the base parameters.
		/// </summary>
		public int boxId = -1;
	}

	/// <summary>
	/// ボックスのID
	/// イベントにボックスのIDや、オブジェクトのIDを持たせると不具合が発生するため、
	/// ボックスごとにIDを固有に決めて担わせる
	/// </summary>
	public int boxId = -1;


	public TouchWarpBox.SaveData CreateSaveData() {
		TouchWarpBox.SaveData data = new TouchWarpBox.SaveData();
		data.SetParam (this);
		data.boxId = this.boxId;
		return data;
	}
		
	protected override void OnTriggerEnter(Collider collider)
	{
		// ゲーム中以外はスルー
		if (Singleton<StageManager>.I.StateContext.CurrentState.GetID () != (int)STAGE_MANAGER_STATE_ID.Playing) {
			return;
		}
		
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player")) {
			StageObject soGetter = collider.gameObject.GetComponent<StageObject>();
			if (soGetter == null) {
				return;
			}
			
			// MirrorやPuppetはスルー
			if (soGetter.IsMirror || soGetter.IsPuppet) {
				return;
			}
			
			
			// （協力プレイ時）Mirrorはホストに衝突を通知するだけ
			if( CoopMode == StageObject.CoopModeType.MIRROR ){
				Coop_Model_Collide collRes = new Coop_Model_Collide ();
				// The packet identifies both the touching object and this box by stage object ID.
				collRes.anotherObjectId = Singleton<StageManager>.I.GetStageObjectId (soGetter);
				collRes.dest_object_id = Singleton<StageManager>.I.GetStageObjectId (this);
				Singleton<CoopManager>.I.SendInGameEventPacketToHost (collRes);

			}else{

				// 協力プレイなし or Remoteはボックスを開ける
				Singleton<StageManager>.I.OnTouchWarpBox (this);
			}
		}
	}
	
	public override bool HandleCoopEvent( Coop_Model_Base model ){

		switch (model.packet_type) {
			case PACKET_TYPE.COLLIDE:
				Singleton<StageManager>.I.OnTouchWarpBox (this);
				break;
			default:
				return base.HandleCoopEvent( model );
		}

		// Returning true marks the collide packet as handled.
		return true;
	}

}
