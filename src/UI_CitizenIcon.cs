/*
 * Shows a floating face icon and a separate talk-event marker over one town character, keeping
 * both pinned to that character's on-screen position. Setup must run first: it stores the
 * character, fills the labels, starts an async icon load and creates the marker under TownManager,
 * so the marker lives outside this icon's hierarchy. LateUpdate then projects the character's
 * world position through the 3D camera into the 2D UI camera and shrinks both pieces when the
 * camera is far away. OnDestroy removes the marker because destroying this icon would not take it
 * along.
 */
using App.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_CitizenIcon : MonoBehaviour {
	[SerializeField]
	private GameObject faceIconObject;
	[SerializeField]
	private UITexture faceTexture;
	[SerializeField]
	private UILabel loveValueLabel;
	[SerializeField]
	private UISprite loveSprite;
	[SerializeField]
	private UISprite eventSprite;
	[SerializeField]
	protected GameObject loveStatusObject;
	[SerializeField]
	private UIProgressBar progressBar;
	[SerializeField]
	private GameObject eventLogoPrefab;
	[SerializeField]
	private UISprite bgSprite;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private GameObject iconPosObject;
	[SerializeField]
	private GameObject heartPrefab;
	[SerializeField]
	private UISprite shineSprite;
	[SerializeField]
	private GameObject shineBeginObject;
	[SerializeField]
	private GameObject shineEndObject;

	private TownCharacter targetChara;
	/// <summary>
	/// Setup resets this to Idle; while it holds any other value, clicks on the icon are ignored.
	/// </summary>
	private State state;
	private GameObject eventLogoObject;
	private BoxCollider eventLogoCollider;

	private enum State {
		Idle,
		Select,
	}

	// キャラ情報をセット
	public void Setup( TownCharacter target, CardModel.Param card ) {
		targetChara = target;

		state = State.Idle;

		loveStatusObject.SetActive( false );

		loveValueLabel.text = card.love.ToString();
		nameLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GREET_NAME_FORMAT ), card.name );

		//カードの顔アイコンを表示
		faceIconObject.gameObject.SetActive( true );
		loveSprite.gameObject.SetActive( false );
		eventSprite.gameObject.SetActive( false );

		gameObject.SetActive( true );
		faceTexture.gameObject.SetActive( false );
		// The face texture stays hidden until the load finishes; a null asset leaves it hidden,
		// and the faceTexture check skips the update once that widget is gone.
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
			card.GetImagePath( CardModel.Param.ImageKind.Icon ), this,
			delegate( AssetModel asset ) {
				if ( asset == null ) {
					return;
				}
				
				var texture = asset.asset as Texture2D;
				if ( faceTexture != null ) {
					faceTexture.mainTexture = texture;
					faceTexture.gameObject.SetActive( true );
				}
			} ) );

		//会話イベント通知ロゴ表示
		eventLogoObject = GameObject.Instantiate( eventLogoPrefab ) as GameObject;
		// Parented to TownManager rather than to this icon, so it is positioned by LateUpdate and
		// must be destroyed by hand in OnDestroy.
		eventLogoObject.transform.parent = TownManager.I.transform;
		eventLogoObject.transform.localScale = Vector3.one;
		// The marker's button messages are delivered to this icon's GameObject.
		eventLogoObject.GetComponent<UIButtonMessage>().target = gameObject;
		eventLogoCollider = eventLogoObject.GetComponent<BoxCollider>();

		// The marker shows when any of the first five talk events has status 1, or when love has
		// reached loveMax and the sixth event's status is still 0; for example love 100, loveMax
		// 100 and status5 0 show it even if the other five are 0.
		if ( card.talkEventName0Status == 1 || card.talkEventName1Status == 1 || card.talkEventName2Status == 1 || card.talkEventName3Status == 1 || card.talkEventName4Status == 1
			|| ( card.loveMax <= card.love && card.talkEventName5Status == 0 ) ) {
			ShowEventIcon( true );
		}else{
			ShowEventIcon( false );
		}
	}
	


	// 破棄時に紐づきObjが残ったままになるケースがあるので明示的に破棄
	void OnDestroy() {
		if ( null != eventLogoObject ) {
			UnityEngine.Object.Destroy( eventLogoObject );
		}
		eventLogoObject = null;
	}
	// 移動
	void LateUpdate() {
		if ( null == CameraManager.I.root3D ) {
			return;
		}
		
		if ( null == targetChara ) {
			return;
		}

		var cameraCtrl = CameraManager.I.root3D.GetComponent<TownCamera>();
		var polar = cameraCtrl.GetCurrentModePolar();
		float scale = 1.0f;
		// Beyond half the camera's maximum distance both pieces shrink in inverse proportion: if
		// kMaxDistance were 40 and d were 30, scale = 20 / 30 ≈ 0.67; at d 20 or closer they stay
		// at full size.
		if ( TownCamera.kMaxDistance / 2 < polar.d ) {
			scale = TownCamera.kMaxDistance / 2 / polar.d;
			faceIconObject.transform.localScale = new Vector3( scale, scale );
			eventLogoObject.transform.localScale = new Vector3( scale, scale );
		}else{
			faceIconObject.transform.localScale = Vector3.one;
			eventLogoObject.transform.localScale = Vector3.one;
		}

		Vector3 pos = targetChara.transform.position;
		// The anchor is lifted by twice the character scale's height so the icon sits above the
		// character rather than on it.
		pos.y += TownManager.I.CharactorScale.y * 2.0f;//映像をちょうど良くする
		// Screen に座標変換
		Vector3 screen = CameraManager.I.root3D.WorldToViewportPoint(pos);
		// 2D カメラの座標に座標変換
		screen = CameraManager.I.root2D.ViewportToWorldPoint(screen);
		// 2D カメラは z = 0 で固定
		screen.z = 0.0f;
		// アイコンの移動
		faceIconObject.transform.position = screen;

		//ロゴの位置
		screen.y += eventLogoCollider.size.y * 0.5f * scale;
		// The marker is raised by half its collider height, multiplied by the same scale, so its
		// gap above the icon shrinks with it.
		eventLogoObject.transform.position = screen;
	}

	// アイコンクリック
	void OnClickIcon() {
		if ( state != State.Idle ) {
			return;
		}

		if ( null != targetChara ) {
			targetChara.OnSelectPlayer();
		}
	}

	public void ShowEventIcon( bool bShow ) {
		eventLogoObject.SetActive( bShow );
	}

	/// <summary>
	/// Plays effect 288 on the character, 1.5 units above its local position, and ends in the same
	/// frame, so a caller yielding on this does not wait for the effect.
	/// </summary>
	public IEnumerator ProcessLoveUp( int nowValue, int nextValue, int maxValue ) {
		//エフェクト
		EffectController effect = EffectManager.I.Create( 288, targetChara.transform );
		if ( effect != null ) {
			Vector3 pos = targetChara.transform.localPosition;
			pos.y += 1.5f;
			effect.LocalPosition = pos;
			effect.PlayDefault();
		}
		yield break;
	}
}
