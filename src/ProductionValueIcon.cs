using UnityEngine;

public class ProductionValueIcon : MonoBehaviour
{
	// 金貨オブジェクト
	[SerializeField]
	private GameObject goldObject;

	private Building targetBuilding;
	private float alphaValue;
	private bool bShow;
	private bool bProcess;

	void LateUpdate()
	{
		// ターゲットがいれば移動
		if( null != targetBuilding ){
			Vector3 pos = targetBuilding.ModelObject.transform.position;
			pos.y += 4.0f;
			Vector3 worldPosRoot3D = pos;
			
			Vector3 screenPosRoot3D = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint( worldPosRoot3D );
			Vector3 worldPosRoot2D = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint( screenPosRoot3D );
			worldPosRoot2D.z = 0;
			transform.position = worldPosRoot2D;
		}

		// 処理無し
		if( !bProcess ) return;

		// 透明度更新
		UpdateSpriteAlpha();

		// 表示
		if( bShow ){
			if( 1.0f <= alphaValue ){
				// 表示完了
				bProcess = false;
			}
			else{
				alphaValue += 0.2f;
			}
		}
		// 消す
		else{
			if( gameObject.activeInHierarchy ){
				if( 0 >= alphaValue ){
					// 消えたので非表示処理
					gameObject.SetActive( false );
					targetBuilding = null;
					bProcess = false;
				}
				else{
					alphaValue -= 0.2f;
				}
			}
		}
	}

	//----------------------------------------
	// @brief 表示状態に合わせて透明度を更新
	//----------------------------------------
	private void UpdateSpriteAlpha()
	{
		var sprites = GetComponentsInChildren<UISprite>();
		foreach( var sp in sprites ){
			sp.alpha = alphaValue;
		}
	}

	//----------------------------------------
	// @brief 表示、非表示
	//----------------------------------------
	public void Show( bool show, Building target = null )
	{
		// いつでも送られているかもしれないので何もしなくていいケースがある
		if( show == bShow ) return;

		// 非表示の時にオブジェクトをセットしないと見れなくなるので
		gameObject.SetActive( true );

		// ターゲット設定
		if( null != target ) targetBuilding = target;

		bProcess = true;
		bShow = show;
		if( show ){
			alphaValue = 0.0f;
		}
		else{
			alphaValue = 1.0f;
		}
	}

	private void OnButton()
	{
		if( null == targetBuilding ) return;
		targetBuilding.PickingProductionValue();
	}

	public bool IsShow()
	{
		return bShow;
	}

}
