/*
 * First stage-manager state. It hides the virtual stick if the in-game manager exists, opens the
 * coop status dialog in coop, and starts loading stage data asynchronously. Update holds this
 * state. The load callback switches to the setting state, which places the stage objects.
 */
using UnityEngine;

/// <summary>
/// ステージ初期設定
/// OnExit時点では、INGAMEシーンの非同期読み込みが完了していないため
/// この状態でステージを生成するとシェーダーが正しくアタッチされない。
/// 初期設定ステートではINGAMEシーンが読み込まれるのを待って、読み込まれていれば初めてセットアップステートに進む。
/// </summary>
public class StageManagerStateFirstSetting : StageManagerStateBase {
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="sm">StageManager</param>
	public StageManagerStateFirstSetting(StageManager sm) : base(sm) { }
	
	public override int GetID() { return (int)STAGE_MANAGER_STATE_ID.FIRST_SETTING; }
	
	public override void Start() {
		
		//バーチャルスティック非表示
		if(Singleton<InGameManager>.IsValid()){
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( false );
			
		}


		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if( isCoop ){
			// coop情報のアイコンを表示
			Singleton<UIManager>.I.CommonUI.OpenCoopStatusDialog();
		}
		
		//ステージデータの読み込み開始
		owner.LoadAsyncStageDataRequest( () => OnCompleteSetting() );
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	/// <returns>事前に設定したステート</returns>
	public override IState Update() {
		// No state is returned from here; the transition comes only from OnCompleteSetting, once
		// loading finishes.
		return this;
	}
	
	/// <summary>
	/// 設定完了
	/// </summary>
	public void OnCompleteSetting() {

		//ステージのオブジェクト配置を行う
		owner.StateContext.SetState(new StageManagerStateSetting(owner));
	}
}
