using UnityEngine;
using System.Collections;

public class CompleteLogo : MonoBehaviour
{
	[SerializeField]
	private Logo upgradeLogo;

	[SerializeField]
	private Logo completeLogo;

	[SerializeField]
	private UISprite numSprite1;

	[SerializeField]
	private UISprite numSprite2;

	// アニメーションする建物
	private Building targetBuilding;

	public IEnumerator PlayLogo( Building target )
	{
		gameObject.SetActive( false );

		targetBuilding = target;

		// 建物が完成してから呼ばれるので、１回位置更新しておく
		UpdatePosition();

		yield return new WaitForSeconds( TownCamera.posLerpTime );

		Animation playAnimation = null;
		if( 1 == target.Info.bLevel ){
			Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Build_lvup, false );
			upgradeLogo.animation.gameObject.SetActive( false );
			completeLogo.animation.gameObject.SetActive( true );
			playAnimation = completeLogo.animation;
		}
		else{
			Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Build_done, false );
			upgradeLogo.animation.gameObject.SetActive( true );
			completeLogo.animation.gameObject.SetActive( false );
			playAnimation = upgradeLogo.animation;
		}
		playAnimation.Play( playAnimation.clip.name );

		// 数値設定
		if( 10 > target.Info.bLevel ){
			numSprite1.gameObject.SetActive( true );
			numSprite2.gameObject.SetActive( false );
			numSprite1.spriteName = "townfont_0" + target.Info.bLevel.ToString();
		}
		else{
			numSprite1.gameObject.SetActive( true );
			numSprite2.gameObject.SetActive( true );
			numSprite1.spriteName = "townfont_0" + ( target.Info.bLevel/10 ).ToString();
			numSprite2.spriteName = "townfont_0" + ( target.Info.bLevel%10 ).ToString();
		}

		// 位置更新
		UpdatePosition();

		gameObject.SetActive( true );
		while( playAnimation.isPlaying ){
			yield return new WaitForEndOfFrame();
		}

		gameObject.SetActive( false );
	}

	void LateUpdate()
	{
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		// モデルの中心は補正が面倒なので
		Vector3 pos = targetBuilding.ModelObject.transform.position;
		pos.y += targetBuilding.ModelObject.GetComponent<BoxCollider>().size.y + 2.0f;
		Vector3 worldPosRoot3D = pos;
		
		Vector3 screenPosRoot3D = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint( worldPosRoot3D );
		Vector3 worldPosRoot2D = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint( screenPosRoot3D );
		worldPosRoot2D.z = 0;
		transform.position = worldPosRoot2D;
	}

}
