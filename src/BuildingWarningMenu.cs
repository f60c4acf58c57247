using UnityEngine;

public class BuildingWarningMenu : MonoBehaviour
{
	// ダイアログ
	[SerializeField]
	private GameObject dialogObject;

	// タイトル
	[SerializeField]
	private UILabel titleLabel;

	// 本文
	[SerializeField]
	private UILabel infoLabel;

	private System.Action<bool> completeCallback;

	public void Open( string msg, System.Action<bool> onComplete = null )
	{
		completeCallback = onComplete;
		infoLabel.text = msg;

		gameObject.SetActive( true );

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
	}

	// OK
	private void OnClickAction()
	{
		Close();
		if( null != completeCallback ) completeCallback( true );
	}

	// 閉じる
	private void OnClickClose()
	{
		Close();
		if( null != completeCallback ) completeCallback( false );
	}
}
