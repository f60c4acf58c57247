using UnityEngine;

public class CarpenterAddMenu : MonoBehaviour
{
	// ダイアログ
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

	// 閉じるボタン
	[SerializeField]
	private UIButton closeButton;

	// クリスタル
	[SerializeField]
	private UILabel cristalValueLabel;

	// 開いているかフラグ
	private bool bOpen;

	private int cristalNum;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Open()
	{
		titleLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ADD_CARPENTER );

		actionButton.collider.enabled = true;
		actionButton.isEnabled = true;

		closeButton.collider.enabled = true;
		closeButton.isEnabled = true;

		gameObject.SetActive( true );

		UpdateInfo();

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
		dialogObject.transform.localScale = Vector3.one;
		gameObject.SetActive( false );
		bOpen = false;
	}

	//----------------------------------------
	// @brief 追加大工の時短クリスタル取得
	//----------------------------------------
	public int GetNeedCristal()
	{
		return Singleton<GlobalDataManager>.I.m_Player.town.crystalForCarpenter;
	}

	//----------------------------------------
	// @brief 情報を更新
	//----------------------------------------
	private void UpdateInfo()
	{
		cristalNum = GetNeedCristal();
		cristalValueLabel.text = cristalNum.ToString();
		msgLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ADD_CARPENTER_MSG ), cristalNum );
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
		else RequestAddCarpenter();
	}

	// リクエスト追加大工
	private void RequestAddCarpenter()
	{
		actionButton.collider.enabled	= false;
		actionButton.isEnabled			= false;

		closeButton.collider.enabled	= false;
		closeButton.isEnabled			= false;

		Singleton<TownManager>.I.RequestAddCarpenter(
			() => {
				actionButton.collider.enabled = true;
				actionButton.isEnabled = true;

				closeButton.collider.enabled = true;
				closeButton.isEnabled = true;

				Close();
			}
		);
	}

	// 閉じる
	private void OnClickClose()
	{
		if( !bOpen ) return;
		Close();
	}
}
