using UnityEngine;

public class CarpenterMenu : MonoBehaviour
{
	// 大工屋敷
	[SerializeField]
	private GameObject	carpenterObject;

	// 大工増やすボタン
	[SerializeField]
	private UIButton addCarpenterButton;

	// 大工人数
	[SerializeField]
	private UILabel carpenterValueLabel;

	// 大工追加
	[SerializeField]
	private CarpenterAddMenu carpenterAddMenu;

	public void ScreenIn( float time = 1.0f )
	{
		if( 0 == time ){
			carpenterObject.transform.localPosition = Vector3.zero;
		}
		else{
			carpenterObject.transform.localPosition = new Vector3( -300.0f, 0.0f );
			iTween.MoveTo( carpenterObject.gameObject, iTween.Hash(
				"position", Vector3.zero,
				"islocal", true,
				"time", time,
				"easetype", iTween.EaseType.easeOutExpo,
				"oncomplete", new System.Action( () => {
					var panels = carpenterObject.gameObject.GetComponentsInChildren<UIPanel>();
					foreach( var panel in panels ){
						panel.Refresh();
					}
				})
			));
		}
	}

	public void ScreenOut( float time = 1.0f )
	{
		if( 0 == time ){
			carpenterObject.transform.localPosition = new Vector3( -300.0f, 0.0f );
		}
		else{
			carpenterObject.transform.localPosition = Vector3.zero;
			iTween.MoveTo( carpenterObject.gameObject, iTween.Hash(
				"position", new Vector3( -300.0f, 0.0f ),
				"islocal", true,
				"time", time,
				"easetype", iTween.EaseType.easeOutExpo 
			));
		}
	}

	public void Refresh()
	{
		if( Singleton<GlobalDataManager>.I.townMaster.carpenterNumMax > Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum ){
			addCarpenterButton.collider.enabled = true;
			addCarpenterButton.isEnabled = true;
		}
		else{
			addCarpenterButton.collider.enabled = false;
			addCarpenterButton.isEnabled = false;
		}

		carpenterValueLabel.text = ( Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum
		                   - Singleton<TownManager>.I.GetWorkCarpenters()
		                   ).ToString() + "/" + Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum.ToString() ;
	}

	// 大工を増やすボタンが押された
	private void OnButtonCarpenter()
	{
		// 大工追加ダイアログを開く
		carpenterAddMenu.Open();
	}
}
