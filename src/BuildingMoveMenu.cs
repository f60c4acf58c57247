using UnityEngine;

public class BuildingMoveMenu : MonoBehaviour
{
	//----------------------------------------
	// @brief 選択中の建物ステータスタイプ
	//----------------------------------------
	public enum SelectType{
		Decide,	// 決定
		Cancel,	// キャンセル
	}

	//----------------------------------------
	// @brief 見本
	//----------------------------------------
	[SerializeField]
	private GameObject buttons;

	[SerializeField]
	private UIButton decisionButton;
	//----------------------------------------
	// @brief 操作中の建物
	//----------------------------------------
	private Building targetBuilding;

	//----------------------------------------
	// @brief 選択したタイプ
	//----------------------------------------
	public	SelectType	selectType = SelectType.Cancel;

	void LateUpdate()
	{
		if( null == targetBuilding ) return;

		selectType = SelectType.Cancel;

		// 設置状態の確認
		if( decisionButton.isEnabled != Singleton<TownManager>.I.IsEnablePlacement( targetBuilding ) ){
			decisionButton.isEnabled 			= decisionButton.collider.enabled 	= Singleton<TownManager>.I.IsEnablePlacement( targetBuilding );
		}

		// ズームに合わせて縮尺変更
		var pCamera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		Polar polar = pCamera.GetCurrentModePolar();
		if( TownCamera.kMaxDistance / 2.0f < polar.d ){
			float scale = ( TownCamera.kMaxDistance / 2.0f ) / polar.d;
			buttons.transform.localScale = new Vector3( scale, scale );
		}
		else{
			buttons.transform.localScale = Vector3.one;
		}

		// 位置更新
		Vector3 pos = targetBuilding.transform.position;
		float hx = targetBuilding.GridX * 2.0f * 0.5f;
		float hz = targetBuilding.GridX * 2.0f * 0.5f;
		Vector3 worldPosRoot3D = pos;
		worldPosRoot3D.x += hx;
		worldPosRoot3D.y += 4.0f;	// 4f決め打ち
		worldPosRoot3D.z += hz;
		
		Vector3 screenPosRoot3D = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint( worldPosRoot3D );
		Vector3 worldPosRoot2D = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint( screenPosRoot3D );
		worldPosRoot2D.z = 0;
		buttons.transform.position = worldPosRoot2D;
	}

	public void Open( Building build )
	{
		targetBuilding = build;

		// 倉庫以外はボタンを表示しない
		if( Building.MoveMode.BuildingMove == build.MoveStateMode ){
			buttons.SetActive( false );
		}
		else{
			buttons.SetActive( true );
		}
		gameObject.SetActive( true );
	}
	public void Close()
	{
		targetBuilding = null;
		gameObject.SetActive( false );
	}

	// キャンセル
	void OnClickCancel()
	{
		// 倉庫ならこのままキャンセルを選べる
		if( Building.MoveMode.StorageMove == targetBuilding.MoveStateMode ){
			Singleton<UIManager>.I.CommonUI.OpenDialog( 
				Dialog.Type.YesNo,
				Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_CANCEL_BUILDING ),
				( result ) => {
					if( Dialog.Result.Yes == result ){
						selectType = SelectType.Cancel;
						var pTownManager = Singleton<TownManager>.I;
						pTownManager.DestroyBuilding( targetBuilding );	//リストから取除くのはDestroyBuildingの中でやる
						Close();
					}
				}
			);
		}
		else{
			// 移動
			selectType = SelectType.Cancel;
			targetBuilding.OnMovingEnd();
			Close();
		}

	}
	// 決定
	void OnClickDecide()
	{
		BuildingModel.BuildingInfo info = targetBuilding.Data.cityBuildlingLevelMasterArr.Find(
			o => o.bLevel == targetBuilding.Level
			);

		// 資金が足りるかどうか
		if( info.crystal > Singleton<GlobalDataManager>.I.m_Player.status.crystal ){ 

			// クリスタルを増やす？
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.YesNo,
				Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY ),
				( result ) => {
					if( Dialog.Result.Yes == result ){
						var prefab = Resources.Load( "UI/Prefabs/UI_Purchase" ) as GameObject;
						GameObject inst = (GameObject)GameObject.Instantiate( prefab );
						inst.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
						inst.transform.localScale = Vector3.one;
						inst.transform.localPosition = Vector3.zero;
						var pui = inst.GetComponent<UI_Purchase>();
						pui.m_OnClose = ( bPurchased ) => {
							Destroy(pui.gameObject);
						};
					}
				}
			);
			return;
		}

		// 大工が足りているか
		if( !Singleton<TownManager>.I.CheckCarpentersFree() ) return;

		// 建築ステータスの場合
		if(
			Building.MoveMode.StorageMove != targetBuilding.MoveStateMode &&
			!Singleton<TownManager>.I.CheckBuildingMaterial( targetBuilding.Data, targetBuilding.Level ) 
		  ) return;

		// 移動
		selectType = SelectType.Decide;
		targetBuilding.OnMovingEnd();

		Close();
	}
}
