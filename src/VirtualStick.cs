/*
 * Drives an on-screen virtual stick and two pairs of charge and sweep icon sprites. Gesture touch
 * callbacks, subscribed in OnEnable and removed in OnDisable, record where a single touch went
 * down. On each drag they compute StickDirection as the offset from that point, limited to
 * stickMaxRadius; touch-up zeroes it and clears the pressing and charging flags. powerController
 * is started on touch-down, moved by UpdatePowerStick and ended by OnTouchUpArrowAction.
 * StartPuniconAnime fixes the icons' start point, and Update moves them outward while both charge
 * sprites are active.
 */
using UnityEngine;

public class VirtualStick : MonoBehaviour 
{
	public PowerController powerController;
	public exSprite puniconChargeSprite1;
	public exSprite puniconChargeSprite2;
	public exSprite puniconSweepSprite1;
	public exSprite puniconSweepSprite2;
	public exSpriteAnimation puniconChargeAnime1;
	public exSpriteAnimation puniconChargeAnime2;
	public exSpriteAnimation puniconSweepAnime1;
	public exSpriteAnimation puniconSweepAnime2;
	
	Vector3 puniconChargeStartPosition;
	float puniconChargeT = 0.0f;

	/// <summary>
	/// Distance in UI units from the touch-down point at which StickDirection stops growing, so its
	/// length stays within 0 to 250.
	/// </summary>
	public const float stickMaxRadius = 250.0f;

	Vector2 stickTexturePosition = Vector2.zero;
	public Vector2 StickDirection = Vector2.zero;
	
	Vector2 miniStickTexturePosition = Vector2.zero;
	
	/// <summary>
	/// Set only by a touch-down that passed the filters, so OnTouch ignores drags that began over
	/// UI or while play was not controllable.
	/// </summary>
	bool isPressing = false;

	/// <summary>
	/// Latest drag position in UI space, not limited to the radius; UpdatePowerStick moves the
	/// controller here.
	/// </summary>
	Vector2 miniStickTextureMovedPosition = Vector2.zero;

	// ********************

	public bool IsDispVirtualStick
	{
		get; private set;
	}
	
	public bool IsCharging
	{
		get; set;
	}

	// ********************

	void Awake()
	{
		// Hidden from the start; powerController must already be assigned at Awake because
		// SetVirtualStickDisp calls it.
		SetVirtualStickDisp( false );
	}

	void Start ()
	{
		IsCharging = false;
		StickDirection = Vector2.zero; // リセット
	}

	void Update()
	{
		UpdatePuniconChargeSprite();
	}
	
	// ********************
	
	void OnEnable()
	{
		// OnDisable removes this same set of static-event handlers; without that, a disabled or
		// destroyed stick would keep receiving touches.
		Gesture.onTouchE += OnTouch;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
		
		Gesture.onSwipeStartE += OnSwipeStart;
		Gesture.onShortTapE += OnShortTap;
		Gesture.onLongTapE += OnLongTap;

		// 念のためリセット。
		miniStickTexturePosition = stickTexturePosition = Vector2.zero;
		StickDirection = Vector2.zero;
	}
	
	void OnDisable()
	{
		Gesture.onTouchE -= OnTouch;
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;

		Gesture.onShortTapE -= OnShortTap;
		Gesture.onLongTapE -= OnLongTap;
		Gesture.onSwipeStartE -= OnSwipeStart;
	}
	
	void OnTouchDown( Vector2 pos )
	{
		if( Singleton<StageManager>.IsValid() )
		{
			if( !Singleton<StageManager>.I.IsUserControlable() ){ return; }
		}
		
		if( UICamera.lastHit.collider != null ){ return; }
		
		if( Input.touchCount > 1 ){ return; } // マルチタップ対策
		
		// ******************
		
		StickDirection = Vector2.zero; // リセット
		SetVirtualJoyStickTexturePositionOnTouchDown( pos );
	}
	
	void OnTouch( Vector2 pos )
	{
		if( Singleton<StageManager>.IsValid() )
		{
			if( !Singleton<StageManager>.I.IsUserControlable() ){ return; }
		}
		
		if( Input.touchCount > 1 ){ return; } // マルチタップ対策

		if( !isPressing ){ return; }
		
		// ******************
		
		SetVirtualJoyStickTexturePositionOnTouch( pos );
	}
	
	void OnTouchUp( Vector2 pos )
	{
		// Touch-up skips the StageManager and UI checks, so any release resets the stick when only
		// one touch is present.
		if( Input.touchCount > 1 ){ return; } // マルチタップ対策

		// ******************

		StickDirection = Vector2.zero; // リセット
		
		IsCharging = false;
		isPressing = false;
	}

	void OnShortTap( Vector2 pos )
	{

	}
	
	void OnLongTap( Tap tap )
	{

	}
	
	void OnSwipeStart( SwipeInfo sw )
	{
		if( Singleton<StageManager>.IsValid() )
		{
			if( !Singleton<StageManager>.I.IsUserControlable() ){ return; }
		}
		
		if( UICamera.lastHit.collider != null ){ return; }
		
		if( Input.touchCount > 1 ){ return; } // マルチタップ対策
		
		// ******************
	}

	// *************
	
	public void SetVirtualStickDisp( bool flag )
	{
		// HideMoveCircleForced hides the controller without changing this flag, so the two can
		// disagree.
		IsDispVirtualStick = flag;
		powerController.SetVisible( flag );
	}
	
	void SetVirtualJoyStickTexturePositionOnTouchDown( Vector2 pos )
	{
		int width = Singleton<UIManager>.I.ScreenWidth;
		int height = Singleton<UIManager>.I.ScreenHeight;

		// Converts screen pixels to UI space centred on zero. With UI width 1280 and Screen.width
		// 640, pos.x 320 gives -640 + 0.5 * 1280 = 0, and pos.x 0 gives -640.
		miniStickTexturePosition = stickTexturePosition = new Vector2( -((int)width/2) + pos.x / Screen.width * width, -((int)height/2) + pos.y / Screen.height * height );

		powerController.StartController( new Vector3( stickTexturePosition.x, stickTexturePosition.y, 0.0f ) );

		isPressing = true;
	}

	void SetVirtualJoyStickTexturePositionOnTouch( Vector2 pos )
	{
		int width = Singleton<UIManager>.I.ScreenWidth;
		int height = Singleton<UIManager>.I.ScreenHeight;

		miniStickTextureMovedPosition = new Vector2( -((int)width/2) + pos.x / Screen.width * width, -((int)height/2) + pos.y / Screen.height * height );

		float distance = Vector3.Distance( miniStickTexturePosition, miniStickTextureMovedPosition );

		Vector3 newPos = Vector3.zero;
		
		// Example with origin (0,0): a drag to (30,40) is 50 away and is used as is; a drag to
		// (300,400) is 500 away, so it becomes (0.6,0.8) * 250 = (150,200).
		if( distance < stickMaxRadius ) // タッチ位置が円内なら等倍表示でOK。
		{
			newPos = new Vector3( miniStickTextureMovedPosition.x, miniStickTextureMovedPosition.y, 0.0f );
		}
		else // ポインターが円外に移動したので、miniスティックの画像の描画位置を更新する。
		{
			Vector2 subVec = ( miniStickTextureMovedPosition - miniStickTexturePosition ).normalized * stickMaxRadius;
			newPos = new Vector3( miniStickTexturePosition.x + subVec.x, miniStickTexturePosition.y + subVec.y, 0.0f );
		}
		
		// 内積計算用に、ベクトルを求める。
		StickDirection = new Vector2( newPos.x - miniStickTexturePosition.x, newPos.y - miniStickTexturePosition.y );
	}

	public void UpdatePowerStick()
	{
		// Receives the unlimited drag position, not the radius-limited point behind
		// StickDirection.
		powerController.MoveController( new Vector3( miniStickTextureMovedPosition.x, miniStickTextureMovedPosition.y, 0.0f ) );
	}

	public void OnTouchUpArrowAction()
	{
		puniconChargeSprite1.gameObject.SetActive( false );
		puniconChargeSprite2.gameObject.SetActive( false );
		puniconSweepSprite1.gameObject.SetActive( false );
		puniconSweepSprite2.gameObject.SetActive( false );
		powerController.EndController( false );
	}
	
	public void HideMoveCircleForced()
	{
		powerController.SetVisible( false );
	}

	public void StartPuniconAnime()
	{
		puniconChargeT = 0.0f;
		// Both icon pairs start at the controller's current local position, and the timer restarts
		// so Update replays the move from there.
		puniconChargeStartPosition = powerController.transform.localPosition;
		
		Vector3 pos1 = new Vector3(puniconChargeStartPosition.x, puniconChargeStartPosition.y, puniconChargeStartPosition.z );
		puniconChargeSprite1.transform.localPosition = pos1;
		puniconSweepSprite1.transform.localPosition = pos1;
		
		Vector3 pos2 = new Vector3(puniconChargeStartPosition.x, puniconChargeStartPosition.y, puniconChargeStartPosition.z );
		puniconChargeSprite2.transform.localPosition = pos2;
		puniconSweepSprite2.transform.localPosition = pos2;
	}

	void UpdatePuniconChargeSprite()
	{
		if( puniconChargeSprite1.gameObject.activeInHierarchy && puniconChargeSprite2.gameObject.activeInHierarchy )
		{
			// The timer grows by 5 per unit of DeltaTime3D and reaches 1 after 0.2; Mathf.Lerp
			// clamps at 1, so the icons then rest at their end points until StartPuniconAnime
			// resets it.
			puniconChargeT += 5.0f * Singleton<TimeManager>.I.DeltaTime3D;

			float moveXOffset = 159.5f;
			float moveYOffset = 170.0f;
			
			// Icon 1 moves left by 159.5 and icon 2 right by 159.5, both move up by 170 with z
			// fixed at 5, and each sweep sprite follows its charge sprite.
			float posX1 = Mathf.Lerp(puniconChargeStartPosition.x, puniconChargeStartPosition.x - moveXOffset, puniconChargeT);
			float posX2 = Mathf.Lerp(puniconChargeStartPosition.x, puniconChargeStartPosition.x + moveXOffset, puniconChargeT);
			float posY = Mathf.Lerp(puniconChargeStartPosition.y, puniconChargeStartPosition.y + moveYOffset, puniconChargeT);

			Vector3 pos1 = new Vector3(posX1, posY, 5.0f );
			puniconChargeSprite1.transform.localPosition = pos1;
			puniconSweepSprite1.transform.localPosition = pos1;
			
			Vector3 pos2 = new Vector3(posX2, posY, 5.0f );
			puniconChargeSprite2.transform.localPosition = pos2;
			puniconSweepSprite2.transform.localPosition = pos2;
		}
	}

	public void SetPunicon( int slotNo, bool flag )
	{
		// Any slotNo other than 0 selects the second icon, while the sweep and colour methods
		// ignore values other than 0 and 1.
		if(slotNo == 0)
		{
			puniconChargeSprite1.gameObject.SetActive(true);
			// The charge sprite is always shown; flag only picks which animation clip plays.
			if(flag)
			{
				puniconChargeAnime1.Play("pnicon_ani_new");
			}
			else
			{
				puniconChargeAnime1.Play("pnicon_ani_impossible");
			}
		}
		else
		{
			puniconChargeSprite2.gameObject.SetActive(true);
			if(flag)
			{
				puniconChargeAnime2.Play("pnicon_ani_new");
			}
			else
			{
				puniconChargeAnime2.Play("pnicon_ani_impossible");
			}
		}
	}
	
	public void SetPuniconSweep( int slotNo, bool flag )
	{
		if(slotNo == 0)
		{
			puniconSweepSprite1.gameObject.SetActive(flag);
			if(flag)
			{
				puniconSweepAnime1.Play("sweepani");
			}
		}
		else if(slotNo == 1)
		{
			puniconSweepSprite2.gameObject.SetActive(flag);
			if(flag)
			{
				puniconSweepAnime2.Play("sweepani");
			}
		}
	}

	public void SetPuniconSpriteColor(int slotNo, Color color)
	{
		if(slotNo == 0)
		{
			puniconChargeSprite1.renderer.material.color = color;
		}
		else if(slotNo == 1)
		{
			puniconChargeSprite2.renderer.material.color = color;
		}
	}
}
