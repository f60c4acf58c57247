using UnityEngine;

public class BuildingSkipMenu : MonoBehaviour
{
	[SerializeField]
	private GameObject dialogObject;

	// タイトル
	[SerializeField]
	private UILabel titleLabel;

	// メッセージ
	[SerializeField]
	private UILabel msgLabel;

	// アクションボタン
	[SerializeField]
	private UIButton actionButton;

	// キャンセルボタン
	[SerializeField]
	private UIButton closeButton;

	// クリスタル
	[SerializeField]
	private UILabel cristalValueLabel;

	// 開いているかフラグ
	private bool bOpen;
	private int cristalNum;
	// 表示対象の建物
	private Building targetBuilding;

	// 閉じたときに呼ばれるコールバック
	private System.Action<bool, int> completeCallback;

	private void Start()
	{
	}

	private void Update()
	{
		if( !bOpen ) return;

		int cost = GetNeedCristal();
		if( 0 >= GetConstructionRemainingTime().Ticks || 0 >= cost ){
			Close();
			return;
		}

		if( cristalNum != cost ) UpdateInfo();
	}

	public void Open( Building target, System.Action<bool, int> onComplete = null )
	{
		if( null == target ) throw new System.Exception();
		targetBuilding = target;
		completeCallback = onComplete;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_SKIP_COMPLETE );

		UpdateInfo();

		actionButton.collider.enabled = true;
		actionButton.isEnabled = true;

		closeButton.collider.enabled = true;
		closeButton.isEnabled = true;

		gameObject.SetActive( true );
		bOpen = true;

		dialogObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo( dialogObject, iTween.Hash(
			"scale", Vector3.one,
			"islocal", true,
			"time", 0.1f,
			"easetype", iTween.EaseType.linear,
			"oncomplete", new System.Action(() => {
				var panels = dialogObject.GetComponentsInChildren<UIPanel>();
				foreach( var panel in panels ){
					panel.Refresh();
				}
			})
		));
	}

	public void Close()
	{
		if( !bOpen ) return;
		bOpen = false;
		gameObject.SetActive( false );

		if( null != completeCallback ) completeCallback( false, 0 );	// クローズ
		completeCallback = null;
	}

	//----------------------------------------
	// @brief 完成までの残り時間を取得
	//----------------------------------------
	private System.TimeSpan GetConstructionRemainingTime()
	{
		if( null == targetBuilding ) return System.TimeSpan.Zero;
		if( null == targetBuilding.Info ) return System.TimeSpan.Zero;
		if( string.IsNullOrEmpty( targetBuilding.Info.buildRestTime ) ) return System.TimeSpan.Zero;

		System.TimeSpan timeRest = System.TimeSpan.Parse( targetBuilding.Info.buildRestTime );
		System.TimeSpan timeEllapsed = new System.TimeSpan(System.DateTime.Now.Ticks - targetBuilding.ConstructStartTime.Ticks);	// 経過して完了した時間 
		return timeRest - timeEllapsed;	// あと何秒?
	}

	//----------------------------------------
	// @brief 時短ダイヤ取得
	//----------------------------------------
	public int GetNeedCristal()
	{
		// 完成にかかる残り時間×設定クリスタル単価を払う
		if( null == targetBuilding ) return 0;
		return (int)System.Math.Ceiling( GetConstructionRemainingTime().TotalSeconds / Singleton<GlobalDataManager>.I.townMaster.skipCrystalPerSecond );
	}

	//----------------------------------------
	// @brief 情報を更新
	//----------------------------------------
	private void UpdateInfo()
	{
		cristalNum = GetNeedCristal();
		cristalValueLabel.text = cristalNum.ToString();
		msgLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_SKIP_COMPLETE_MSG ), cristalNum );

		actionButton.collider.enabled = ( cristalNum <= Singleton<GlobalDataManager>.I.m_Player.status.crystal );
		actionButton.isEnabled = ( cristalNum <= Singleton<GlobalDataManager>.I.m_Player.status.crystal );
	}

	private void OnClickAction()
	{
		if( !bOpen ) return;
		if( GetNeedCristal() > Singleton<GlobalDataManager>.I.m_Player.status.crystal ){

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
		}
		else {
			gameObject.SetActive( false );
			if( null != completeCallback ) completeCallback( true, GetNeedCristal() );
		}
	}

	// 閉じる
	private void OnClickClose()
	{
		if( !bOpen ) return;
		Close();
	}
}
