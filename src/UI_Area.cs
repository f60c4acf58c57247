/*
 * Runs the area screen: a map of location icons seen through a 3D camera, with a chain of overlay
 * screens (event select, location quest list, helper list, deck select) that slide in over a
 * blurred map. ChangePlace is the hub. It builds closures that prepare or finish a screen, then
 * picks an animation chain from the pair of m_CurrentPlace and the target Place, using the
 * Animate* methods of the nested *Info classes. Those methods take an onComplete callback and
 * chain iTween tweens, so the next step runs inside tween completions rather than after the call
 * returns. Open_Impl loads assets and server data in a fixed order, rebuilds the icons, queues
 * spawn events in MapInfo.m_Events and enters the map. State shared across these paths includes
 * m_CurrentPlace, m_IsEventMode, m_CurrentLocationNo, the list items held by each *Info, and the
 * current world, area, location, quest and save data held by GlobalDataManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public partial class UI_Area : UIController {

	#region Inner Classes

	/// <summary>
	/// Timing and targets for ChapterTitleCoroutine: the title fades in over m_EaseTimeTitleIn,
	/// holds for m_KeepTime, fades out over m_EaseTimeTitleOut, then the background sprite fades
	/// over m_EaseTimeBGOut. With the defaults that is 0.5 + 1.2 + 0.8 + 0.8 = 3.3 seconds, plus
	/// the frame waits between stages.
	/// </summary>
	[System.Serializable] public class ChapterTitleInfo {
		public GameObject m_ChapterTitle;
		public UISprite m_SpriteBG;
		public UITexture m_TexTitle;
		/// <summary>
		/// Set by CreateAreaLocation when it spawns the event icon; PrepareChapterTitle hides it
		/// while the title plays and PickupChapterTitle shows it again.
		/// </summary>
		public GameObject m_EventIcon;
		[SerializeField] public float m_EaseTimeTitleIn = 0.5f;
		[SerializeField] public iTween.EaseType m_EaseTypeTitleIn = iTween.EaseType.linear;
		[SerializeField] public float m_KeepTime = 1.2f;
		[SerializeField] public float m_EaseTimeTitleOut = 0.8f;
		[SerializeField] public iTween.EaseType m_EaseTypeTitleOut = iTween.EaseType.linear;
		[SerializeField] public float m_EaseTimeBGOut = 0.8f;
		[SerializeField] public iTween.EaseType m_EaseTypeBGOut = iTween.EaseType.linear;
	}

	/// <summary>
	/// Scene references and blur tweens for the map view. AnimateToForWard blurs the map behind an
	/// overlay screen that is opening; AnimateFromForWard removes the blur when ChangePlace returns
	/// to the map.
	/// </summary>
	[System.Serializable]
	public class MapInfo
	{
		/// <summary>
		/// ButtonのGameObject (ワールドボタンを非表示にするためにひとまとめ)
		/// </summary>
		public GameObject m_Buttons;

		public UIButton m_ButtonWorld;

		public UI_EventBanner m_EventBanner;
		public QuestListModel.Param.Banner m_Banner;


		/// <summary>
		/// 3Dカメラが映し出すルート
		/// </summary>
		public UIPanel m_3DRoot;

		/// <summary>
		/// 3Dで表現されたマップシーン用カメラ
		/// </summary>
		public Camera m_3DCamera;

		/// <summary>
		/// 3Dで表現されたマップシーン用のRenderTextureカメラ
		/// </summary>
		public Camera m_3DCameraRenderTexture;

		/// <summary>
		/// 2Dで表現されたマップシーン用カメラ
		/// </summary>
		public Camera m_2DCamera;

		/// <summary>
		/// 背景用のUI
		/// </summary>
		public UITexture m_BG;

		/// <summary>
		/// マップ用のUI
		/// </summary>
		public UITexture m_Map;

		/// <summary>
		/// 水平線用のUI
		/// </summary>
		public UITexture m_Holizon;

		/// <summary>
		/// ぼかし用のUI
		/// </summary>
		public UITexture m_BlurRT;

		/// <summary>
		/// キャラクターアジャスト用Prefab
		/// </summary>
		public GameObject m_CharacterAdjust;

		/// <summary>
		/// エリアモデルの経路情報
		/// </summary>
		public iTweenPath m_TweenPath;

		/// <summary>
		/// マップ上を歩くキャラクター
		/// </summary>
		public Player m_Character;


		/// <summary>
		/// マップシーン用の入力を遮るCollider
		/// </summary>
		public Collider m_FrontalCollider;


		/// <summary>
		/// OnPinch compares the pinch magnitude against this value in both directions: above
		/// +threshold zooms out, below -threshold zooms in. With 1.0, magnitudes of 0.5 or -0.5 do
		/// nothing.
		/// </summary>
		public float m_PinchThreshold = 1.0f;

		/// <summary>
		/// Tilt in degrees about the X axis, applied before the heading rotation in WalkCharacter,
		/// so the model keeps the same slant whichever way it faces.
		/// </summary>
		public float m_CharaSlant = -66f;

		/// <summary>
		/// Added to the start and end nodes of the walk path in WalkCharacter so the character
		/// stands beside an icon; intermediate nodes are not offset.
		/// </summary>
		public Vector3 m_TestCharaPosAdjust    = new Vector3(40.0f, -40.0f, 0.0f);

		[SerializeField] public float m_EaseTimeBlurIn = 0.3f;
		[SerializeField] public iTween.EaseType m_EaseTypeBlurIn = iTween.EaseType.linear;
		[SerializeField] public float m_EaseTimeBlurOut = 0.2f;
		[SerializeField] public iTween.EaseType m_EaseTypeBlurOut = iTween.EaseType.linear;

		/// <summary>
		/// Queue of icons that play a spawn animation. AreaLocationEventUpdate fills it,
		/// OnAreaLocationSpawnNext plays it in list order, and OnAreaLocationSpawnEnd clears it so
		/// the spawns do not replay.
		/// </summary>
		public List<MapEvent> m_Events = new List<MapEvent>();

		/// <summary>
		/// マップシーンでイベントが発生する時のデータ
		/// </summary>
		public class MapEvent
		{
			/// <summary>
			/// Index into UI_Area.m_AreaLocations (the icon's position in that list), not a
			/// location id.
			/// </summary>
			public int m_LocationNo;

			public MapEvent()
			{

			}
			
			public MapEvent (int locationNo)
			{
				m_LocationNo = locationNo;
			}
		}

		/// <summary>
		/// Passed to Shader.Find at the start of both blur animations.
		/// </summary>
		private string mBlurShaderName = "Hidden/BlurEffectConeTap";


		/// <summary>
		/// マップ用のUIを前面に戻すアニメーション(ぼかしを解除)
		/// </summary>
		/// <param name="onComplete">On complete.</param>
		public void AnimateFromForWard( System.Action onComplete )
		{
			// Reverse of AnimateToForWard: the tween value runs from 1 to 0 and drives blurSpread
			// and the overlay alpha together.
			float blurAnimationTime = m_EaseTimeBlurOut;

			var blur3d = m_3DCameraRenderTexture.gameObject.GetComponent<BlurEffect>();
			// The render-texture camera is switched back on, because AnimateToForWard turned it
			// off once the blur finished; the blur has to render again while it fades.
			m_3DCameraRenderTexture.gameObject.SetActive( true );
			blur3d.blurShader = Shader.Find( mBlurShaderName );
			// Starts from full blur and a fully opaque overlay, matching the state
			// AnimateToForWard leaves behind, so the first frame does not jump.
			blur3d.blurSpread = 1.0f;
			blur3d.iterations = 3;
			m_BlurRT.alpha = 1.0f;
			System.Action<float> onUpdateBlurAlpha = delegate(float val) {
				blur3d.blurSpread = val;
				m_BlurRT.alpha = val;
			};
			// Undoes what AnimateToForWard set up: blur component off, overlay hidden, 2D camera
			// back on, and only then the caller's continuation runs.
			Action blurAlphaOnComplete = delegate {
				blur3d.enabled = false;
				m_BlurRT.gameObject.SetActive( false );
				m_2DCamera.gameObject.SetActive( true );
				onComplete();
			};
			// The tween lives on the render-texture camera's GameObject, which was activated just
			// above.
			iTween.ValueTo( blur3d.gameObject, iTween.Hash( 
				"from", 1, 
				"to", 0, 
				"time", blurAnimationTime, 
				"easeType", m_EaseTypeBlurOut, 
				"oncomplete", blurAlphaOnComplete,
				"onupdate", onUpdateBlurAlpha
				) );
		}

		/// <summary>
		/// マップ用のUIを背面に移動するアニメーション(ぼかしをかける)
		/// </summary>
		/// <param name="onComplete">On complete.</param>
		public void AnimateToForWard( System.Action onComplete )
		{
			// Sets up the blur before tweening: render-texture camera on, blur enabled, overlay
			// shown at alpha 0, 2D camera off. The tween then raises blurSpread and overlay alpha
			// from 0 to 1 together.
			float blurAnimationTime = m_EaseTimeBlurIn;
			var blur3d = m_3DCameraRenderTexture.gameObject.GetComponent<BlurEffect>();
			m_3DCameraRenderTexture.gameObject.SetActive( true );
			blur3d.enabled = true;
			m_BlurRT.gameObject.SetActive( true );
			m_2DCamera.gameObject.SetActive( false );
			blur3d.blurShader = Shader.Find( mBlurShaderName );
			// Starting at spread 0 and alpha 0 means the first frame looks like the unblurred map.
			blur3d.blurSpread = 0.0f;
			blur3d.iterations = 3;
			m_BlurRT.alpha = 0.0f;
			System.Action<float> onUpdateBlurAlpha = delegate(float val) {
				blur3d.blurSpread = val;
				m_BlurRT.alpha = val;
			};
			// When fully blurred the render-texture camera is switched off; m_BlurRT stays active
			// at alpha 1 until AnimateFromForWard runs.
			Action blurAlphaOnComplete = delegate {
				m_3DCameraRenderTexture.gameObject.SetActive( false );
				onComplete();
			};
			iTween.ValueTo( blur3d.gameObject, iTween.Hash( 
				"from", 0, 
				"to", 1, 
				"time", blurAnimationTime, 
				"easeType", m_EaseTypeBlurIn, 
				"oncomplete", blurAlphaOnComplete,
				"onupdate", onUpdateBlurAlpha
				) );
		}


		public void AnimateFromBackWard( System.Action onComplete )
		{
		}
		
		public void AnimateToBackWard( System.Action onComplete )
		{
		}
	}


	/// <summary>
	/// Layout and tweens for the event select screen. AnimateFromBackWard (arriving from the map)
	/// and AnimateToForward (leaving for a location) move widgets; the other two methods call
	/// onComplete at once, and ChangePlace snaps positions back itself after AnimateFromForward.
	/// </summary>
	[Serializable]
	public class EventSelectInfo
	{
		public List<UITexture> m_TextureAdvertiseBG = new List<UITexture>();

		public UIPanel m_EventLocationList;
		public UILabel m_LabelNotFound;
		public List<UI_EventLocationListItem> m_EventLocationListItems = new List<UI_EventLocationListItem>();

		// 開くアニメーション
		public iTween.EaseType m_EaseTypeImageOut;
		public iTween.EaseType m_EaseTypeBGOut;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;

		// 閉じるアニメーション
		public iTween.EaseType m_EaseTypeImageIn;
		public iTween.EaseType m_EaseTypeBGIn;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;

		public float m_EaseTimeImageOut;
		public float m_EaseTimeBGOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;

		public float m_EaseTimeImageIn;
		public float m_EaseTimeBGIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		
		public float m_DelayTimeListItem;

		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;
		
		public int EventLocationListItemTweenCount = 5;
		
		public GameObject m_LocationName;
		public GameObject m_WindowImageBG;
		public GameObject m_WindowImage;
		public GameObject m_WindowList;
		public GameObject m_BtnBack;
		public UISprite m_ColliderBG;
		
		private bool m_isShorcutAnimationBackward = true;
		/// <summary>
		/// Multiplies durations and delays in AnimateToForward; for example a list item time of 1.0
		/// s runs in 0.4 s and a per-item delay of 0.1 s becomes 0.04 s.
		/// </summary>
		private float timescale = 0.4f; //BGアニメーションの間隔が開きすぎているので速度調整
		
		public GameObject	CommonBG;
		public int			CommonBGHeight;
		
		public Vector3		m_BtnBackPos;
		public Vector3		m_BtnDetailPos;
		public Vector3		m_WindowListPos;

		public UIPanel				m_QuestList;
		public List<UI_QuestListItem> m_QuestListItems = new List<UI_QuestListItem>();
		public int					m_ShowParamIndex = 0;
		
		public UISprite				m_SpriteNameBG;
		public UILabel				m_LabelName;
		public UITexture			m_TextureImage;
		public RenderTexture        m_RenderTexture;
		public Shader               m_RenderShader;
		
		
		/// <summary>
		/// 「エリアTOP」から「イベント選択」へのアニメーション
		/// </summary>
		public void AnimateFromBackWard( System.Action onComplete )
		{       
			// 画面外へ配置
			m_BtnBack.transform.localPosition       = m_BtnBackPos      + Vector3.down * m_EaseButtonDown;

			// Offsets are added to the current positions and the tweens below end at local x = 0,
			// so the rest x of the title and list items is 0; the back button instead goes from
			// m_BtnBackPos shifted down back to m_BtnBackPos.
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			foreach( var i in m_EventLocationListItems ) i.transform.localPosition += Vector3.right * m_EaseListItemRight;
			
			iTween.MoveTo( m_LocationName, iTween.Hash(
				"x", 0, 
				"islocal", true, 
				"time", m_EaseTimeTitleIn, 
				"easetype", m_EaseTypeTitleIn
				) );
			
			// Attached to the last list item's tween. Stops the back button and list item tweens,
			// then hands control to the caller.
			System.Action CompAnimeA = ()=>
			{
				iTween.Stop(m_BtnBack.gameObject);
				foreach( var i in m_EventLocationListItems ) iTween.Stop( i.gameObject );
				
				onComplete();

				return ;

			};
			// No-op completion for the other items, so onComplete fires once rather than once per
			// item.
			System.Action CompAnimeAnmy = ()=>
			{
				return ;
				
			};
			
			// With no list items the completion runs synchronously inside this call, before the
			// title tween has finished.
			if( m_EventLocationListItems.Count<1 ) { CompAnimeA(); }
			else 
			{
				// Items start staggered by m_DelayTimeListItem × index with equal durations, so
				// the last index finishes last. With delay 0.1 and 4 items they start at 0, 0.1,
				// 0.2 and 0.3 s, and LASTIDX is 3.
				int LASTIDX = m_EventLocationListItems.Count-1;
				
				foreach( var p in m_EventLocationListItems.Select((v,i)=>new{v,i}) )
				{
					iTween.MoveTo( p.v.gameObject, iTween.Hash(
						"x", 0, 
						"islocal", true, 
						"time", m_EaseTimeListItemIn, 
						"delay", m_DelayTimeListItem * p.i, 
						"easetype", m_EaseTypeListItemIn, 
						"oncomplete", ( p.i<LASTIDX ? CompAnimeAnmy : CompAnimeA )
					) );
				}
			}
			// Runs alongside the list tweens with no completion of its own; CompAnimeA stops it
			// when the last list item lands.
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos, 
				"islocal", true, 
				"time", m_EaseTimeButtonIn
				) );
		}
		
		/// <summary>
		/// 「イベント選択」から「エリアTOP」へのアニメーション
		/// </summary>
		public void AnimateToBackward( System.Action onComplete )
		{
			// No outgoing animation; ChangePlace hides the screen in this callback.
			onComplete();
		}


		/// <summary>
		/// 「イベント選択」から「クエストLocation」へのアニメーション
		/// </summary>
		public void AnimateToForward( System.Action onComplete )
		{
			// Outgoing slide: list items move left by m_EaseListItemLeft from wherever they are,
			// and the back button drops by m_EaseButtonDown, with times and delays scaled by
			// timescale. The last item's completion stops the remaining tweens and calls
			// onComplete.
			Vector3 ofsListItemLeft = Vector3.left * m_EaseListItemLeft;

			System.Action CompAnimeA = ()=>
			{
				iTween.Stop(m_BtnBack.gameObject);
				foreach( var i in m_EventLocationListItems ) iTween.Stop( i.gameObject );
				
				onComplete();
			};
			System.Action CompAnimeAnmy = ()=>
			{
				return ;
				
			};
			
			foreach( var p in m_EventLocationListItems.Select((v,i)=>new{v,i}) )
			{
				// Target x is taken from the current position at call time, so the move is
				// relative to where each item stands now.
				float nextPosX = p.v.gameObject.transform.localPosition.x + ofsListItemLeft.x;
				iTween.MoveTo( p.v.gameObject, iTween.Hash(
					"x", nextPosX, 
					"islocal", true, 
					"time", (m_EaseTimeListItemOut*timescale), 
					"delay", (m_DelayTimeListItem * p.i*timescale), 
					"easetype", m_EaseTypeListItemOut, 
					"oncomplete", ( p.i < m_EventLocationListItems.Count-1 ? CompAnimeAnmy : CompAnimeA )
				) );
			}
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, 
				"islocal", true, 
				"time", (m_EaseTimeButtonOut*timescale), 
				"easetype", m_EaseTypeButtonOut
				) );
		}
		
		/// <summary>
		/// 「クエストLocation」から「イベント選択」へのアニメーション
		/// </summary>
		public void AnimateFromForward( System.Action onComplete )
		{
			// Calls onComplete at once; ChangePlace then resets the back button, title and list
			// item x positions itself.
			onComplete();
		}
		

		/// <summary>
		/// Captures rest positions from the scene. Awake calls it before any animation, because the
		/// off-screen offsets are measured from these values.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos    = m_BtnBack.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
		}

		/// <summary>
		/// Background width follows the label: 150 plus label width, clamped to 450..600. A
		/// 200-wide label gives 350, raised to 450; a 500-wide label gives 650, capped at 600.
		/// </summary>
		public void SetLocationName(string locationName)
		{
			m_LabelName.text = locationName;
			var width = Mathf.Clamp(150 + m_LabelName.width, 450, 600);
			m_SpriteNameBG.width = width;
		}
	}


	/// <summary>
	/// Layout and tweens for the location (quest list) screen. On entry the shared background grows
	/// first, then title, list and buttons slide in. On leaving for the helper screen the list
	/// slides out first, then the background resizes to nextHelperViewInfo.CommonBGHeight. The
	/// backward methods skip to onComplete while m_isShorcutAnimationBackward is set.
	/// </summary>
	[Serializable]
	public class LocationInfo
	{
		// 開くアニメーション
		public iTween.EaseType m_EaseTypeImageOut;
		public iTween.EaseType m_EaseTypeBGOut;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		
		// 閉じるアニメーション
		public iTween.EaseType m_EaseTypeImageIn;
		public iTween.EaseType m_EaseTypeBGIn;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		
		public float m_EaseTimeImageOut;
		public float m_EaseTimeBGOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		
		public float m_EaseTimeImageIn;
		public float m_EaseTimeBGIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		
		public float m_DelayTimeListItem;
		
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;
		
		/// <summary>
		/// Caps which item carries the completion in AnimateFromBackWard. With 8 items and the
		/// default 5, index 4 completes the sequence while items 5 to 7 may still be moving; with 3
		/// items, index 2 completes it.
		/// </summary>
		public int QuestListItemTweenCount = 5;
		
		public GameObject	m_LocationName;
		public GameObject	m_WindowImageBG;
		public GameObject	m_WindowImage;
		public GameObject	m_WindowList;
		public GameObject	m_BtnBack;
		public GameObject	m_BtnDetail;
		public UISprite		m_ColliderBG;

		/// <summary>
		/// Linked in Awake to the helper screen's info; AnimateToForward resizes the shared
		/// background to its CommonBGHeight.
		/// </summary>
		public UI_Area.HelperViewInfo nextHelperViewInfo;


		private bool m_isShorcutAnimationBackward = true;
		private float timescale = 0.4f; //BGアニメーションの間隔が開きすぎているので速度調整
		
		
		public GameObject	CommonBG;
		public int CommonBGHeight;
		
		public Vector3		m_BtnBackPos;
		public Vector3		m_BtnDetailPos;
		public Vector3		m_WindowListPos;

		public UIPanel		m_QuestList;
		
		/// <summary>
		/// Quest source for the current mode: area quests when a map icon is tapped, event quests
		/// when an event location is chosen. Area-level checks such as ShowAreaTalkEvent,
		/// HaveToOccurChapterTitle and the tutorial fingers also read it.
		/// </summary>
		public List<QuestModel.Param> m_Quests = new List<QuestModel.Param>();
		public List<UI_QuestListItem> m_QuestListItems = new List<UI_QuestListItem>();
		
		public int m_ShowParamIndex = 0;

		public UISprite		m_SpriteNameBG;
		public UILabel		m_LabelName;
		public UITexture	m_TextureImage;
		public RenderTexture        m_RenderTexture;
		public Shader               m_RenderShader;

		/// <summary>
		/// Instance of the location's background prefab, created in ChangePlace's LoadLocationBg
		/// and destroyed by CleanUpLocationPrefab.
		/// </summary>
		public GameObject LocationPrefabObject {get; set;}

		/// <summary>
		/// 「エリアTOP」から「クエストLocation」へのアニメーション
		/// </summary>
		public void AnimateFromBackWard( System.Action onComplete )
		{
			// 画面外へ配置
			m_WindowList.transform.localPosition    = m_WindowListPos  + Vector3.down * m_EaseBGDown;
			// Buttons start below their rest positions by m_EaseButtonDown, the title starts left
			// by m_EaseTitleLeft and the list items start right by m_EaseListItemRight; the later
			// tweens return them to rest.
			m_BtnBack.transform.localPosition       = m_BtnBackPos      + Vector3.down * m_EaseButtonDown;
			m_BtnDetail.transform.localPosition     = m_BtnDetailPos    + Vector3.down * m_EaseButtonDown;
			
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			foreach( var i in m_QuestListItems ) i.transform.localPosition += Vector3.right * m_EaseListItemRight;

			// The collider background becomes fully transparent and the image starts invisible;
			// the image fade-in below runs at the same time as the background grows.
			m_ColliderBG.color = new Color( 0, 0, 0, 0 );
			m_TextureImage.alpha = 0;

			System.Action<float> onUpdateImageAlpha = delegate(float value) {
				m_TextureImage.alpha = value;
			};
			
			iTween.ValueTo( m_TextureImage.gameObject, iTween.Hash( 
				"from", 0f, 
				"to", 1f, 
				"time", m_EaseTimeImageIn,
				"onupdate", onUpdateImageAlpha,
				"easetype", m_EaseTypeImageIn
			) );


			// Second stage, started when the common background reaches full height: title, list
			// items and buttons slide in.
			System.Action CompAnimeList = ()=>
			{
				iTween.MoveTo( m_LocationName, iTween.Hash(
					"x", 0, 
					"islocal", true, 
					"time", m_EaseTimeTitleIn, 
					"easetype", m_EaseTypeTitleIn
					) );


				System.Action CompAnimeA = ()=>
				{
					onComplete();

					return ;
					
				};
				System.Action CompAnimeAnmy = ()=>
				{
					return ;
					
				};

				if( m_QuestListItems.Count < 1 ) { CompAnimeA(); }
				else 
				{
					// Exactly one index gets CompAnimeA because the test below is != rather than
					// <; items after LASTIDX get the no-op.
					int LASTIDX = ((m_QuestListItems.Count < QuestListItemTweenCount) ? m_QuestListItems.Count-1 : QuestListItemTweenCount-1);
					
					foreach( var p in m_QuestListItems.Select((v,i)=>new{v,i}) )
					{
						iTween.MoveTo( p.v.gameObject, iTween.Hash(
							"x", 0, 
							"islocal", true, 
							"time", m_EaseTimeListItemIn, 
							"delay", (m_DelayTimeListItem * p.i), 
							"easetype", m_EaseTypeListItemIn, 
							"oncomplete", ( p.i != LASTIDX ? CompAnimeAnmy : CompAnimeA )
							) );
					}
				}
				iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
					"position", m_BtnBackPos, 
					"islocal", true, 
					"time", m_EaseTimeButtonIn
					) );
				iTween.MoveTo( m_BtnDetail.gameObject, iTween.Hash(
					"position", m_BtnDetailPos, 
					"islocal", true, 
					"time", m_EaseTimeBGIn
					) );
			};
			// UI_CommonBG is shared by several screens. HeightLocationImg is fixed at full height
			// first, then Height grows from 0 to CommonBGHeight, and CompAnimeList starts when it
			// arrives.
			UI_CommonBG commonBG	= CommonBG.GetComponent<UI_CommonBG>();
			commonBG.HeightLocationImg = CommonBGHeight;
			System.Action<float> onUpdate	= delegate(float val) { commonBG.Height = val; };
			iTween.ValueTo( CommonBG, iTween.Hash( 
			               "from", 0f, 
			               "to", CommonBGHeight, 
			               "time", m_EaseTimeBGIn,
			               "onupdate", onUpdate,
			               "oncomplete", CompAnimeList,
			               "easetype", m_EaseTypeBGIn
			) );
		}
		
		/// <summary>
		/// 「クエストLocation」から「エリアTOP」へのアニメーション
		/// </summary>
		public void AnimateToBackward( System.Action onComplete )
		{
			// While the shortcut flag is set the outgoing animation is skipped and the caller
			// continues at once.
			if( m_isShorcutAnimationBackward ) { onComplete(); return ; }
			
			iTween.MoveTo( m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft, 
				"islocal", true, 
				"time", m_EaseTimeTitleOut, 
				"easetype", m_EaseTypeTitleOut
				) );
			
			Vector3 ofsListItemRight = Vector3.right * m_EaseListItemRight;
			
			System.Action CompAnimeA = ()=>
			{
				m_TextureImage.alpha = 1;
				
				System.Action<float> onUpdateImageAlpha = delegate(float value) {
					m_TextureImage.alpha = value;
				};
				iTween.ValueTo( m_TextureImage.gameObject, iTween.Hash( 
					"from", 1f, 
					"to", 0f, 
					"time", m_EaseTimeImageOut,
					"onupdate", onUpdateImageAlpha,
					"easetype", m_EaseTypeImageOut
				) );

				
				UI_CommonBG commonBG = CommonBG.GetComponent<UI_CommonBG>();
				commonBG.HeightLocationImg = CommonBGHeight;
				System.Action<float> onUpdate	= delegate(float val) { commonBG.Height = val; };
				iTween.ValueTo( CommonBG, iTween.Hash( 
				               "from", CommonBGHeight, 
				               "to", 0,
				               "time", m_EaseTimeBGOut, 
				               "onupdate", onUpdate,
				               "oncomplete", onComplete,
				               "easetype", m_EaseTypeBGOut
				) );
			};
			System.Action CompAnimeAnmy = ()=>
			{
				return ;
				
			};
			
			if( m_QuestListItems.Count == 0 ) { CompAnimeA(); }
			else 
			{
				foreach( var p in m_QuestListItems.Select((v,i)=>new{v,i}) )
				{
					float nextPosX = p.v.gameObject.transform.localPosition.x + ofsListItemRight.x;
					iTween.MoveTo( p.v.gameObject, iTween.Hash(
						"x", nextPosX, 
						"islocal", true, 
						"time", m_EaseTimeListItemOut, 
						"delay", (m_DelayTimeListItem * p.i), 
						"easetype", m_EaseTypeListItemOut, 
						"oncomplete", ( p.i < m_QuestListItems.Count-1 ? CompAnimeAnmy : CompAnimeA )
						) );
				}
			}
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, 
				"islocal", true, 
				"time", m_EaseTimeButtonOut
				) );
			iTween.MoveTo( m_BtnDetail.gameObject, iTween.Hash(
				"position", m_BtnDetailPos + Vector3.down * m_EaseButtonDown, 
				"islocal", true, 
				"time", m_EaseTimeButtonOut
				) );
		}

		/// <summary>
		/// 「クエストLocation」から「エリアフレンド」へのアニメーション
		/// </summary>
		public void AnimateToForward( System.Action onComplete )
		{
			// Outgoing to the helper screen: title out, list items left, buttons down, with times
			// scaled by timescale. When the last list item lands, the shared background resizes
			// from this screen's height to the helper screen's.
			iTween.MoveTo( m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft, 
				"islocal", true, 
				"time", (m_EaseTimeTitleOut*timescale), 
				"easetype", m_EaseTypeTitleOut
				) );
			
			Vector3 ofsListItemLeft = Vector3.left * m_EaseListItemLeft;
			
			// Height and HeightLocationImg change together here, unlike the entry animation where
			// the image height is fixed first; onComplete runs when the resize ends.
			System.Action CompAnimeA = ()=>
			{
				UI_CommonBG commonBG = CommonBG.GetComponent<UI_CommonBG>();
				System.Action<float> onUpdate	= delegate(float val) { commonBG.Height = val; commonBG.HeightLocationImg = val; };
				
				iTween.ValueTo( CommonBG, iTween.Hash( 
				               "from", CommonBGHeight, 
				               "to", nextHelperViewInfo.CommonBGHeight,
				               "time", (m_EaseTimeBGOut*timescale), 
				               "onupdate", onUpdate,
				               "oncomplete", onComplete,
				               "easetype", m_EaseTypeBGOut
				) );

			};
			System.Action CompAnimeAnmy = ()=>
			{
				return ;
				
			};
			
			foreach( var p in m_QuestListItems.Select((v,i)=>new{v,i}) )
			{
				// Target x is relative to each item's current position at call time.
				float nextPosX = p.v.gameObject.transform.localPosition.x + ofsListItemLeft.x;
				
				iTween.MoveTo( p.v.gameObject, iTween.Hash(
					"x", nextPosX, 
					"islocal", true, 
					"time", (m_EaseTimeListItemOut*timescale), 
					"delay", (m_DelayTimeListItem * p.i*timescale), 
					"easetype", m_EaseTypeListItemOut, 
					"oncomplete", ( p.i < m_QuestListItems.Count-1 ? CompAnimeAnmy : CompAnimeA )
					) );
			}
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, 
				"islocal", true, 
				"time", (m_EaseTimeButtonOut*timescale), 
				"easetype", m_EaseTypeButtonOut
				) );
			iTween.MoveTo( m_BtnDetail.gameObject, iTween.Hash(
				"position", m_BtnDetailPos + Vector3.down * m_EaseButtonDown, 
				"islocal", true, 
				"time", (m_EaseTimeButtonOut*timescale), 
				"easetype", m_EaseTypeButtonOut
				) );
		}
		
		/// <summary>
		/// 「エリアフレンド」から「クエストLocation」へのアニメーション
		/// </summary>
		public void AnimateFromForward( System.Action onComplete )
		{
			// Same shortcut rule as AnimateToBackward.
			if( m_isShorcutAnimationBackward ) { onComplete(); return ; }

			Vector3 ofsListItemLeft = Vector3.left * m_EaseListItemLeft;
			
			foreach( var p in m_QuestListItems.Select((v,i)=>new{v,i}) )
			{
				p.v.gameObject.transform.localPosition += ofsListItemLeft;
			}
			
			System.Action CompAnimeList = ()=>
			{
				System.Action CompAnimeAnmy = ()=>
				{
					return ;
					
				};
				System.Action onCompleteListItem = ()=>{
					iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
						"position", m_BtnBackPos, 
						"islocal", true, 
						"time", m_EaseTimeButtonIn
						) );
					iTween.MoveTo( m_BtnDetail.gameObject, iTween.Hash(
						"position", m_BtnDetailPos, 
						"islocal", true, 
						"time", m_EaseTimeButtonIn
						) );
					
					onComplete();
					return ;
				};
				
				foreach( var p in m_QuestListItems.Select((v,i)=>new{v,i}) )
				{
					iTween.MoveTo( p.v.gameObject, iTween.Hash(
						"x", 0, 
						"islocal", true, 
						"time", m_EaseTimeListItemIn, 
						"delay", (m_DelayTimeListItem * p.i), 
						"easetype", iTween.EaseType.easeInBack, 
						"oncomplete", ( p.i < m_QuestListItems.Count-1 ? CompAnimeAnmy : onCompleteListItem )
					) );
				}

			};
			UI_CommonBG commonBG = CommonBG.GetComponent<UI_CommonBG>();
			System.Action<float> onUpdate	= delegate(float val) { commonBG.Height = val; commonBG.HeightLocationImg = val; };
			iTween.ValueTo( CommonBG.gameObject, iTween.Hash( 
			               "from", nextHelperViewInfo.CommonBGHeight, 
			               "to", CommonBGHeight, 
			               "time", m_EaseTimeBGIn, 
			               "onupdate", onUpdate,
			               "easetype", m_EaseTypeBGIn
			) );
			
			iTween.MoveTo( m_LocationName, iTween.Hash(
				"x", 0, 
				"islocal", true, 
				"time", m_EaseTimeTitleIn, 
				"easetype", iTween.EaseType.easeInBack, 
				"oncomplete", CompAnimeList
				) );
		}
		
		/// <summary>
		/// Captures the rest positions the slide offsets are measured from; called in Awake.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos    = m_BtnBack.transform.localPosition;
			m_BtnDetailPos  = m_BtnDetail.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
		}

		public void SetLocationName(string locationName)
		{
			m_LabelName.text = locationName;
			var width = Mathf.Clamp(150 + m_LabelName.width, 450, 600);
			m_SpriteNameBG.width = width;
		}
	}
	[Serializable]
	public class DetailInfo
	{
		
		public UILabel						m_DetailLabelTitle;
		public UILabel						m_DetailLabelTime;
		public UILabel						m_DetailLabelDescription;
		public UITexture					m_DetailTextureNPC;
		public UILabel						m_DetailLabelStamina;
	}
	
	
	/// <summary>
	/// Layout and tweens for the helper list screen. It follows LocationInfo's pattern, with
	/// nextDeckInfo supplying the background height for the deck screen, and all durations on entry
	/// scaled by timescale.
	/// </summary>
	[Serializable]
	public class HelperViewInfo
	{
		public UIPanel				m_FriendList;
		
		/// <summary>
		/// Fallback list used by CompAnimeToFriend when the current quest has no NPC entries.
		/// </summary>
		public List<HelperInfo>		m_HelperInfos = new List<HelperInfo>();
		public List<UI_FriendListItem>	m_FriendListItems = new List<UI_FriendListItem>();
		
		// 開くアニメーション
		public iTween.EaseType m_EaseTypeImageOut;
		public iTween.EaseType m_EaseTypeBGOut;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		
		// 閉じるアニメーション
		public iTween.EaseType m_EaseTypeImageIn;
		public iTween.EaseType m_EaseTypeBGIn;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		
		public float m_EaseTimeImageOut;
		public float m_EaseTimeBGOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		
		public float m_EaseTimeImageIn;
		public float m_EaseTimeBGIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		
		public float m_DelayTimeListItem;
		
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;

		/// <summary>
		/// Linked in Awake to the deck screen's info; AnimateToForward resizes the shared
		/// background to its CommonBGHeight.
		/// </summary>
		public UI_Area.DeckInfo nextDeckInfo;

		private bool m_isShorcutAnimationBackward = true;
		private float timescale = 0.4f; //BGアニメーションの間隔が開きすぎているので速度調整
		
		public GameObject	CommonBG;
		public int CommonBGHeight;
		
		public GameObject	m_LocationName;
		public GameObject	m_WindowList;
		public GameObject	m_BtnBack;
		
		public Vector3		m_BtnBackPos;
		public Vector3		m_WindowListPos;
		
		/// <summary>
		/// 「クエストLocation」から「エリアフレンド」へのアニメーション
		/// </summary>
		public void AnimateFromBackWard( System.Action onComplete )
		{
			// 画面外へ配置
			m_BtnBack.transform.localPosition       = m_BtnBackPos      + Vector3.down * m_EaseButtonDown;
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			foreach( var i in m_FriendListItems ) i.transform.localPosition += Vector3.right * m_EaseListItemRight;


			// Built as a closure and invoked at the end of the method; unlike LocationInfo there
			// is no background stage before the slide-in.
			System.Action CompAnimeList = ()=>
			{
				iTween.MoveTo( m_LocationName, iTween.Hash(
					"x", 0, 
					"islocal", true, 
					"time", (m_EaseTimeTitleIn*timescale), 
					"easetype", m_EaseTypeTitleIn
				) );
				
				System.Action CompAnimeA = ()=>
				{
					onComplete();
				};
				System.Action CompAnimeAnmy = ()=>
				{
					return ;
					
				};
				
				// With no items the completion runs at once and the loop below does nothing.
				if( m_FriendListItems.Count==0 ) { CompAnimeA(); }
				foreach( var p in m_FriendListItems.Select((v,i)=>new{v,i}) )
				{
					// Times and delays are scaled by timescale: a 0.5 s item tween with a 0.1 s
					// stagger becomes 0.2 s with 0.04 s between starts.
					iTween.MoveTo( p.v.gameObject, iTween.Hash(
						"x", 0, 
						"islocal", true, 
						"time", (m_EaseTimeListItemIn*timescale), 
						"delay", (m_DelayTimeListItem * p.i*timescale), 
						"easetype", m_EaseTypeListItemIn, 
						"oncomplete", ( p.i < m_FriendListItems.Count-1 ? CompAnimeAnmy : CompAnimeA )
					) );
				}
				
				iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
					"position", m_BtnBackPos, 
					"islocal", true, 
					"time", (m_EaseTimeButtonIn*timescale)
				) );
			};
			
			CompAnimeList();
		}
		
		/// <summary>
		/// 「エリアフレンド」から「クエストLocation」へのアニメーション
		/// </summary>
		public void AnimateToBackward( System.Action onComplete )
		{
			// Same shortcut rule as LocationInfo: skip the outgoing animation while the flag is
			// set.
			if( m_isShorcutAnimationBackward ) { onComplete(); return ; }

			iTween.MoveTo( m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft, 
				"islocal", true, 
				"time", (m_EaseTimeTitleOut * timescale), 
				"easetype", m_EaseTypeTitleOut
				) );
			
			Vector3 ofsListItemRight = Vector3.right * m_EaseListItemRight;
			
			System.Action CompAnimeA = ()=>
			{
				onComplete();
			};
			System.Action CompAnimeAnmy = ()=>
			{
				return ;
				
			};
			
			if( m_FriendListItems.Count==0 ) { CompAnimeA(); }
			else 
			{
				foreach( var p in m_FriendListItems.Select((v,i)=>new{v,i}) )
				{
					float nextPosX = p.v.gameObject.transform.localPosition.x + ofsListItemRight.x;
					iTween.MoveTo( p.v.gameObject, iTween.Hash(
						"x", nextPosX, 
						"islocal", true, 
						"time", m_EaseTimeListItemOut, 
						"delay", (m_DelayTimeListItem * p.i*timescale), 
						"easetype", m_EaseTypeListItemOut, 
						"oncomplete", ( p.i < m_FriendListItems.Count-1 ? CompAnimeAnmy : CompAnimeA )
						) );
				}
			}
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, 
				"islocal", true, 
				"time", m_EaseTimeButtonOut
				) );
		}

		/// <summary>
		/// 「エリアフレンド」から「エリアDeck」へのアニメーション
		/// </summary>
		public void AnimateToForward( System.Action onComplete )
		{
			// Outgoing to the deck screen: title out, helper rows left, back button down, all
			// scaled by timescale.
			iTween.MoveTo( m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft, 
				"islocal", true, 
				"time", (m_EaseTimeTitleOut*timescale), 
				"easetype", m_EaseTypeTitleOut
			) );

			Vector3 ofsListItemLeft = Vector3.left * m_EaseListItemLeft;
			
			// Runs when the last helper row lands and resizes the shared background from this
			// screen's height to the deck screen's; onComplete follows the resize.
			System.Action CompAnimeA = ()=>
			{
				UI_CommonBG commonBG = CommonBG.GetComponent<UI_CommonBG>();
				System.Action<float> onUpdate	= delegate(float val) { commonBG.Height = val; commonBG.HeightLocationImg = val; };
				
				iTween.ValueTo( CommonBG, iTween.Hash( 
				               "from", CommonBGHeight, 
				               "to", nextDeckInfo.CommonBGHeight,
				               "time", (m_EaseTimeBGOut*timescale), 
				               "onupdate", onUpdate,
				               "oncomplete", onComplete,
				               "easetype", m_EaseTypeBGOut
				) );
			};
			System.Action CompAnimeAnmy = ()=>
			{
				return ;
				
			};
			
			foreach( var p in m_FriendListItems.Select((v,i)=>new{v,i}) )
			{
				float nextPosX = p.v.gameObject.transform.localPosition.x + ofsListItemLeft.x;
				
				iTween.MoveTo( p.v.gameObject, iTween.Hash(
					"x", nextPosX, 
					"islocal", true, 
					"time", (m_EaseTimeListItemOut*timescale), 
					"delay", (m_DelayTimeListItem * p.i*timescale), 
					"easetype", m_EaseTypeListItemOut, 
					"oncomplete", ( p.i < m_FriendListItems.Count-1 ? CompAnimeAnmy : CompAnimeA )
				) );
			}
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, 
				"islocal", true, 
				"time", (m_EaseTimeButtonOut*timescale), 
				"easetype", m_EaseTypeButtonOut
			) );
		}

		/// <summary>
		/// 「エリアDeck」から「エリアフレンド」へのアニメーション
		/// </summary>
		public void AnimateFromForward( System.Action onComplete )
		{
			// Same shortcut rule: continue at once while the flag is set.
			if( m_isShorcutAnimationBackward ) { onComplete(); return ; }

			Vector3 ofsListItemLeft = Vector3.left * m_EaseListItemLeft;
			
			foreach( var p in m_FriendListItems.Select((v,i)=>new{v,i}) )
			{
				p.v.gameObject.transform.localPosition += ofsListItemLeft;
			}
			
			System.Action CompAnimeList = ()=>
			{
				System.Action CompAnimeAnmy = ()=>
				{
					return ;
					
				};
				System.Action onCompleteListItem = ()=>{
					iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash(
						"position", m_BtnBackPos, 
						"islocal", true, 
						"time", m_EaseTimeButtonIn
					) );
					
					onComplete();
					return ;
				};
				
				foreach( var p in m_FriendListItems.Select((v,i)=>new{v,i}) )
				{
					iTween.MoveTo( p.v.gameObject, iTween.Hash(
						"x", 0, 
						"islocal", true, 
						"time", m_EaseTimeListItemIn, 
						"delay", (m_DelayTimeListItem * p.i), 
						"easetype", iTween.EaseType.easeInBack, 
						"oncomplete", ( p.i < m_FriendListItems.Count-1 ? CompAnimeAnmy : onCompleteListItem )
					) );
				}

			};
			UI_CommonBG commonBG = CommonBG.GetComponent<UI_CommonBG>();
			System.Action<float> onUpdate	= delegate(float val) { commonBG.Height = val; commonBG.HeightLocationImg = val; };
			iTween.ValueTo( CommonBG.gameObject, iTween.Hash( 
			               "from", nextDeckInfo.CommonBGHeight, 
			               "to", CommonBGHeight, 
			               "time", m_EaseTimeBGIn, 
			               "onupdate", onUpdate, 
			               "easetype", m_EaseTypeBGIn
			) );
			
			iTween.MoveTo( m_LocationName, iTween.Hash(
				"x", 0, 
				"islocal", true, 
				"time", m_EaseTimeTitleIn, 
				"easetype", iTween.EaseType.easeInBack, 
				"oncomplete", CompAnimeList
			) );
		}
		
		/// <summary>
		/// Captures rest positions; called in Awake before any animation.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos    = m_BtnBack.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
		}
	}
	
	
	/// <summary>
	/// Deck selection screen: a horizontally paged deck list with quest and location details. Entry
	/// chains a title slide, a vertical grow of the deck window, then the buttons rising;
	/// OnCenterOfChild in UI_Area tracks which deck is centered.
	/// </summary>
	[Serializable]
	public class DeckInfo
	{
		public UIPanel						m_DeckList;
		public UICenterOnChild				m_UICenterOfChild;
		
		/// <summary>
		/// Written by OnCenterOfChild from the centered item's name suffix, and sent as the deck id
		/// when the quest is generated.
		/// </summary>
		public int							m_CurrentDeckNo;
		
		public UISprite						m_SpriteArrowL;
		public UISprite						m_SpriteArrowR;
		/// <summary>
		/// OnCenterOfChild treats its count as the page count when deciding whether to hide the
		/// right arrow.
		/// </summary>
		public List<UISprite>				m_SpritePageIcons;
		public List<UI_DeckListItem>		m_DeckListItems = new List<UI_DeckListItem>();
		
		// クエスト詳細用
		public UILabel						m_QuestLabel;
		public UILabel						m_QuestTitle;
		public UILabel						m_QuestClearCondition;
		public List<UISprite>				m_Crown;
		public List<UISprite>				m_CrownShine;

		// ロケーション詳細用
		public UITexture					m_LocationTextureImage;
		public UILabel						m_LocationNameLabel;


		public UIButton m_ButtonOK;


		public GameObject	CommonBG;
		public int CommonBGHeight;

		public GameObject	m_LocationName;
		public GameObject	m_QuestList;
		public GameObject	m_DeckWindow;
		public GameObject	m_DeckParts;
		public GameObject	m_BtnBack;
		public GameObject	m_BtnOk;
		
		/// <summary>
		/// Filled by SetupDefaultPos; m_LocationNamePos is set to a fixed vector there rather than
		/// read from the scene.
		/// </summary>
		private Vector3 m_LocationNamePos;
		private Vector3 m_DeckPartsPos;
		private Vector3 m_BtnBackPos;
		private Vector3 m_BtnOkPos;
		

		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;

		public iTween.EaseType m_EaseTypeDeckIn;
		public iTween.EaseType m_EaseTypeDeckOut;

		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeDeckOut;

		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_EaseTimeDeckIn;
		
		public float m_DelayTimeListItem;
		
		public float m_EaseTitleLeft;
		public float m_EaseDeckRight;
		public float m_EaseDeckLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;
		
		private bool m_isShorcutAnimationBackward = true;
		private float timescale = 0.4f; //BGアニメーションの間隔が開きすぎているので速度調整

		/// <summary>
		/// 「エリアフレンド」から「クエストDeck」へのアニメーション
		/// </summary>
		public void AnimateFromBackWard( System.Action onComplete )
		{
			// Buttons start below rest; they rise only after the title and window stages finish.
			m_BtnBack.transform.localPosition      = m_BtnBackPos     + Vector3.down * m_EaseButtonDown;
			m_BtnOk.transform.localPosition        = m_BtnOkPos       + Vector3.down * m_EaseButtonDown;

			System.Action onCompleteDeck = ()=>
			{
				iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos, "islocal", true, "time", (m_EaseTimeButtonIn*timescale), "easetype", m_EaseTypeButtonIn ) );
				// Both buttons use the same duration, and only the OK button tween carries
				// onComplete.
				iTween.MoveTo( m_BtnOk.gameObject, iTween.Hash( "position", m_BtnOkPos, "islocal", true, "time", (m_EaseTimeButtonIn*timescale), "easetype", m_EaseTypeButtonIn, "oncomplete", onComplete ) );
			};
			
			// The window stays hidden until the title arrives, then CompAnimeList shows it.
			m_DeckWindow.SetActive( false );
			System.Action CompAnimeList = ()=>
			{
				m_DeckWindow.SetActive( true );
				// Starts squashed to 0.001 in Y and scales to 1 over m_EaseTimeDeckIn × timescale.
				m_DeckWindow.transform.localScale = new Vector3( 1.0f, 0.001f, 1.0f );
				iTween.ScaleTo( m_DeckWindow.gameObject, iTween.Hash( "y", 1, "islocal", true, "time", (m_EaseTimeDeckIn*timescale), "easetype", m_EaseTypeDeckIn, "oncomplete", onCompleteDeck ) );
			};
			
			// Title is placed left by m_EaseTitleLeft and slides back to its fixed rest position;
			// its completion starts the window stage.
			m_LocationName.transform.localPosition = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
			iTween.MoveTo( m_LocationName.gameObject, iTween.Hash( "position", m_LocationNamePos, "islocal", true, "time", (m_EaseTimeTitleIn*timescale), "easetype", m_EaseTypeTitleIn, "oncomplete", CompAnimeList ) );
		}
		
		/// <summary>
		/// 「クエストDeck」から「エリアフレンド」へのアニメーション
		/// </summary>
		public void AnimateToBackward( System.Action onComplete )
		{
			// Skips the outgoing animation while the shortcut flag is set.
			if( m_isShorcutAnimationBackward ) { onComplete(); return ; }

			Vector3 ptnLocationName = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
			Vector3 ptnBtnBack      = m_BtnBackPos      + Vector3.down * m_EaseButtonDown;
			Vector3 ptnBtnOk        = m_BtnOkPos        + Vector3.down * m_EaseButtonDown;
			
			System.Action CompAnime = ()=>
			{
				onComplete();
			};

			iTween.MoveTo( m_LocationName.gameObject, iTween.Hash( "delay", m_DelayTimeListItem*2, "position", ptnLocationName, "islocal", true, "time", (m_EaseTimeTitleOut*timescale), "easetype", m_EaseTypeTitleOut, "oncomplete", CompAnime ) );
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", ptnBtnBack, "islocal", true, "time", (m_EaseTimeButtonOut*timescale), "easetype", m_EaseTypeButtonOut ) );
			iTween.MoveTo( m_BtnOk.gameObject, iTween.Hash( "position", ptnBtnOk, "islocal", true, "time", (m_EaseTimeButtonOut*timescale), "easetype", m_EaseTypeButtonOut ) );

			
			System.Action CompAnimeDeck = ()=>
			{
				m_DeckWindow.SetActive( false );
			};
			
			iTween.ScaleTo( m_DeckWindow.gameObject, iTween.Hash( "y", 0.001f, "islocal", true, "time", (m_EaseTimeDeckOut*timescale), "easetype", m_EaseTypeDeckOut, "oncomplete", CompAnimeDeck ) );
		}
		
		/// <summary>
		/// Rest positions for the slide; the title position is fixed here, the button positions are
		/// read from the scene.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_LocationNamePos      = new Vector3( -10f, 500f );
			m_BtnBackPos           = m_BtnBack.transform.localPosition;
			m_BtnOkPos             = m_BtnOk.transform.localPosition;
		}
	}


	/// <summary>
	/// Passed to ChangeLocationDifficult from the Normal and Hard buttons and on location entry.
	/// </summary>
	private enum Difficult
	{
		Normal, Hard
	}

	#endregion


	#region Variables

	private const int					NpcMasterId = 10400010;
	private const int					NpcAirisId = 20600000;

	[SerializeField] UI_AreaDifficultButton	difficultButton;

	[SerializeField] private List<UIPanel> m_UIPanels;

	/// <summary>
	/// Areas with an id below this get no chapter title: HaveToOccurChapterTitle returns false, and
	/// GetTitleName and GetChapterTitlePath return empty strings.
	/// </summary>
	private const int					m_ChapterTitleAreaMin = 2;
	
	/// <summary>
	/// Set by ShowAreaTalkEvent when the area-clear talk actually plays during this pass; at the
	/// end of the talk chain it decides between the clear screen and the normal continuation.
	/// </summary>
	private bool						m_isClearActing = false;
	
	/// <summary>
	/// Index into m_AreaLocations of the icon the character stands at; starts at 0 by default.
	/// </summary>
	private int							m_CurrentLocationNo;
	private string						m_CurrentQuestCode;
	
	/// <summary>
	/// Icons in creation order; MapEvent.m_LocationNo and m_CurrentLocationNo index into this list.
	/// Rebuilt by AreaLocationEventUpdate, which may drop the last-added icon when it is hidden.
	/// </summary>
	private List<UI_AreaLocation>		m_AreaLocations = new List<UI_AreaLocation>();
	/// <summary>
	/// Asset lookup by path: AreaLocationEventUpdate reads icon textures from it, and Open_Impl
	/// adds the location background images.
	/// </summary>
	private AssetsModel					m_Resources = new AssetsModel();
	
	/// <summary>
	/// Screens of the area UI in the order the player moves forward from the map; ChangePlace maps
	/// each pair of current and target place to an animation chain.
	/// </summary>
	enum Place
	{
		Map,
		EventSelect,
		Location,
		Friend,
		Deck,
	};

	/// <summary>
	/// True after entering through the event banner or icon. Decides whether the location back
	/// button returns to EventSelect or Map, and whether a location may use a plain background
	/// image.
	/// </summary>
	private bool						m_IsEventMode;
	/// <summary>
	/// Assigned at the very end of ChangePlace, so the switch there reads the place being left; the
	/// animation callbacks run after the assignment.
	/// </summary>
	private Place						m_CurrentPlace;

	/// <summary>
	/// When not empty, CleanUpLocationPrefab unloads this path from ResourceManager and clears it.
	/// </summary>
	private string                      m_LocationPrefabPath = string.Empty;

	/// <summary>
	/// Talk names played in order by ShowAreaTalkEvent(int, Action); this class appends the
	/// area-clear talk.
	/// </summary>
	private List<string>				m_AreaTalkEvents	= new List<string>();
	
	/// <summary>
	/// At most one simple talk exists: CreateSimpleTalk destroys the previous one before creating
	/// another.
	/// </summary>
	private UI_SimpleTalk				m_SimpleTalk;
	
	/// <summary>
	/// Tutorial pointer fingers. The location, friend and deck fingers are replaced when their
	/// screens open, and OnDestroy destroys all four.
	/// </summary>
	private GameObject					m_FingerObjMap;
	private GameObject					m_FingerObjLocation;
	private GameObject					m_FingerObjFriend;
	private GameObject					m_FingerObjDeck;

	private GameObject					m_Sunlight;
	private EffectController			m_WindEffect;

	private UI_InputUserName			m_InputUserName;
	
	// ログインボーナス
	private DailyBonusModel.Param		m_DailyBonus;
	private UI_DailyBonus				m_DailyBonusUI;


	#endregion
	
	//=============================================================

	#region UIController
	
	public float m_CameraDelay = 0.5f;
	/// <summary>
	/// Together with m_CameraDelay, times the map pan toward an icon. MoveCameraToPosition waits
	/// their sum, 0.5 + 1.5 = 2 s with the defaults, before its callback.
	/// </summary>
	public float m_CameraTime = 1.5f;
	/// <summary>
	/// A spawned icon waits m_IconDelay and then grows for m_IconTime; with the defaults it
	/// finishes at 2.0 s, the same moment the default camera pan ends.
	/// </summary>
	public float m_IconDelay = 1.5f;
	public float m_IconTime = 0.5f;
	/// <summary>
	/// Subtracted before the target is negated for the map root. An icon at (200, 100) moves the
	/// root to (-200, -130), which puts the icon at (0, -30) relative to the root's parent.
	/// </summary>
	public Vector3 m_Ofs = Vector3.down * 30f;
	/// <summary>
	/// Armed by SetupMapInAnimationFirst and consumed by MapInAnimationFirst, so the opening zoom
	/// runs once per arming.
	/// </summary>
	private bool m_doesNeedMapInAnimation = true;
	/// <summary>
	/// Guard shared by MapInAnimation and MapOutAnimation: while a zoom runs, new zoom requests
	/// (for example repeated pinch events) are dropped.
	/// </summary>
	private bool m_hasCompletedZoom = true;

	public ChapterTitleInfo m_ChapterTitleInfo = new ChapterTitleInfo();
	
	//=============================================================

	[SerializeField] GameObject m_OverAll;
	[SerializeField] GameObject m_PlaceMap;
	[SerializeField] GameObject m_PlaceEventSelect;
	[SerializeField] GameObject m_PlaceLocation;
	[SerializeField] GameObject m_PlaceFriend;
	[SerializeField] GameObject m_PlaceDeck;
	[SerializeField] GameObject m_CommonBG;
	
	/// <summary>
	/// Serialized with the component; Awake links m_LocationInfo to m_FriendInfo and m_FriendInfo
	/// to m_DeckInfo for the background height hand-offs.
	/// </summary>
	public MapInfo				m_MapInfo					= new MapInfo();
	public EventSelectInfo		m_EventSelectInfo			= new EventSelectInfo();
	public LocationInfo			m_LocationInfo				= new LocationInfo();
	public DetailInfo			m_DetailInfo				= new DetailInfo();
	public HelperViewInfo		m_FriendInfo				= new HelperViewInfo();
	public DeckInfo				m_DeckInfo					= new DeckInfo();
	
	/// <summary>
	/// Passed to iTween as a speed, so the walk takes longer on longer paths instead of lasting a
	/// fixed time.
	/// </summary>
	public float				m_TestCharaWalkSpeed		= 225.0f;

	/// <summary>
	/// Must run before the first ChangePlace: it captures the rest positions the slide animations
	/// depend on and links the info objects. It also subscribes the deck-centering handler and the
	/// optional banner click.
	/// </summary>
	void Awake()
	{
		m_EventSelectInfo.SetupDefaultPos();
		
		m_LocationInfo.SetupDefaultPos();
		m_LocationInfo.nextHelperViewInfo = m_FriendInfo;
		
		m_FriendInfo.SetupDefaultPos();
		m_FriendInfo.nextDeckInfo = m_DeckInfo;

		// Removed again in OnDestroy.
		m_DeckInfo.m_UICenterOfChild.onStart += OnCenterOfChild;
		m_DeckInfo.SetupDefaultPos();

		// The banner is optional; a click requests the event list, and a successful response opens
		// EventSelect.
		if( null != m_MapInfo.m_EventBanner ) m_MapInfo.m_EventBanner.OnClick = banner => RequestEventQuestList();

		iTween.ClearInvalidTweeens();
	    Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Releases what this screen created or subscribed to outside its own hierarchy: sunlight, wind
	/// effect, camera root, pinch and centering handlers, the location prefab, talk, fingers and
	/// popups. References are nulled after destruction.
	/// </summary>
	void OnDestroy()
	{
		if( m_Sunlight != null ) {
			Destroy( m_Sunlight );
			m_Sunlight = null;
		}
		if( m_WindEffect != null ) {
			Singleton<EffectManager>.I.Destroy( m_WindEffect );
			m_WindEffect = null;
		}
		// Checked before use because CameraManager may no longer be valid during teardown.
		if( Singleton<CameraManager>.IsValid() )
		{
			Singleton<CameraManager>.I.root3D = null;
		}
		// Removing a handler that is not attached leaves a C# delegate unchanged, so this is fine
		// whatever place was active.
		Gesture.onPinchE -= this.OnPinch;
		m_DeckInfo.m_UICenterOfChild.onStart -= OnCenterOfChild;
		CleanUpLocationPrefab();
		DestroySimpleTalk();
		
		if( m_FingerObjMap != null ) {
			Destroy( m_FingerObjMap );
			m_FingerObjMap = null;
		}
		if( m_FingerObjLocation != null ) {
			Destroy( m_FingerObjLocation );
			m_FingerObjLocation = null;
		}
		if( m_FingerObjFriend != null ) {
			Destroy( m_FingerObjFriend );
			m_FingerObjFriend = null;
		}
		if( m_FingerObjDeck != null ) {
			Destroy( m_FingerObjDeck );
			m_FingerObjDeck = null;
		}
		if( null != m_DailyBonusUI ) {
			Destroy( m_DailyBonusUI.gameObject );
			m_DailyBonusUI = null;
		}
		if( m_InputUserName != null ) {
			Destroy( m_InputUserName.gameObject );
			m_InputUserName = null;
		}
	}
	
	/// <summary>
	/// Makes active panels in m_UIPanels update, mark themselves dirty and refresh; inactive panels
	/// are skipped. ChangePlace calls it when transitions finish.
	/// </summary>
	public void ForceRefresh() {
		if( m_UIPanels == null ) return ;
		m_UIPanels.ForEach( p => {
			if( p.gameObject.activeInHierarchy ) { p.Update(); p.SetDirty(); p.Refresh(); }
		});
	}

	

	/// <summary>
	/// Saves application data and sets global light and outline parameters, then hands off to the
	/// Open_Impl coroutine, which calls onComplete(true) at the end of its chain.
	/// </summary>
	public override void Open( System.Action<bool> onComplete )
	{
		Singleton<GlobalDataManager>.I.SaveApplicationData();
		
		Singleton<GraphicsManager>.I.lightDirection = new Vector4( -0.15f, -1.0f, -0.25f, 0.0f );

		Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;
		StartCoroutine( Open_Impl( onComplete ) );
	}
	
	/// <summary>
	/// Steps run strictly in sequence: daily bonus layout, daily bonus data, assets model, local
	/// card data (load, link, cache), then the world list, area list, quest list and asset list
	/// callbacks. The comment on the card load explains why it must follow the helper data.
	/// </summary>
	public IEnumerator Open_Impl( System.Action<bool> onComplete )
	{
		// The daily bonus prefab is instantiated under OutGameManager, moved onto one layer,
		// paired with its own camera and left inactive until ShowDailyBobus.
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( OutSideParam.DAILY_BONUS_LAYOUT, this, asset => {
			GameObject go = Instantiate( asset.asset ) as GameObject;
			go.transform.parent = Singleton<OutGameManager>.I.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;

			// set Layer of child3D objects
			foreach( Transform tm in go.GetComponentsInChildren<Transform>() ) {
				// Every transform in the instance, children included, goes to StageAction, the
				// layer the camera below renders.
				tm.gameObject.layer = LayerMask.NameToLayer( "StageAction" );
			}
			
			// カメラ3D用
			Camera cam = go.gameObject.GetComponentInChildren<Camera>();
			cam.cullingMask = ( 1 << LayerMask.NameToLayer( "StageAction" ) ) & ~( 1 << LayerMask.NameToLayer( "Water" ) );
			cam.depth = 4.0f;
			
			// 非表示にしとく
			go.SetActive( false );
			
			m_DailyBonusUI = go.GetComponent<UI_DailyBonus>();
		}, false, false ) );

		// Yields until a successful response; RequestDailyBonus shows a retry dialog on errors.
		yield return StartCoroutine( RequestDailyBonus( dailybonus => m_DailyBonus = dailybonus ) );

		yield return StartCoroutine( Singleton<AreaManager>.I.UpdateAssetsModel( param => m_Resources = param ) );

		// ローカルのキャラデータを取得する(フレンド編成済みデータを取得した後にやらないと復元されてしまう)
		yield return StartCoroutine( LocalCardDataUtil.Load() );
		// カードデータの紐付けを行う
		yield return StartCoroutine( LocalCardDataUtil.SetupDeckAllCards( Singleton<GlobalDataManager>.I.m_Player ) );
		// カードデータのキャッシュをつくる
		yield return StartCoroutine( LocalCardDataUtil.CacheDeckAllCards() );
		
		// World and area come first because the quest list request below sends the chosen world
		// and area ids.
		RequestWorldList(()=> RequestAreaList(()=>
		{
            var params_ = new QuestListSendParam();
            params_.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
            params_.aid = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		
			var netParam = new NetworkManager.Param<NetworkManager.Method.POST> {
				endpoint = QuestListModel.URL,
				sendQueryString = params_,
				retModel = true,
				useCache = true,
				useAPIDomainFromCache = true,
			    oncomplete = delegate(bool success, object r) {
					if (success==false) return;
			    	
					var questListModel = r as QuestListModel;
					QuestListModel ret = questListModel;
					
					//--------------------------------------------------------------------------------------

					Singleton<GlobalDataManager>.I.m_CurrentArea.questList = ret.result;

					// 既読の会話をローカルにも保存する
					ret.result.quests.ForEach( q => {
						// Read flags from the server are copied into local save data so
						// IsLocationTalk later treats those talks as seen.
						if( !string.IsNullOrEmpty( q.afterTalkEventName ) && q.afterRead != 0 ) {
							Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk( q.afterTalkEventName );
						}
						if( !string.IsNullOrEmpty( q.beforeTalkEventName ) && q.beforeRead != 0 ) {
							Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk( q.beforeTalkEventName );
						}
					});
					
					// World clear opens the congratulations notice; otherwise a banner keeps its
					// texture on the stored quest list; otherwise the news notification opens.
					if( ret.result.IsWorldClear() ) Singleton<NotificationManager>.I.OpenCongrats();
					else if( ret.result.banner != null )
						Singleton<GlobalDataManager>.I.m_CurrentArea.questList.banner.BannerInfoTexture = ret.result.banner.BannerInfoTexture;
					else
						Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_News, null );
					
					//--------------------------------------------------------------------------------------
					
					Singleton<GlobalDataManager>.I.m_CommonSaveData.SaveProc();
					GlobalDataManager.SaveCache<LocalCommonSaveData>( LocalCommonSaveData.URL );
					

					AreaModel.Param areas = Singleton<GlobalDataManager>.I.m_CurrentArea;
					
					// クエストロケーションのクリアチェック
					{
					    List<LocationModel.Param> locationList = areas.questList.locations;

						// Completion is recomputed from scratch. A location with no quests is
						// marked complete too, since 0 complete equals 0 total; isolated locations
						// stay false.
						foreach (var location in locationList) {
							// ロケーション完了フラグ初期化
							location.SetCompleteFlag (false);
							// ロケーションが孤立しているならスルー
							if (location.IsIsolated() == true) {
								continue;
							}
							// 全クエストが完了していたらロケーション完了フラグを保存
							List<QuestModel.Param> questList = areas.questList.quests.FindAll (q => q.locationId == location.locationId);
							int completeCount = questList.Count (q => q.IsComplete == true);
							if (completeCount == questList.Count) {
								location.SetCompleteFlag (true);
							}
						}
					}
					
					
					//=========================================================================
					
					Singleton<NetworkManager>.I.Request<AssetsModel>( AssetsModel.URL, asset =>
					{
					    var assetBundles = asset.assetBundleList;
					    var locations = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations;

					    foreach (var locationParam in locations) {
					        // Each location gets the bundle named location_{id}, for example
					        // location_12 for id 12; Find returns null when there is none.
					        locationParam.AssetBundle = assetBundles.Find(b => b.name == string.Format("location_{0}", locationParam.locationId));
					    }
					    foreach( var l in locations.Select((v,i)=>new{v,i}) )
					    {
					        m_Resources.results.Add( l.v.GetImageAssetPath(), new AssetModel{ asset = l.v.BackgroundImage });
					    }

						string questCode = string.Empty;
						AreaModel.Param areaModel = Singleton<GlobalDataManager>.I.m_CurrentArea;
						
						// 最後にクリアしたロケーションボタンを配置するために、探索を行う
						var selectLocations = areaModel.questList.locations.Where(item => item.locationId == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId);
						LocationModel.Param location = (selectLocations.Count() > 0) ? selectLocations.FirstOrDefault() : areaModel.questList.locations[0];
						string locationCode = "0";
						
						// クエスト数で、ロケーションの何地点目かを探索する
						List<QuestModel.Param> quests = areaModel.questList.quests.FindAll(q => q.locationId == location.locationId);
						if( 0 < quests.Count )
						{
							// The first quest at that location supplies m_CurrentQuestCode, later
							// shown as "Quest " plus this name on the deck screen.
							questCode = quests[0].name;
							List<string> splitedCode = questCode.Split('-').ToList();
							
							if( 0 < splitedCode.Count )
							{
								locationCode = splitedCode[0];
							}
						}
						
						// Final step of opening: rebuild the icons, arm the opening zoom, enter
						// the map and report success.
						System.Action onCompFrame = () => {
							m_CurrentQuestCode = questCode;
							m_LocationInfo.m_Quests = areaModel.questList.quests;

							AreaLocationEventUpdate();
							SetupMapInAnimationFirst();
							ChangePlace( Place.Map );
							onComplete( true );
						};
						
						onCompFrame();
					}
					
					, string.Empty
					);
				}
			};
			NetworkManager.Request( netParam );
		}));
	}

	/// <summary>
	/// True when every quest in m_Quests at that location is complete, and also when the location
	/// has none there.
	/// </summary>
	bool IsLocationComplete( int locationId )
	{
		var locationQuests = m_LocationInfo.m_Quests.Where( q => q.locationId == locationId ).ToList();
		bool allComplete = true;
		locationQuests.ForEach( q => { if( !q.IsComplete ) allComplete = false; } );
		return allComplete;
	}
	
	/// <summary>
	/// Picks the world saved as last visited, or the first world, and stores it globally and in
	/// save data before continuing. On error the user can retry with the same callback or leave for
	/// the Fatal scene.
	/// </summary>
	internal static void RequestWorldList( System.Action onComplete )
	{
		Singleton<NetworkManager>.I.Request<WorldListModel>(
			WorldListModel.URL,
			ret => {
				switch(ret.Error) {
				case App.Network.Error.None:
					
					List<WorldModel.Param> worlds = ret.result.worlds;
					var findWorld = worlds.Where( w => w.id == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId );
					// worlds[0] requires a non-empty world list when the saved world is not found.
					WorldModel.Param currentWorld = ( 0 < findWorld.Count() ) ? findWorld.FirstOrDefault() : worlds[0];
					
					Singleton<GlobalDataManager>.I.m_CurrentWorld = currentWorld;
					Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = currentWorld.id;
					
					onComplete();
					
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
						if( sel == Dialog.Result.Yes ) RequestWorldList( onComplete );
						else SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					});
					break;
				}
			},
			string.Empty
		);
	}
	
	/// <summary>
	/// Needs m_CurrentWorld, set by RequestWorldList. Chooses the saved area or the first area and
	/// records it, with the same retry-or-Fatal handling.
	/// </summary>
	void RequestAreaList( System.Action onComplete )
	{
		AreaListSendParam areaListSendParam = new AreaListSendParam();
		areaListSendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(
			WorldModel.URL,
			areaListSendParam,
			ret => {
				switch(ret.Error) {
				case App.Network.Error.None:
					
					List<AreaModel.Param> areas = ret.result.areas;
					Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = areas;
					
					// 最後にクリアしたエリアを配置する為、探索する
					var findAreas = areas.Where( a => a.areaId == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId );
					AreaModel.Param area = ( 0 < findAreas.Count() ) ? findAreas.FirstOrDefault() : areas[0];
					
					Singleton<GlobalDataManager>.I.m_CurrentArea = area;
					Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = area.areaId;
					
					onComplete();
					
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
						if( sel == Dialog.Result.Yes ) RequestAreaList( onComplete );
						else SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					});
					break;
				}
			},
			string.Empty
		);
	}
	
	/// <summary>
	/// Blocks input with the common frontal collider during the request. Success stores the event
	/// list, turns on event mode and opens EventSelect; the collider is cleared on success and on
	/// the path to Fatal, while a retry keeps it on.
	/// </summary>
	void RequestEventQuestList()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		Singleton<NetworkManager>.I.Request<QuestEventListModel>(
			QuestEventListModel.URL,
			ret => {
				switch(ret.Error) {
				case App.Network.Error.None:
					
					//クエストイベントリストを保持
					Singleton<GlobalDataManager>.I.m_CurrentEvent = ret.result;
					
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					m_IsEventMode = true;
					ChangePlace( Place.EventSelect );
					
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
						if( sel == Dialog.Result.Yes ) RequestEventQuestList();
						else {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
						
					});
					break;
				}
			},
			string.Empty
		);
	}
	
	/// <summary>
	/// Asks the server to create the quest run. Success saves the centered deck and the generated
	/// quest, plays the start jingle, stops the music and enters the in-game scene. Known errors
	/// route to dialogs that recover stamina, or go to the area or inn scenes.
	/// </summary>
	void RequestQuestGenerate( QuestGenerateModel.RequestSendForm sendParam )
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(
			QuestGenerateModel.addres,
			sendParam,
			ret => {
				switch(ret.Error) {
				case App.Network.Error.None:
					
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					SetOverAll(true);
					
					Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo = m_DeckInfo.m_CurrentDeckNo;
					Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
					
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart, false);
					Singleton<SoundManager>.I.StopBGM(0);
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame);
					
					break;
				// Stamina shortage: after the dialog, a successful recovery resends the same
				// sendParam, including its quest token; a failed one just releases input.
				case App.Network.Error.ERR_QUEST_NOT_ENOUGH_STAMINA:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "スタミナが足りません", sel =>
					{
					    Singleton<GlobalDataManager>.I.m_Player.StaminaRecovery( success =>
							{
								if( success )
								{
									RequestQuestGenerate(sendParam);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								}
							});
					});
					
					break;
				case App.Network.Error.ERR_QUEST_NOT_OPEN:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, sel =>
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
					});
					break;
				case App.Network.Error.ERR_QUEST_COST_OVER:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "デッキコストがオーバーしています。\nデッキ再編成後にクエストを開始してください。", sel =>
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
					});
					break;
				case App.Network.Error.ERR_QUEST_WEAPON_OVER:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "武器所持数がオーバーしています。\n売却後にクエストを開始してください。", sel =>
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
					});
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
						if( sel == Dialog.Result.Yes ) RequestQuestGenerate( sendParam );
						else {
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
					break;
				}
			},
			string.Empty
		);
	}



	/// <summary>
	/// Dispatches on the button GameObject's name, so a renamed button falls into default and does
	/// nothing.
	/// </summary>
	public void OnButton( GameObject buttonObj ){
		switch( buttonObj.name )
		{
		case "Button (btn_back) Map":
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World);
			break;
		// The location back button returns to whichever screen led here: EventSelect in event
		// mode, otherwise the map.
		case "Button (btn_back) Location":
				if(m_IsEventMode)
				{
					ChangePlace( Place.EventSelect );
				}
				else
				{
					ChangePlace( Place.Map );
				}
			break;
		case "Button (btn_back) Friend":
			ChangePlace( Place.Location );
			break;
		case "Button (btn_back) EventSelect":
			ChangePlace( Place.Map );
			break;
		case "Button (btn_back) Deck":
			ChangePlace( Place.Friend );
			break;
		// During the in-game character change tutorial, a deck with fewer than two hand units is
		// blocked with a talk and no request is sent.
		case "Button (btn_challenge) Deck":
            // チュートリアル中なら失敗させない
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameCharaChangeTutorial() && Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count < 2) {
                var talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                var open_info = new UI_SimpleTalk.OpenInfo();
                var page_info = new UI_SimpleTalk.PageInfo();
                page_info.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_CHANGE_WARN);
                page_info.SetCharacter(NpcMasterId);
                open_info.m_PageInfos.Add(page_info);
                talk.Open(open_info, () => DestroySimpleTalk());
                return;
            }

			Singleton<NetworkManager>.I.m_IsOnlineMode = false;

		    // The request combines a new quest token, the current quest, the centered deck, the
		    // chosen helper and its card, and the hard flag from save data (1 or 0).
		    var sendParam = new QuestGenerateModel.RequestSendForm();
		    sendParam.qt = QuestGenerateModel.CreateQuestToken();
			sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
			sendParam.did = m_DeckInfo.m_CurrentDeckNo;
			sendParam.fid = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
			sendParam.fcid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
			sendParam.hard = (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard == true) ? 1 : 0;
			RequestQuestGenerate(sendParam);

			break;
		case "Button Normal Location":
			ChangeLocationDifficult( Difficult.Normal );
			break;
		case "Button Hard Location":
			ChangeLocationDifficult( Difficult.Hard );
			break;
		case "Button Change Location":
			// Cycles the view mode: ChangeQuestViewMode reduces the index mod 2, so 0 goes to 1
			// and 1 goes back to 0.
			m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode( m_LocationInfo.m_ShowParamIndex + 1 );
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Destroys the prefab instance and unloads its resource path. The two parts are independent
	/// and do nothing when already cleared, so repeated calls are harmless.
	/// </summary>
	void CleanUpLocationPrefab()
	{
		if( null != m_LocationInfo.LocationPrefabObject ) {
			Destroy( m_LocationInfo.LocationPrefabObject );
			m_LocationInfo.LocationPrefabObject = null;
		}
		if( ! string.IsNullOrEmpty( m_LocationPrefabPath ) ) {
			Singleton<ResourceManager>.I.Unload( m_LocationPrefabPath, this );
			m_LocationPrefabPath = string.Empty;
		}
	}

	/// <summary>
	/// Marks a talk as read on the server. baType is 1 when talkName is the quest's after-talk,
	/// else 0. A reward opens the reward dialog before onComplete; an already-read error counts as
	/// success; other errors offer retry or Fatal.
	/// </summary>
	void SendTalkReadModel( UI_QuestListTalkItem item, string talkName,  System.Action onComplete ) {
		
		var p = new TalkReadModel.RequestSendForm();
		p.qid = item.m_Quest.questId;
		p.baType = item.m_Quest.afterTalkEventName == talkName ? 1 : 0;
		p.hard = (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard == true) ? 1 : 0;

		Singleton<NetworkManager>.I.Request<TalkReadModel.RequestSendForm, TalkReadModel>(
			TalkReadModel.addres,
			p,
			(ret) => {
				
				if(ret.Error == App.Network.Error.None) { 
					
					if( ret.result.reward.rewardType != 0) {
						Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.SetupReward( ret.result, () => onComplete() );
					}
					else {
						onComplete();
					}
					
				}
				else if( ret.Error == App.Network.Error.ERR_QUEST_READED) {
					onComplete();
				}
				else {
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
						if( sel == Dialog.Result.Yes ) SendTalkReadModel( item, talkName, onComplete );
						else SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					});
				}
				
			},
			string.Empty );
	}
	UI_ResultRewardListItem		talkReadRewardDialog;


	/// <summary>
	/// Central transition. First it builds closures: CompAnimeTo* prepares a screen's contents and
	/// visibility, CompAnimeFrom* runs tutorial hooks, refreshes panels and calls
	/// SetOverAll(false). The switch then chooses an animation chain from the pair of
	/// m_CurrentPlace and place. For pairs without a chain it runs the To and From steps back to
	/// back.
	/// </summary>
	void ChangePlace( Place place )
	{
		// The world button stays hidden through the transition; only the map path turns it on
		// again, according to tutorial state.
		m_MapInfo.m_ButtonWorld.gameObject.SetActive(false);

		// マップへ遷移を開始するとき用
		System.Action CompAnimeToMap = () =>
		{
			// Shows the map and hides every overlay screen; the Map case calls this first and then
			// reactivates the screen being left so its outgoing animation can be seen.
			SetOverAll(true);
			m_CommonBG.SetActive(false);
			m_PlaceMap.SetActive(true);
			m_PlaceEventSelect.SetActive(false);
			m_PlaceLocation.SetActive(false);
			m_PlaceFriend.SetActive(false);
			m_PlaceDeck.SetActive(false);
			m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
		};
		
		// アニメーションが終了したらOverAllを戻すとき用
		System.Action MapCompleteAction = () =>
		{
			// After a return to the map, quest and event list items and the location prefab are
			// destroyed. Then the chapter title, daily bonus, area talks, opening zoom and icon
			// spawns run in that order, each started from the previous one's callback.
			ForceRefresh();
			// エリアMapにクエストは残さないので、アニメーション終了後で全リストをDestroyする
			foreach( UI_QuestListItem item in m_LocationInfo.m_QuestListItems )
			{
				Destroy( item.gameObject );
			}
			m_LocationInfo.m_QuestListItems.Clear();
			
			CleanUpLocationPrefab();

			// エリアMapにイベントロケーションは残さないので、アニメーション終了後で全リストをDestroyする
			foreach( UI_EventLocationListItem item in m_EventSelectInfo.m_EventLocationListItems )
			{
				Destroy( item.gameObject );
			}
			m_EventSelectInfo.m_EventLocationListItems.Clear();

			if( null != m_MapInfo.m_EventBanner ) {
				m_MapInfo.m_EventBanner.SetEnable(false);
			}

            OccurChapterTitle(() =>
            {
                ShowDailyBobus(() =>
                {
	                ShowAreaTalkEvent(                              // タイトル回収後に会話
						() => {
							// First entry on this area and difficulty zooms for 1.2 s after 0.4 s;
							// later entries, known by a read flag named
							// area_in_camera_{area}_{hard|norm}, use 0.72 s after 0.2 s. For area
							// 3 on normal the key is area_in_camera_3_norm.
							float sec = 1.2f;
							float delay = 0.4f;
							string difficult = Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard ? "hard" : "norm";
							int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
							string cameraKey = string.Format( "area_in_camera_{0}_{1}", areaId, difficult );
							// 2回目以降はカメラ演出を短くする
							if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk( cameraKey ) ) {
								sec = 0.72f;
								delay = 0.2f;
							}
							else {
								Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk( cameraKey );
							}
							MapInAnimationFirst(sec, delay, () =>
                        {
							AreaLocationSpawnStart(() =>
							{
								SetOverAll(false);
								// World button visibility follows tutorial state, and the
								// world-tutorial finger is attached to it when that step is
								// active.
								m_MapInfo.m_ButtonWorld.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableWorld());
	                            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial())
	                            {
	                                CreateFinger(m_MapInfo.m_ButtonWorld.gameObject);
	                            }
	                            TutorialMapTalkEvent();
	                            TutorialMapFinger();
								if( null != m_MapInfo.m_EventBanner ) {
									m_MapInfo.m_EventBanner.SetEnable( true );
								}

								// エリア2到達時にプッシュ通知を登録する
							    if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId == 2 &&
							        !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("registerToken"))
							    {
							        // Guarded by the registerToken read flag so the native
							        // registration call is made once per save data.
							        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk("registerToken");
							        NetworkNative.createRegistrationId();
							    }
							});
						}); });
					}
				); });
		};
		
		// Builds event list items only when the list is empty, so returning from a location reuses
		// them. Rows step down 190 from y = 160: index 2 sits at 160 - 380 = -220.
		System.Action CompAnimeToEventSelect = ()=>{
			SetOverAll(true);
			
			CleanUpLocationPrefab();
			
			m_CommonBG.SetActive(true);
			m_PlaceEventSelect.SetActive(true);
			m_PlaceLocation.SetActive(false);

			// Create Event Location List Item
			if( 0 >= m_EventSelectInfo.m_EventLocationListItems.Count )
			{
				if( 0 < Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count )
				{
					foreach( var p in Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Select((v,i)=>new{v,i}) )
					{
						GameObject go = Instantiate( Resources.Load("UI/Prefabs/UI_EventLocationListItem" ) ) as GameObject;
						go.transform.parent         = m_EventSelectInfo.m_EventLocationList.transform;
						go.transform.localScale     = Vector3.one;
						go.transform.localPosition  = Vector3.up * 160.0f + Vector3.down * 190.0f * p.i;

						UI_EventLocationListItem item = go.GetComponent<UI_EventLocationListItem>();
						// Choosing an event location stores it, switches m_Quests to the event's
						// quests and opens Location.
						item.Open( p.v, ret => {
						    Singleton<GlobalDataManager>.I.m_CurrentLocation = ret;

							//クエストイベントに存在するクエストをコピー
							m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests;
							ChangePlace( Place.Location );
							
						});
						
						m_EventSelectInfo.m_EventLocationListItems.Add(item);
						
						// 開かれたときおそらくロードしてて欲しい画像なので１番目だけ読み込む
						if( 0 == p.i )
						{
							// Only the first event's advertise image is loaded, into
							// m_TextureAdvertiseBG[0].
							Singleton<ResourceManager>.I.LoadAsyncRequest(
								p.v.GetAdvertiseImgPath(),
								this,
								asset =>
							{
								if( m_EventSelectInfo != null && m_EventSelectInfo.m_TextureAdvertiseBG[0] != null)
								{
									m_EventSelectInfo.m_TextureAdvertiseBG[0].mainTexture = asset.asset as Texture2D;
								}
							});
						}
					}
				}
				else
				{
					// With no events, a not-found advertise image is loaded instead.
					Singleton<ResourceManager>.I.LoadAsyncRequest(
						LocationEventModel.Param.GetAdvertiseNotFoundImgPath(),
						this,
						asset =>
					{
						if( m_EventSelectInfo != null && m_EventSelectInfo.m_TextureAdvertiseBG[0] != null)
						{
							m_EventSelectInfo.m_TextureAdvertiseBG[0].mainTexture = asset.asset as Texture2D;
						}
					});
				}
			}
			
			// The not-found label is shown while the list is empty.
			m_EventSelectInfo.m_LabelNotFound.gameObject.SetActive( (0>=m_EventSelectInfo.m_EventLocationListItems.Count) );
		};
		System.Action CompAnimeFromEventSelect = ()=>{
			ForceRefresh();
			SetOverAll(false);
		};

		// Saves lastLocationId, sets the names, clears the old background and starts loading the
		// new one. The Map and EventSelect branches then wait in WaitLocationTextureLoad until one
		// of the load callbacks sets mainTexture.
		System.Action CompAnimeToLocation = ()=>{
			SetOverAll(true);
			
			m_CommonBG.SetActive(true);
			m_PlaceEventSelect.SetActive(false);
			m_PlaceLocation.SetActive(true);
			m_PlaceFriend.SetActive(false);
			
			//listquest情報を保存する
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			
			m_LocationInfo.SetLocationName(Singleton<GlobalDataManager>.I.m_CurrentLocation.name);
			
			m_DeckInfo.m_LocationNameLabel.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
			
			
			CleanUpLocationPrefab();
			// Clearing mainTexture here makes WaitLocationTextureLoad wait for the new load rather
			// than accept the previous location's texture.
			m_LocationInfo.m_TextureImage.mainTexture = null;
			m_LocationInfo.m_TextureImage.shader      = null;

			// Instantiates the location prefab and points its BGCamera child at m_RenderTexture,
			// so the UI texture shows that camera's output through m_RenderShader.
			System.Action LoadLocationBg = delegate {
				Singleton<ResourceManager>.I.LoadAsyncRequest(
						Singleton<GlobalDataManager>.I.m_CurrentLocation.GetPrefabAssetPath(),
						this,
						asset =>
						{
							if( m_LocationInfo != null ) {
								m_LocationInfo.LocationPrefabObject = Instantiate( asset.asset as GameObject ) as GameObject;
								m_LocationInfo.LocationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
								m_LocationInfo.LocationPrefabObject.transform.localPosition = Vector3.zero;
								m_LocationInfo.LocationPrefabObject.transform.localScale = Vector3.one;
								
								m_LocationInfo.LocationPrefabObject.transform.FindChild("BGCamera").GetComponent<Camera>().targetTexture = m_LocationInfo.m_RenderTexture;
								m_LocationInfo.m_TextureImage.mainTexture = m_LocationInfo.m_RenderTexture;
								m_LocationInfo.m_TextureImage.shader = m_LocationInfo.m_RenderShader;
							}
						});
			};

			// In event mode a location may use a static image instead of a prefab.
			if(m_IsEventMode) {
				if( Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
				{
					Singleton<ResourceManager>.I.LoadAsyncRequest(
						Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath(),
						this,
						asset =>
						{
							if( m_LocationInfo != null && m_LocationInfo.m_TextureImage != null) {
								m_LocationInfo.LocationPrefabObject = null;
								m_LocationInfo.m_TextureImage.mainTexture = asset.asset as Texture2D;
							}
						});
				}
				else
				{
					LoadLocationBg();
				}
			}
			else {
				LoadLocationBg();
			}

			ChangeLocationDifficult( Difficult.Normal );
			
			UpdateQuestList();
			
			// Resets the quest items to view mode 0 and stores the resulting index.
			m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode(0);
		};
		
		// Runs when the location screen has finished arriving: tutorial talk and finger, then
		// input unblocked.
		System.Action CompAnimeFromLocation = ()=>{
			ForceRefresh();

			TutorialLocationTalkEvent();
			TutorialLocationFinger();
			SetOverAll(false);
		};

			
		// Rebuilds the helper list on every entry. The current quest's NPC entries take
		// precedence; when there are none, m_HelperInfos is used. Rows step down 160 from y = 255,
		// so row 3 sits at 255 - 480 = -225.
		System.Action CompAnimeToFriend = ()=>{
			SetOverAll(true);
			
			m_CommonBG.SetActive(true);
			m_PlaceLocation.SetActive(false);
			m_PlaceFriend.SetActive(true);
			m_PlaceDeck.SetActive(false);
			
			// エリアMapにフレンドは残さないので、アニメーション終了後で全リストをDestroyする
			foreach( UI_FriendListItem item in m_FriendInfo.m_FriendListItems )
			{
				Destroy( item.gameObject );
			}
			m_FriendInfo.m_FriendListItems.Clear();
			
			// Scroll is reset to the top before the new rows are added.
			Util.ClearPanelScroll( m_FriendInfo.m_FriendList, Vector3.zero );
			
			if( m_FingerObjFriend != null )
			{
				Destroy( m_FingerObjFriend );
				m_FingerObjFriend = null;
			}
			
			// ヘルパーリストを生成
			var npcParams = Singleton<GlobalDataManager>.I.m_CurrentQuest.npc;
			var npcHelpers = npcParams.Count > 0 ? npcParams : m_FriendInfo.m_HelperInfos;
			
			foreach( var p in npcHelpers.Select((v,i)=>new{v,i}) )
			{
				var friend = p.v;
				
				GameObject go = Instantiate( Resources.Load("UI/Prefabs/UI_FriendListItemQuest" ) ) as GameObject;
				go.transform.parent         = m_FriendInfo.m_FriendList.transform;
				go.transform.localScale     = Vector3.one;
				go.transform.localPosition  = Vector3.up * 255.0f + Vector3.down * 160.0f * p.i;
				
				UI_FriendListItem friendListItem = go.GetComponent<UI_FriendListItem>();
				friendListItem.CreateItem(friend, (npcParams.Count>0) ? UI_FriendListItem.DispType.NpcList : UI_FriendListItem.DispType.HelperList );
				
				// The row button, row background and icon all do the same thing: store this helper
				// and open Deck.
				friendListItem.m_OnButton = ( item ) =>
				{
					Singleton<GlobalDataManager>.I.m_HelperInfo = item.m_FriendInfo as HelperInfo;
					
					ChangePlace( Place.Deck );
				};
				friendListItem.m_OnButtonBG = friendListItem.m_OnButton;
				friendListItem.Icon.m_OnClick = ( icon ) =>
				{
					friendListItem.m_OnButton( friendListItem );
				};
				
				m_FriendInfo.m_FriendListItems.Add(friendListItem);
			}
			
		};

		// Quest list items are destroyed once the helper screen has arrived; CompAnimeToLocation
		// rebuilds the list on the way back.
		System.Action CompAnimeFromFriend = ()=>{
			foreach( UI_QuestListItem item in m_LocationInfo.m_QuestListItems )
			{
				Destroy( item.gameObject );
			}
			m_LocationInfo.m_QuestListItems.Clear();

			TutorialFriendTalkEvent();
			TutorialFriendFinger();
			SetOverAll(false);
			ForceRefresh();
		};

		// Fills quest details and crowns, then opens the player's decks in list items, reusing
		// items already created. The i-th crown reads SubMissions[i], so SubMissions needs at
		// least as many entries as m_Crown and m_CrownShine.
		System.Action CompAnimeToDeck = ()=>{
			SetOverAll(true);
			
			m_CommonBG.SetActive(true);
			m_PlaceFriend.SetActive(false);
			m_PlaceDeck.SetActive(true);
			
			m_DeckInfo.m_QuestLabel.text                       = "Quest " + m_CurrentQuestCode;
			m_DeckInfo.m_QuestTitle.text                       = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
			m_DeckInfo.m_QuestClearCondition.text              = Singleton<GlobalDataManager>.I.m_CurrentQuest.clearRequirement;
			List<QuestModel.Param.SubMission> subMissions      = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions;
			foreach( var subMission in m_DeckInfo.m_Crown.Select(( v, i ) => new { v, i } ) )
			{
				subMission.v.spriteName = ( subMissions[subMission.i].IsCleared ) ? "icn_bonus_s_on" : "icn_bonus_s_off";
			}
			foreach( var subMissionShine in m_DeckInfo.m_CrownShine.Select(( v, i ) => new { v, i } ) )
			{
				subMissionShine.v.gameObject.SetActive( subMissions[subMissionShine.i].IsCleared );
			}
			
			foreach( var deck in Singleton<GlobalDataManager>.I.m_Player.decks.Select((v,i)=>new{v,i}) )
			{
				UI_DeckListItem item = null;
				if( deck.i >= m_DeckInfo.m_DeckListItems.Count )
				{
					GameObject go = Instantiate( Resources.Load("UI/Prefabs/UI_DeckListItem" ) ) as GameObject;
					// The name suffix is the deck index; OnCenterOfChild parses it back to set the
					// current deck.
					go.name = "UI_DeckListItem" + deck.i;
					go.transform.parent         = m_DeckInfo.m_DeckList.transform;
					go.transform.localScale     = Vector3.one;
					// New items are spaced 720 apart relative to the saved deck: with deckNo 1,
					// deck 0 sits at -720, deck 1 at 0 and deck 2 at 720.
					go.transform.localPosition  = Vector3.right * 720.0f * (deck.i - Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo);
					item = go.GetComponent<UI_DeckListItem>();
					m_DeckInfo.m_DeckListItems.Add( item );
				}
				else
				{
					item = m_DeckInfo.m_DeckListItems[ deck.i ];
				}
				
				item.Open( deck.v, Singleton<GlobalDataManager>.I.m_HelperInfo, m_PlaceDeck );
				
				//現在のデッキ番号に従って、デッキ表示を真ん中へ移動
				if( deck.i == Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo )
				{
					// Calls OnCenterOfChild directly for the saved deck so arrows, page icons and
					// m_CurrentDeckNo match it from the start.
					OnCenterOfChild( item.gameObject );
				}
				
			}
			
		};

		// Runs when the deck screen has finished arriving: tutorial talk and finger, then input
		// unblocked and panels refreshed.
		System.Action CompAnimeFromDeck = ()=>{
			TutorialDeckTalkEvent();
			TutorialDeckFinger();
			SetOverAll(false);
			
			ForceRefresh();
		};
		
		switch( place )
		{
		case Place.Map:
			// Overlay screens are hidden first; the branches below reactivate the one being left
			// for its outgoing animation.
			CompAnimeToMap();

			// エリアMapにクエストは残さないので移動時は見た目上は非表示に遷移するだけにしておく
			if( m_CurrentPlace == Place.Location )
			{
				m_CommonBG.SetActive(true);
				m_PlaceLocation.SetActive(true);
				// LocationInfo.AnimateToBackward continues at once while its shortcut flag is set,
				// so the map unblurs right away in that case.
				m_LocationInfo.AnimateToBackward( () =>
				  {
					m_PlaceLocation.SetActive(false);
					m_CommonBG.SetActive(false);
					m_MapInfo.AnimateFromForWard( () =>
					  {
						m_AreaLocations.ForEach( x => x.SetTutorialFingerEnable(true));
						MapCompleteAction();
					});
				});
			}
			else if( m_CurrentPlace == Place.EventSelect )
			{
				m_CommonBG.SetActive(true);
				// The shared background is reset to non-common mode before the map unblurs.
				var commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Init();
				commonBG.SetCommonBGMode(false);
				
				m_PlaceEventSelect.SetActive(true);
				m_EventSelectInfo.AnimateToBackward( () =>
				  {
					m_PlaceEventSelect.SetActive(false);
					m_CommonBG.SetActive(false);
					m_MapInfo.AnimateFromForWard( () =>
					  {
						m_AreaLocations.ForEach( x => x.SetTutorialFingerEnable(true));
						MapCompleteAction();
					});
				});
			}
			else {
				// From Friend, Deck, or the initial Map value on first open, the map appears
				// without an unblur step.
				MapCompleteAction();
			}
			// Pinch zoom is attached only in the Map case; the other cases detach it.
			Gesture.onPinchE += this.OnPinch;
			break;
		case Place.EventSelect:
			if( m_CurrentPlace == Place.Map )
			{
				if(null != m_MapInfo.m_EventBanner) {
					m_MapInfo.m_EventBanner.SetEnable(false);
				}

				SetOverAll(true);
				m_PlaceEventSelect.SetActive(false);
				m_CommonBG.SetActive(false);
				m_AreaLocations.ForEach( x => x.SetTutorialFingerEnable(false));
				// From the map: blur first, then set the shared background to common mode, prepare
				// the list and slide it in.
				m_MapInfo.AnimateToForWard( () =>
				  {
					m_CommonBG.SetActive(true);
					var commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init();
					commonBG.SetCommonBGMode(true);
					
					CompAnimeToEventSelect();
					m_EventSelectInfo.AnimateFromBackWard( () =>
					  {
						CompAnimeFromEventSelect();
						SetOverAll(false);
					});
				});
			}
			else if( m_CurrentPlace == Place.Location )
			{
				// From Location the list is already built, so only the widgets need resetting
				// after the immediate backward animations.
				CompAnimeToEventSelect();
				
				m_LocationInfo.AnimateToBackward( () =>
				  {
					UI_CommonBG CommonBGTemp = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					CommonBGTemp.Init();
					CommonBGTemp.SetCommonBGMode(true);
					
					m_EventSelectInfo.AnimateFromForward( () =>
					  {
						// AnimateFromForward does not move anything, so the back button, title and
						// list items are snapped to their rest x here.
						m_EventSelectInfo.m_BtnBack.transform.localPosition = m_EventSelectInfo.m_BtnBackPos;
						Vector3 p                                           = m_EventSelectInfo.m_LocationName.transform.localPosition;
						p.x                                                 = 0f;
						m_EventSelectInfo.m_LocationName.transform.localPosition = p;
						foreach( UI_EventLocationListItem item in m_EventSelectInfo.m_EventLocationListItems )
						{
							Vector3 p2                                          = item.transform.localPosition;
							p2.x                                                = 0f;
							
							item.transform.localPosition = p2;
						}
						
						CompAnimeFromEventSelect();
					});
				});
			}
			else {
				// Other previous places: no animation, just prepare and finish.
				CompAnimeToEventSelect();
				CompAnimeFromEventSelect();
			}
			Gesture.onPinchE -= this.OnPinch;
			break;
		case Place.Location:
			if( m_CurrentPlace == Place.Map )
			{
				if(null != m_MapInfo.m_EventBanner) {
					m_MapInfo.m_EventBanner.SetEnable(false);
				}
				SetOverAll(true);
				m_PlaceLocation.SetActive(false);
				m_CommonBG.SetActive(false);
				m_LocationInfo.m_WindowImage.SetActive(false);

				m_AreaLocations.ForEach( x => x.SetTutorialFingerEnable(false));
				// A location finger left from an earlier visit is removed before the new one is
				// created in TutorialLocationFinger.
				if( null != m_FingerObjLocation ) {
					Destroy( m_FingerObjLocation );
					m_FingerObjLocation = null;
				}
				m_MapInfo.AnimateToForWard( () => {
						CompAnimeToLocation();
						// The location screen stays inactive until WaitLocationTextureLoad sees a
						// texture, then the background and list animate in.
						m_PlaceLocation.SetActive(false);
						StartCoroutine(WaitLocationTextureLoad(() =>
		                 {
							m_PlaceLocation.SetActive(true);
							m_CommonBG.SetActive(true);
							m_LocationInfo.m_WindowImage.SetActive(true);

							UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
							commonBG.Init();
							// Height starts at 0 because AnimateFromBackWard grows it to
							// CommonBGHeight.
							commonBG.Height = 0;
							m_LocationInfo.AnimateFromBackWard( () =>
							{
								CompAnimeFromLocation();
							});
						}));
					});
			}
			else if( m_CurrentPlace == Place.EventSelect )
			{
				
				SetOverAll(true);
				m_PlaceLocation.SetActive(false);
				m_CommonBG.SetActive(false);
				m_LocationInfo.m_WindowImage.SetActive(false);
				
				m_AreaLocations.ForEach( x => x.SetTutorialFingerEnable(false));
				
				// From EventSelect: slide the event list out, switch the shared background to
				// non-common mode, then follow the same load-then-animate steps as from the map.
				m_EventSelectInfo.AnimateToForward( () =>  {

					UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init();
					commonBG.SetCommonBGMode(false);
					

					CompAnimeToLocation();
					m_PlaceLocation.SetActive(false);
					StartCoroutine(WaitLocationTextureLoad(() => {
						m_PlaceLocation.SetActive(true);
						m_CommonBG.SetActive(true);
						m_LocationInfo.m_WindowImage.SetActive(true);
						m_LocationInfo.AnimateFromBackWard( () =>
						  {
							CompAnimeFromLocation();
						});
					}));
				});
			}
			else if( m_CurrentPlace == Place.Friend )
			{
				// From Friend the location contents are rebuilt first; after the backward
				// animations the widgets and background heights are snapped to rest values.
				CompAnimeToLocation();
				
				m_PlaceFriend.SetActive(true);
				m_PlaceLocation.SetActive(false);
				m_FriendInfo.AnimateToBackward( () =>
				  {
					m_PlaceFriend.SetActive(false);
					m_PlaceLocation.SetActive(true);
					m_LocationInfo.AnimateFromForward( () =>
					  {
						m_LocationInfo.m_BtnBack.transform.localPosition = m_LocationInfo.m_BtnBackPos;
						m_LocationInfo.m_BtnDetail.transform.localPosition = m_LocationInfo.m_BtnDetailPos;
						Vector3 p                                        = m_LocationInfo.m_LocationName.transform.localPosition;
						p.x                                              = 0f;
						m_LocationInfo.m_LocationName.transform.localPosition = p;
						foreach( UI_QuestListItem item in m_LocationInfo.m_QuestListItems )
						{
							Vector3 p2                                       = item.transform.localPosition;
							p2.x                                             = 0f;
							
							item.transform.localPosition = p2;
						}
						UI_CommonBG CommonBGTemp     = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						CommonBGTemp.Height          = m_LocationInfo.CommonBGHeight;
						CommonBGTemp.HeightLocationImg = m_LocationInfo.CommonBGHeight;
						CompAnimeFromLocation();
					});
				});
			}
			else {
				// Other previous places: no animation, just reset the background and run both
				// steps.
				UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Init();
				CompAnimeToLocation();
				CompAnimeFromLocation();
			}
			Gesture.onPinchE -= this.OnPinch;
			break;
		case Place.Friend:
			// Helper rows are rebuilt before the animation so AnimateFromBackWard can move them.
			CompAnimeToFriend();
			
			if( m_CurrentPlace == Place.Location )
			{
				m_PlaceLocation.SetActive(true);
				m_PlaceFriend.SetActive(false);

				// Any old friend finger is removed before the screen changes; TutorialFriendFinger
				// creates a new one when it applies.
				if( null != m_FingerObjFriend ) {
					Destroy( m_FingerObjFriend );
					m_FingerObjFriend = null;
				}

				m_LocationInfo.AnimateToForward( () =>
				  {
					m_PlaceFriend.SetActive(true);
					m_PlaceLocation.SetActive(false);
					m_FriendInfo.AnimateFromBackWard( () =>
					  {
						CompAnimeFromFriend();
					});
				});
			}
			else if( m_CurrentPlace == Place.Deck )
			{
				m_PlaceDeck.SetActive(true);
				m_PlaceFriend.SetActive(false);
				m_DeckInfo.AnimateToBackward( () =>
				  {
					m_PlaceDeck.SetActive(false);
					m_PlaceFriend.SetActive(true);
					
					m_FriendInfo.AnimateFromForward( () =>
					  {
						// AnimateFromForward may skip its tweens, so positions and the shared
						// background heights are restored to their rest values here.
						m_FriendInfo.m_BtnBack.transform.localPosition = m_FriendInfo.m_BtnBackPos;
						Vector3 p                                      = m_FriendInfo.m_LocationName.transform.localPosition;
						p.x                                            = 0f;
						m_FriendInfo.m_LocationName.transform.localPosition = p;
						foreach( UI_FriendListItem item in m_FriendInfo.m_FriendListItems )
						{
							Vector3 p2                                     = item.transform.localPosition;
							p2.x                                           = 0f;
							
							item.transform.localPosition = p2;
						}
						UI_CommonBG commonBG           = m_FriendInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Height                = m_FriendInfo.CommonBGHeight;
						commonBG.HeightLocationImg     = m_FriendInfo.CommonBGHeight;
						CompAnimeFromFriend();
					});
				});
			}
			else {
				CompAnimeFromFriend();
			}
			Gesture.onPinchE -= this.OnPinch;
			break;
		case Place.Deck:
			// Deck contents are filled before the animation, so the window shows the right decks
			// as it grows.
			CompAnimeToDeck();
			
			// From Friend the helper screen slides out and the deck screen animates in; from
			// anywhere else the deck screen just finishes.
			if( m_CurrentPlace == Place.Friend )
			{
				m_PlaceFriend.SetActive(true);
				m_PlaceDeck.SetActive(false);
				m_FriendInfo.AnimateToForward( () =>
				  {
					m_PlaceFriend.SetActive(false);
					m_PlaceDeck.SetActive(true);
					m_DeckInfo.AnimateFromBackWard( () =>
					  {
						CompAnimeFromDeck();
					});
				});
			}
			else {
				CompAnimeFromDeck();
			}
			Gesture.onPinchE -= this.OnPinch;
			break;
			
		default:
			break;
		}
		
		// Recorded after the switch, so the next call sees this place as the one being left.
		m_CurrentPlace = place;
	}
	
	/// <summary>
	/// m_OverAll is switched on for transitions and switched off in the From closures when they
	/// end.
	/// </summary>
	void SetOverAll( bool bEnable )
	{
		m_OverAll.SetActive(bEnable);
	}
	
	/// <summary>
	/// Spawns one icon under the 3D root and wires its tap handler. Event icons use another prefab,
	/// get no texture and are remembered in m_ChapterTitleInfo.m_EventIcon. The name gets
	/// locationNo appended, so the icon at index 3 ends with "(Clone)3".
	/// </summary>
	UI_AreaLocation CreateAreaLocation( Vector2 pos, int locationNo, LocationModel.Param location, QuestModel.Param.Status status, bool isSecret, Texture2D tex, bool isEventIcon=false )
	{
		GameObject go = null;
		if( isEventIcon ) {
			go = Instantiate( Resources.Load("UI/Prefabs/UI_AreaLocationEvent" )) as GameObject;
			m_ChapterTitleInfo.m_EventIcon = go;
		}
		else {
			go = Instantiate( Resources.Load("UI/Prefabs/UI_AreaLocation" ) ) as GameObject;
		}
		go.transform.parent        = m_MapInfo.m_3DRoot.transform;
		go.transform.localPosition = pos;
		go.transform.localScale    = Vector3.one;
		go.name                    += locationNo ;
		
		UI_AreaLocation item = go.GetComponent<UI_AreaLocation>();
		item.Open( location, status, isSecret,
		          isEventIcon ? null : tex,
		          m_MapInfo.m_3DCamera, ret => {
			int location_id = item.m_Location != null ? item.m_Location.locationId : -1;

			// Tapping the event icon requests the event list; the walk below still runs.
			if( isEventIcon ) {
				RequestEventQuestList();
			}
			else if( item.m_Location != null ) {
				// ホールドエリアならば
				if (item.isLock ) {
					// A locked location offers a jump to the portal scene and returns before the
					// walk, so the character stays put.
					var message = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_LOCATION_LOCK), item.m_Location.lockBpName );
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, message, r => {
						switch( r ) {
						case Dialog.Result.Yes:
							// ポータルへ
							Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Portal);
							break;
						case Dialog.Result.No:	break;
						}
					});
					return;
				}
				
				Singleton<GlobalDataManager>.I.m_CurrentLocation = item.m_Location;

				// During the character gacha tutorial, before goto_gacha_chara is marked read, the
				// location screen does not open; the walk below still happens.
				Action ChangeToLocationIfNotTutorial = () =>
				{
				    if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial() &&
				        !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_gacha_chara"))
				    {
				        return;
				    }

					// Map taps always leave event mode and use the area's quest list.
					m_IsEventMode = false;
					m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests;
					ChangePlace(Place.Location);
				};
				ChangeToLocationIfNotTutorial();
			}
			
			// The previous icon stops animating and the tapped one starts; locationNo is the index
			// at creation, so m_AreaLocations must not be reordered afterwards.
			WalkCharacter(m_CurrentLocationNo, locationNo);
			m_AreaLocations[m_CurrentLocationNo].StopAnimation();
			m_CurrentLocationNo = locationNo;
			m_AreaLocations[m_CurrentLocationNo].PlayAnimation();
			
		});
		// Icon taps follow the tutorial's quest-generation permission.
		item.SetButtonEnable( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuestGenerate() );
		
		return item;
	}
	
	#endregion
	
	//=============================================================

	#region Area Private Func
	
	IEnumerator RequestDailyBonus( Action<DailyBonusModel.Param> onComplete )
	{
		// Coroutine with retry: on error it shows a dialog and waits; Yes retries recursively, No
		// goes to the Fatal scene.
		DailyBonusModel ret = null;
		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine<DailyBonusModel>(
			DailyBonusModel.URL,
			r => ret = r,
			string.Empty
		) );
		switch(ret.Error)
		{
		case App.Network.Error.None:
			if( null != onComplete ) onComplete( ret.result );
			break;
		default:
			bool retry = false;
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
				if( sel == Dialog.Result.Yes ) retry = true;
				else SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			});
			while( !retry ) yield return null;
			yield return StartCoroutine( RequestDailyBonus( onComplete ) );
			break;
		}
	}
	
	/// <summary>
	/// Skips when there is no login bonus or the bonus UI was not created. Otherwise hides menus,
	/// banner and difficulty button, shows the bonus, then the news notification, then restores
	/// them; the difficulty button returns only for cleared areas.
	/// </summary>
	private void ShowDailyBobus( Action onComplete )
	{
		if( null == m_DailyBonus.loginBonus || null == m_DailyBonusUI )
		{
			if( null != onComplete ) onComplete();
			return ;
		}
		
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu();
		
		if( null != m_MapInfo.m_EventBanner ) {
			m_MapInfo.m_EventBanner.SetEnable(false);
		}

		difficultButton.gameObject.SetActive( false );
		m_DailyBonusUI.gameObject.SetActive(true);
		m_DailyBonusUI.Open( m_DailyBonus.loginBonus, () =>
		  {
			Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_News, (msg) =>
			  {
				Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1f);
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1f);

				if( null != m_MapInfo.m_EventBanner ) {
					m_MapInfo.m_EventBanner.SetEnable(true);
				}

				if( Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared ){
					difficultButton.gameObject.SetActive( true );
				}
				
				// The bonus UI is destroyed after use, so it shows at most once per Open.
				Destroy( m_DailyBonusUI.gameObject );
				m_DailyBonusUI = null;
                if (null != onComplete) onComplete();
			});
		});
	}

	/// <summary>
	/// Queues the area-clear talk when the area's end quest is complete and clear data names a
	/// talk, then plays m_AreaTalkEvents in order. With no end quest the talks are skipped and
	/// onComplete runs at once.
	/// </summary>
	private void ShowAreaTalkEvent( Action onComplete )
	{
		m_isClearActing = false;
		
		// 1-3で脱出した場合、タウンへ遷移する
		if( null != Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear && Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName == "talk_area_01_clear"
			&& Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLeaveKyle() && Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear() )
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			
			return ;
		}
		
		// Find returns the first quest with AreaEndFlag, or null.
		QuestModel.Param MinLastQuest = m_LocationInfo.m_Quests.Find( q => q.AreaEndFlag );
		
		// エリア最後のクエストがない時
		if(null == MinLastQuest)
		{
			onComplete();
			return ;
		}
		
		if( null != Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear && MinLastQuest.IsComplete
		   && !string.IsNullOrEmpty( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName ) )
		{
			// May be appended again on a later call; the second copy is skipped because the first
			// marks the talk as read.
			m_AreaTalkEvents.Add( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName );
		}
		ShowAreaTalkEvent(0, onComplete);
	}
	
	/// <summary>
	/// Recursive walk over m_AreaTalkEvents from index no. Unread talks open and are marked read
	/// when closed; read ones are skipped. After the last index, a clear talk played in this pass
	/// with a reward card opens the clear screen and then the World scene; otherwise onComplete
	/// runs.
	/// </summary>
	private void ShowAreaTalkEvent( int no, Action onComplete )
	{
		// 要素数がゼロならばイベントはない
		if( 0 >= m_AreaTalkEvents.Count )
		{
			if( null != onComplete ) onComplete();
			return ;
		}
		
		if( no < m_AreaTalkEvents.Count )
		{
			var talkEventName = m_AreaTalkEvents[no];
			
			if( ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(talkEventName) )
			{
				if(null != Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear)
				{
					// string.Compare returning 0 means the names are equal.
					if( 0 == string.Compare( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName, talkEventName ) )
					{
						m_isClearActing = true;
					}
				}

				Singleton<UIManager>.I.CommonUI.OpenTalk(talkEventName,
				                          gameObject,
				                          () =>
				                          {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(talkEventName);
					ShowAreaTalkEvent(++no, onComplete);
				});
			}
			else
			{
				ShowAreaTalkEvent(++no, onComplete);
			}
			
		}
		else
		{
			// エリアクリア演出があればそれを見せて完了、一覧に遷移
			if( null != Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear )
			{
				if( m_isClearActing )
				{
					// The clear screen shows the reward card in a bare unit model with no weapon.
					if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.card != null) {
						var model   = new UnitModel.Param();
						model.Card  = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.card;
						model.Weapon = null;
						GameObject go = Instantiate( Resources.Load("UI/Prefabs/UI_AreaClear" ) ) as GameObject;
						go.transform.parent         = Singleton<UIManager>.I.SystemGUIParent.transform;
						go.transform.localPosition  = Vector3.zero;
						go.transform.localScale     = Vector3.one;
						go.transform.localRotation  = Quaternion.identity;
						
						UI_AreaClear item = go.GetComponent<UI_AreaClear>();
						item.Open( model, ()=>
				            {
						    Destroy( go );
						    Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.World);
						});
					}
				}
				else
				{
					if( null != onComplete ) onComplete();
				}
			}
			else
			{
				if( null != onComplete ) onComplete();
			}

		}
	}
	
	/// <summary>
	/// Rebuilds the map icons from the current area's locations: destroys non-event icons, clears
	/// the list, creates one icon per location with a status derived from its quests, and queues
	/// spawn animations for newly opened locations.
	/// </summary>
	void AreaLocationEventUpdate()
	{
		AreaModel.Param areas = Singleton<GlobalDataManager>.I.m_CurrentArea;
		int areaId = areas.areaId;
		// Icon texture from m_Resources by path, or null when the icon name is empty or that path
		// was not loaded.
		Func<string,Texture2D> GetTexture = ( iconName ) =>
		{
			if( !string.IsNullOrEmpty(iconName) )
			{
				string path = AreaModel.GetImageIconPath(areaId,iconName);
				if( m_Resources.results.ContainsKey( path ) )
				{
					return m_Resources.results[path].asset as Texture2D;
				}
			}
			
			return null;
		};
		
		m_AreaLocations.ForEach( location => {
				//消してしまうと再びクエスト進めると表示位置がずれるエラー
				if(false == location.IsEventLocation) {
					Destroy (location.gameObject);
				}
			});
		m_AreaLocations.Clear();

		for( int i=0,loop=areas.questList.locations.Count; i<loop; ++i )
		{
			LocationModel.Param location = areas.questList.locations[i];
			Texture2D tex = GetTexture( location.iconName );
			// Equals the list count before this icon is added, which is the index it will have.
			int locationNo = m_AreaLocations.Count;
			
			var Quests       = areas.questList.quests.FindAll( q => q.locationId == location.locationId );
			var QuestsNew    = Quests.FindAll( q => q.QuestStatus == QuestModel.Param.Status.New );
			var QuestsCleared= Quests.FindAll( q => q.IsCleared );
			var QuestsHalfWay= Quests.FindAll( q => q.QuestStatus == QuestModel.Param.Status.ClearedHalfway );
			var QuestsNotComp= Quests.FindAll( q => !q.IsComplete );

			// Checked in order: any New quest gives Hold; a quest not cleared or not complete
			// gives Started; any ClearedHalfway gives ClearedHalfway; otherwise Cleared. A
			// location with one New quest shows Hold.
			QuestModel.Param.Status status = 
		        ( Quests.Count < 0 ) ? QuestModel.Param.Status.New :
					( 0 < QuestsNew.Count ) ? QuestModel.Param.Status.Hold :
					( QuestsCleared.Count < Quests.Count || 0< QuestsNotComp.Count ) ? QuestModel.Param.Status.Started : 
					( 0 < QuestsHalfWay.Count ) ? QuestModel.Param.Status.ClearedHalfway : 
						QuestModel.Param.Status.Cleared;
			
			UI_AreaLocation areaLocation = CreateAreaLocation( location.Pos, locationNo, location, status, location.IsSecret(), tex );
			m_AreaLocations.Add( areaLocation );

			// 出現チェック
			bool doesNeedLocationSpawn = false;
			// Spawn flags are stored separately for hard and normal difficulty.
			if( Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard ) {
				doesNeedLocationSpawn =   ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawnHard( location.locationId );
			}
			else {
				doesNeedLocationSpawn =   ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawn( location.locationId );
			}
			// A spawn candidate is not the first location, has only New quests, and has no spawn
			// flag for this difficulty yet.
			if(i>0 && QuestsNew.Count>0 && QuestsNew.Count == Quests.Count && doesNeedLocationSpawn)
			{
				bool isRead = false;
				bool isHidden = false;
                var location_quests = m_LocationInfo.m_Quests.Where(q => q.locationId == location.locationId);
                var quests_at_location = location_quests.ToList();
                // isRead is set when some quest at this location in m_Quests is not New; m_Quests
                // may be the area or the event list, depending on how the screen was reached.
                quests_at_location.ForEach(q => { if (q.QuestStatus != QuestModel.Param.Status.New) isRead = true; });
				if(!isRead)
				{
					// When nothing was read, the location stays hidden if a quest's appear quest
					// exists in m_Quests and is not complete.
					Quests.ForEach(child => {
						var appear_quest = m_LocationInfo.m_Quests.Where(q => q.questId == child.appear);
						var find_quests = appear_quest.ToList();
						if (find_quests.Count > 0) {
							var q = find_quests.First();
	                        if (!q.IsComplete) isHidden = true;
						}
					});
				}
				if(!isHidden)
				{
					// 出現演出を予約する
					if( Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastDifficultHard ) {
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawnHard( location.locationId );
					}
					else {
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawn( location.locationId );
					}
					// The flag is written now, so the spawn plays once per location and
					// difficulty. The icon starts inactive and OnAreaLocationSpawnNext reveals it.
					m_MapInfo.m_Events.Add( new MapInfo.MapEvent( locationNo ) );
					areaLocation.gameObject.SetActive( false );
				}
				else
				{
					// 出現条件のクエストが未完了なら表示しない
					m_AreaLocations.Remove( areaLocation );
					Destroy( areaLocation.gameObject );
				}
			}
		}
	}
	
	/// <summary>
	/// With no queued events, or during the listed weapon tutorials, it finishes at once. Otherwise
	/// menus close, the frontal collider blocks map input, buttons hide, and events play one by one
	/// from index 0.
	/// </summary>
	void AreaLocationSpawnStart( Action onComplete )
	{
		if( 0 >= m_MapInfo.m_Events.Count )
		{
			if( null != onComplete ) onComplete();
			return ;
		}

		// チュートリアル武器所持数エンハンスでは出さない
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()
		   || Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial()
		   || Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() ) {
			if( null != onComplete ) onComplete();
			return ;
		}
		
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_MapInfo.m_FrontalCollider.gameObject.SetActive(true);
		m_MapInfo.m_Buttons.gameObject.SetActive(false);
		OnAreaLocationSpawnNext(0, onComplete );
	}
	
	/// <summary>
	/// For event no: pans the map root toward the target icon and scales the icon from 0 to 1 with
	/// easeOutBack. The scale tween's completion moves on to no + 1, so m_IconDelay + m_IconTime
	/// sets the pace per event; past the end it finishes.
	/// </summary>
	void OnAreaLocationSpawnNext( int no, Action onComplete )
	{
		if( no < m_MapInfo.m_Events.Count )
		{
			MapInfo.MapEvent e = m_MapInfo.m_Events[no];
			UI_AreaLocation target = m_AreaLocations[e.m_LocationNo];
			System.Action onUpdateClipPos = ()=>
			{
				// The root moves, so its clip offset is set to the opposite of its position to
				// keep the clipped area in place.
				m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
			};
			// Same offset math as MoveCameraToPosition; see m_Ofs for a worked example.
			Vector3 nextPos = ( target.transform.localPosition - m_Ofs ) * -1f;
			iTween.MoveTo( m_MapInfo.m_3DRoot.gameObject, iTween.Hash(
				"position", nextPos,
				"islocal", true,
				"time", m_CameraTime,
				"delay", m_CameraDelay,
				"onupdate", onUpdateClipPos,
				"oncomplete", onUpdateClipPos
				) );
			
			System.Action onStartAppear = delegate {
				Singleton<SoundManager>.I.Play( SoundManager.SE.result_star );
			};
			System.Action onCompleteAppear = delegate {
				OnAreaLocationSpawnNext( no + 1, onComplete );
			};

			// The icon was left inactive by AreaLocationEventUpdate; it is shown at scale 0 just
			// before growing.
			target.gameObject.SetActive( true );
			target.transform.localScale = Vector3.zero;
			iTween.ScaleTo( target.gameObject, iTween.Hash(
				"scale", Vector3.one,
				"islocal", true,
				"time", m_IconTime,
				"delay", m_IconDelay,
				"easetype", iTween.EaseType.easeOutBack,
				"onstart", onStartAppear,
				"oncomplete", onCompleteAppear
				) );

		}
		else
		{
			OnAreaLocationSpawnEnd( onComplete );
		}
	}

	/// <summary>
	/// Restores menus, input and buttons, empties m_Events so the spawns do not replay, then
	/// continues.
	/// </summary>
	void OnAreaLocationSpawnEnd( Action onComplete )
	{
		System.Action endAction = delegate {
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
			m_MapInfo.m_Buttons.gameObject.SetActive(true);
			m_MapInfo.m_Events.Clear();
			
			if( null != onComplete ) onComplete();
		};
		endAction();
	}
	
	/// <summary>
	/// True when a map-related tutorial step is pending (active and its read flag unset), or when
	/// the area's end quest is complete and clear data exists.
	/// </summary>
	bool DoesNeedBackToMap()
	{
		// 街クエスト
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsLocationSelectTutorial()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "quest_location" ) ) return true;

		// 女神の魔力
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial()
		    && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "goto_gacha_chara" ) ) return true;

		// ソウルボード
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "goto_soul_board" ) ) return true;

		// ウェポン
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "goto_gacha_weapon" ) ) return true;

		// エアリス加入演出
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsAirisFirstMeet()
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "join_airis" ) ) return true;

		//=====================================================================
		
		// ボス倒した時の演出
		QuestModel.Param MinLastQuest = m_LocationInfo.m_Quests.Find( q => q.AreaEndFlag );
		
		if( null != MinLastQuest && null != Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear && MinLastQuest.IsComplete ) return true;
		
		return false;
	}
	
	/// <summary>
	/// Runs the map tutorial talks. Each is gated by its tutorial stage and an unset read flag, and
	/// the flag is written when that talk closes.
	/// </summary>
	void TutorialMapTalkEvent()
	{
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsLocationSelectTutorial()
			&& ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "quest_location" ) )
		{
			var talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			var open_info = new UI_SimpleTalk.OpenInfo();
			var page_info = new UI_SimpleTalk.PageInfo();
			page_info.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_ICON);
			page_info.SetCharacter(NpcMasterId);
			open_info.m_PageInfos.Add(page_info);
			talk.Open(open_info, () => {
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "quest_location" );
				           DestroySimpleTalk();
			});
		}
		
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial()
			&& ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "goto_soul_board" ) )
		{
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			
			UI_SimpleTalk talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_GOTO_SOUL);
			pageInfo.SetCharacter(NpcMasterId);
			openInfo.m_PageInfos.Add(pageInfo);
			talk.Open(openInfo, delegate() {
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "goto_soul_board" );
				DestroySimpleTalk();
			});
		}

		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial()
		    && ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "goto_gacha_chara" ) )
		{
			// While this tutorial runs, taps and fingers on the icons are switched off.
			m_AreaLocations.ForEach(e => { e.SetButtonEnable( false ); e.SetTutorialFingerEnable(false); });

			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			
			// The finger's position is saved and it is moved away while the talk is open.
			// Afterwards it bounces: 0.05 up, to zero, then back to the saved position, taking
			// 0.25 + 0.25 + 0.5 = 1 s.
			var finger_pos = Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position;
			Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position = Vector3.up * 100.0f;
			UI_SimpleTalk talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			openInfo.m_ColorBG = new Color( 0, 0, 0, 0.01f );
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_CHARA_GACHA_0);
			pageInfo.SetCharacter(NpcMasterId);
			openInfo.m_PageInfos.Add(pageInfo);
			UI_SimpleTalk.PageInfo pageInfo2 = new UI_SimpleTalk.PageInfo();
			pageInfo2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_CHARA_GACHA_1);
			pageInfo2.SetCharacter(NpcMasterId);
			openInfo.m_PageInfos.Add(pageInfo2);
			talk.Open(openInfo, delegate() {
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "goto_gacha_chara" );
				DestroySimpleTalk();
				
				// 指を弾ませてから元の位置へ戻す
				System.Action f = ()=>
				{
					var p1 = Vector3.up * 0.05f;
					var p2 = Vector3.zero;
					var p3 = finger_pos;
					Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject.transform.position = Vector3.zero;

					System.Action f3 = ()=>
					{ iTween.MoveTo( Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash( "position", p3,  "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad ) ); };

					System.Action f2 = ()=>
					{ iTween.MoveTo( Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash( "position", p2, "time", 0.25f, "easetype", iTween.EaseType.easeInQuad,  "oncomplete", f3 ) ); };
					
					System.Action f1 = ()=>{ iTween.MoveTo( Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash( "position", p1, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", f2 ) ); };

					f1();
				};
				f();
			});
		}
		
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()
		    && ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "goto_gacha_weapon" ) )
		{
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			
			// Same finger hide-and-bounce sequence as the character gacha tutorial above.
			var finger_pos = Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position;
			Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position = Vector3.up * 100.0f;
			UI_SimpleTalk talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_WEAPON_GACHA);
			pageInfo.SetCharacter(CardModel.Param.NPCIndex.Baron);
			openInfo.m_PageInfos.Add(pageInfo);

			talk.Open(openInfo, delegate() {
				
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "goto_gacha_weapon" );
				DestroySimpleTalk();
				
				// 指を弾ませてから元の位置へ戻す
				System.Action f = ()=>
				{
					var p1 = Vector3.up * 0.05f;
					var p2 = Vector3.zero;
					var p3 = finger_pos;
					Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject.transform.position = Vector3.zero;

					System.Action f3 = ()=>
					{ iTween.MoveTo( Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash( "position", p3,  "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad ) ); };

					System.Action f2 = ()=>
					{ iTween.MoveTo( Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash( "position", p2, "time", 0.25f, "easetype", iTween.EaseType.easeInQuad,  "oncomplete", f3 ) ); };
					
					System.Action f1 = ()=>{ iTween.MoveTo( Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash( "position", p1, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", f2 ) ); };

					f1();
				};
				f();
			});
		}

		// エアリス加入演出
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsAirisFirstMeet()
			&& ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "join_airis" ) )
		{
			// The join talk opens after the party join logo, or at once when the card is not
			// owned.
			PlayPartyJoinLogo_Airis(() => {
						UI_SimpleTalk talk             = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
						UI_SimpleTalk.OpenInfo openInfo= new UI_SimpleTalk.OpenInfo();
						UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
						pageInfo.m_Body                = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_JOIN_AIRIS);
						pageInfo.SetCharacter(NpcAirisId);
						openInfo.m_PageInfos.Add(pageInfo);
						talk.Open(openInfo, delegate() {
							Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "join_airis" );
							DestroySimpleTalk();
						});
			});
		}
	}

	/// <summary>
	/// Looks for a stock card with NpcAirisId. If found, it hides the menus, loads the card model,
	/// shows the party join logo under UILogoRoot, and restores the menus when the logo completes;
	/// otherwise it continues at once.
	/// </summary>
	void PlayPartyJoinLogo_Airis (Action onComplete)
	{
		var cards = new List<CardModel.Param>();

		foreach (var card in Singleton<GlobalDataManager>.I.m_Player.stockCards) {
			if ( card.cId == NpcAirisId ) {
				cards.Add (card);
				break;
			}
		}

		//キャラ所持していない場合は何もせず、onCompleteを実行して終了
		if( 0 < cards.Count ) {
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
			SetOverAll(true);
			StartCoroutine(Singleton<CharacterManager>.I.LoadCardModels(cards, () => {
				// The logo is placed at (0, -400) and scaled by 800 under the logo root.
				LogoPartyJoin logo = ((GameObject)Instantiate(Resources.Load("Logo/Prefabs/logo_party_join"))).GetComponent<LogoPartyJoin>();
				logo.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
				logo.transform.localPosition = new Vector3 (0, -400, 0);
				logo.transform.localRotation = Quaternion.identity;
				logo.transform.localScale = Vector3.one * 800;
				logo.card = cards[0];
				logo.onComplete = () => {
			        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
					SetOverAll(false);
					onComplete ();
				};
			}));
		}
		//キャラがいなかったら終了してあげる
		else if( null != onComplete ) {
			onComplete();
		}
	}
	
	void TutorialLocationTalkEvent()
	{
	}
	
	/// <summary>
	/// Two-page helper tutorial talk, gated by the helper-select stage and the quest_helper flag,
	/// which is set when the talk closes.
	/// </summary>
	void TutorialFriendTalkEvent()
	{
        
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsHelperSelectTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("quest_helper"))
        {
            var talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            var open_info = new UI_SimpleTalk.OpenInfo();

            var page_info1 = new UI_SimpleTalk.PageInfo();
            page_info1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_HELPER_0);
            page_info1.SetCharacter(NpcMasterId);
            open_info.m_PageInfos.Add(page_info1);

            var page_info2 = new UI_SimpleTalk.PageInfo();
            page_info2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_HELPER_1);
            page_info2.SetCharacter(NpcMasterId);
            open_info.m_PageInfos.Add(page_info2);

            talk.Open(open_info, () =>
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("quest_helper");
                DestroySimpleTalk();
            });
        }
	}
	
	/// <summary>
	/// Deck tutorial talk, gated by the deck-select stage and the quest_deck flag, which is set
	/// when the talk closes.
	/// </summary>
	void TutorialDeckTalkEvent()
	{
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckSelectTutorial()
			&& ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "quest_deck" ) )
		{
            var talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			var open_info = new UI_SimpleTalk.OpenInfo();
			var page_info = new UI_SimpleTalk.PageInfo();
			page_info.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_GOTO_QUEST);
            page_info.SetCharacter(NpcMasterId);
			open_info.m_PageInfos.Add(page_info);
			talk.Open(open_info, () => {
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "quest_deck" );
				DestroySimpleTalk();
			});
		}
	}
	
	/// <summary>
	/// Creates a finger prefab at the parent's origin; the caller keeps the reference and destroys
	/// it.
	/// </summary>
	GameObject CreateFinger( GameObject parent )
	{
		GameObject obj = Instantiate( Resources.Load("UI/Prefabs/UI_Finger" ) ) as GameObject;
		obj.transform.parent         = parent.transform;
		obj.transform.localScale     = Vector3.one;
		obj.transform.localPosition  = Vector3.zero;
		
		return obj;
	}
	
	/// <summary>
	/// In the quest tutorial the last icon in the list gets a finger through its own
	/// CreateTutorialFinger.
	/// </summary>
	void TutorialMapFinger()
	{
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() && 0 < m_AreaLocations.Count )
		{
			m_AreaLocations[m_AreaLocations.Count-1].CreateTutorialFinger(m_MapInfo.m_Buttons, 5);
		}
	}
	
	/// <summary>
	/// Replaces any earlier finger. It points at the first quest when the character stands at the
	/// last icon, otherwise at the back button.
	/// </summary>
	void TutorialLocationFinger()
	{
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() )
		{
			if( null != m_FingerObjLocation )
			{
				Destroy( m_FingerObjLocation );
				m_FingerObjLocation = null;
			}
			
			if( 0 < m_LocationInfo.m_QuestListItems.Count )
			{
				if( m_CurrentLocationNo == m_AreaLocations.Count-1 )
				{
					m_FingerObjLocation = CreateFinger( m_LocationInfo.m_QuestListItems[0].gameObject );
				}
				else
				{
					m_FingerObjLocation = CreateFinger( m_LocationInfo.m_BtnBack.gameObject );
				}
			}
		}
	}
	
	void TutorialFriendFinger()
	{
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() )
		{
			if( null != m_FingerObjFriend )
			{
				Destroy( m_FingerObjFriend );
				m_FingerObjFriend = null;
			}
			
			if( 0 < m_FriendInfo.m_FriendListItems.Count )
			{
				var IDLocation = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
                // First() requires at least one quest for the current location in m_Quests.
                var location_quests = m_LocationInfo.m_Quests.Where(q => q.locationId == IDLocation).First();
				

				// Points at the first helper when standing at the last icon with the location's
				// first quest selected; otherwise at the back button.
				if( m_CurrentLocationNo == m_AreaLocations.Count-1 && Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == location_quests.questId )
				{
					m_FingerObjFriend = CreateFinger( m_FriendInfo.m_FriendListItems[0].gameObject );
				}
				else
				{
					m_FingerObjFriend = CreateFinger( m_FriendInfo.m_BtnBack.gameObject );
				}
			}
		}
	}
	
	void TutorialDeckFinger()
	{
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() )
		{
			if( null != m_FingerObjDeck )
			{
				Destroy( m_FingerObjDeck );
				m_FingerObjDeck = null;
			}
			
			var IDLocation = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			// Same rule as TutorialFriendFinger, targeting the OK button instead of a helper row.
			var location_quests = m_LocationInfo.m_Quests.Where(q => q.locationId == IDLocation).First();
			
			if( m_CurrentLocationNo == m_AreaLocations.Count-1 && Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == location_quests.questId )
			{
				m_FingerObjDeck = CreateFinger( m_DeckInfo.m_ButtonOK.gameObject );
			}
			else
			{
				m_FingerObjDeck = CreateFinger( m_DeckInfo.m_BtnBack.gameObject );
			}
		}
	}
	
	void ChangeLocationDifficult( Difficult difficult )
	{
		//難易度変更演出はなし
	}
	
	/// <summary>
	/// Keeps one talk at a time: destroys any existing talk, instantiates a new one under parent
	/// and remembers it for DestroySimpleTalk.
	/// </summary>
	UI_SimpleTalk CreateSimpleTalk( GameObject parent )
	{
		DestroySimpleTalk();
		
		GameObject obj = Instantiate( Resources.Load("UI/Prefabs/UI_SimpleTalk" ) ) as GameObject;
		obj.transform.parent         = parent.transform;
		obj.transform.localScale     = Vector3.one;
		
		m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
		
		return m_SimpleTalk;
	}
	
	void DestroySimpleTalk()
	{
		if( null != m_SimpleTalk )
		{
			Destroy( m_SimpleTalk.gameObject );
			m_SimpleTalk = null;
		}
	}
	
	/// <summary>
	/// modeIndex % 2 selects one of two view modes: 0 and 2 give mode 0, 1 and 3 give mode 1. The
	/// normalized value is returned so callers can store it.
	/// </summary>
	int ChangeQuestViewMode( int modeIndex )
	{
		UI_QuestListItem.ViewMode mode = (UI_QuestListItem.ViewMode)( modeIndex % 2 );
		
		foreach( var item in m_LocationInfo.m_QuestListItems )
		{
			item.ChangeViewMode( mode );
		}
		
		return (int)mode;
	}
	
	#endregion
	//=============================================================

	#region Map Privates
	private void OnPinch( PinchInfo info ) {
		
		// Above +m_PinchThreshold zooms out, below the negative threshold zooms in; zoom calls
		// made while a zoom runs are dropped.
		float pinchValue = info.magnitude;
		
		if( pinchValue > m_MapInfo.m_PinchThreshold ){
			MapOutAnimation();
		}
		else if( pinchValue < -m_MapInfo.m_PinchThreshold ){
			MapInAnimation();
		}
	}
	
	/// <summary>
	/// Puts the camera in its flat start pose (z -1300, no rotation) and the horizon at y 256, and
	/// arms the opening zoom. Open_Impl calls it before entering the map.
	/// </summary>
	private void SetupMapInAnimationFirst() {
		m_doesNeedMapInAnimation = true;
		var cameraPosition = new Vector3(m_MapInfo.m_3DCamera.transform.localPosition.x, 0, -1300f);
		var cameraRotation = Quaternion.Euler( Vector3.zero );
		var holizonPosition = new Vector3(m_MapInfo.m_Holizon.transform.localPosition.x, 256f, m_MapInfo.m_Holizon.transform.localPosition.z);

		m_MapInfo.m_3DCamera.transform.localPosition = cameraPosition;
		m_MapInfo.m_3DCamera.transform.localRotation = cameraRotation;
		m_MapInfo.m_Holizon.transform.localPosition = holizonPosition;
	}

	/// <summary>
	/// Runs the opening zoom once per arming, with easeInOutSine; later calls just invoke
	/// onComplete.
	/// </summary>
	private void MapInAnimationFirst(float sec = 3, float delay = 0, Action onComplete = null) {
		if( ! m_doesNeedMapInAnimation) {
			if( null != onComplete )
				onComplete();
			return;
		}
		m_doesNeedMapInAnimation = false;
		MapInAnimation(sec, delay, iTween.EaseType.easeInOutSine, onComplete);
	}
	/// <summary>
	/// Zooms in: the camera moves to y -450, z -400 and tilts to -45 on X while the horizon drops
	/// to y 0, all on the same timing. The rotation reports each frame to OnUpdateCameraMove.
	/// </summary>
	private void MapInAnimation(float sec = 1, float delay = 0, iTween.EaseType easetype = iTween.EaseType.linear, Action onComplete = null) {

		// A running zoom makes this return without calling onComplete.
		if( ! m_hasCompletedZoom )
			return;
		m_hasCompletedZoom = false;

		// onComplete runs before the guard is released.
		Action onCompleteZoom = () => { if( null != onComplete ) { onComplete(); } m_hasCompletedZoom = true; };
		iTween.MoveTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash(
			"y", -450, 
			"z", -400, 
			"islocal", true, 
			"easetype", easetype, 
			"delay", delay, 
			"time", sec, 
			"oncomplete", onCompleteZoom));
		iTween.RotateTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash(
			"x", -45, 
			"islocal", true, 
			"easetype", easetype, 
			"delay", delay, 
			"time", sec, 
			"onupdate", "OnUpdateCameraMove", 
			"onupdatetarget", this.gameObject));
		iTween.MoveTo(m_MapInfo.m_Holizon.gameObject, iTween.Hash(
			"y", 0, 
			"islocal", true, 
			"easetype", easetype, 
			"delay", delay, 
			"time", sec)); 
	}
	
	/// <summary>
	/// Zooms out: camera to y 0, z -800 with no tilt, horizon back to y 256; same guard as
	/// MapInAnimation.
	/// </summary>
	private void MapOutAnimation(float sec = 1, float delay = 0, iTween.EaseType easetype = iTween.EaseType.linear) {

		if( ! m_hasCompletedZoom )
			return;
		m_hasCompletedZoom = false;
		Action onCompleteZoom = () => { m_hasCompletedZoom = true; };
		iTween.MoveTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash(
			"y", 0, 
			"z", -800, 
			"islocal", true, 
			"easetype", easetype, 
			"delay", delay, 
			"time", sec, 
			"oncomplete", onCompleteZoom));
		iTween.RotateTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash(
			"x", 0, 
			"islocal", true, 
			"easetype", easetype, 
			"delay", delay, 
			"time", sec, 
			"onupdate", "OnUpdateCameraMove", 
			"onupdatetarget", this.gameObject));
		iTween.MoveTo(m_MapInfo.m_Holizon.gameObject, iTween.Hash(
			"y", 256, 
			"islocal", true, 
			"easetype", easetype, 
			"delay", delay, 
			"time", sec)); 
	}

	/// <summary>
	/// Polls once per frame until the location image has a texture. ChangePlace clears the texture
	/// before loading, so this waits for the new one.
	/// </summary>
	public IEnumerator WaitLocationTextureLoad(Action onComplete)
	{
		while(null == m_LocationInfo.m_TextureImage.mainTexture)
		{
			yield return new WaitForEndOfFrame();
		}
		onComplete();
	}

	/// <summary>
	/// Pans the map to the icon the character currently stands at.
	/// </summary>
	private void MoveCameraToCurrentLocation(Action onComplete) {
		StartCoroutine(MoveCameraToPosition(m_AreaLocations[m_CurrentLocationNo].transform.localPosition, onComplete));
	}

	/// <summary>
	/// Pans the map root so pos ends up at the m_Ofs offset, keeping clipOffset in step. onComplete
	/// fires after m_CameraTime + m_CameraDelay seconds counted by this coroutine, not by the
	/// tween's completion.
	/// </summary>
	private IEnumerator MoveCameraToPosition(Vector3 pos, Action onComplete = null) {
		Vector3 tpos = ( pos - m_Ofs ) * -1f;
		iTween.MoveTo(m_MapInfo.m_3DRoot.gameObject, iTween.Hash(
			"position", tpos, 
			"islocal", true, 
			"time", m_CameraTime, 
			"delay", m_CameraDelay, 
			"onupdate", (Action<float>)((rate)=>
			{
				m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
			}), 
			"oncomplete", (Action)(()=>
			{
				m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition; 
			})));
		yield return new WaitForSeconds(m_CameraTime + m_CameraDelay);
		if( null != onComplete )
			onComplete();
	}
	
	/// <summary>
	/// Sunlight alpha follows the camera tilt. DeltaAngle maps euler X into -180..180, so 315
	/// degrees reads as -45 and gives alpha 1, 0 gives 0, and 22.5 gives 0.5.
	/// </summary>
	private void OnUpdateCameraMove() {
		if( null == m_Sunlight ) return ;
		var rad = Mathf.DeltaAngle(0, m_MapInfo.m_3DCamera.transform.localRotation.eulerAngles.x);
		m_Sunlight.GetComponent<Sunlight>().alpha = Mathf.Abs(rad) / 45f;
	}
	
	/// <summary>
	/// Returns icon indices for a walk from startNo to endNo along prevLocationId links. Both ends
	/// are followed back toward the root, the end chain is reversed, and the two are joined at the
	/// first shared index. Chains [5,3,1,0] and [4,2,1,0] give [5,3,1] + [1,2,4], then [5,3,1,2,4].
	/// </summary>
	private IList GetLocationPath( int startNo, int endNo ) {
		var from  = new List<int>();
		var to    = new List<int>();
		// Maps locationId to icon index; icons without a location, such as the event icon, are
		// left out. Duplicate location ids would make Add throw.
		var dict  = new Dictionary<int, int>();
		foreach (var p in m_AreaLocations.Select((v,i)=>new{v,i}))
		{
			if( p.v.m_Location == null ) continue;
			dict.Add(p.v.m_Location.locationId, p.i);
		}
		var no = startNo;
		// Stops after startNo + 1 steps, so a cycle in prevLocationId cannot loop forever.
		for (var i = 0; i <= startNo; i++) {
			from.Add(no);
			if( m_AreaLocations[no].m_Location == null ) break;
			var prevLocationId = m_AreaLocations[no].m_Location.prevLocationId;
			if( dict.ContainsKey(prevLocationId) ) {
				no = dict[prevLocationId];
				continue;
			}
			break;
		}
		no = endNo;
		for (var i = 0; i <= endNo; i++) {
			to.Add(no);
			if( m_AreaLocations[no].m_Location == null ) break;
			var prevLocationId = m_AreaLocations[no].m_Location.prevLocationId;
			if( dict.ContainsKey(prevLocationId) ) {
				no = dict[prevLocationId];
				continue;
			}
			break;
		}
		to.Reverse();
		var fromStart = 0;
		var fromEnd   = from.Count - 1;
		var toStart   = 0;
		var toEnd     = to.Count - 1;
		// When the chains share no index, the result is the whole start chain followed by the
		// whole reversed end chain.
		foreach (var f in from) {
			if( ! to.Contains(f) ) continue;
			fromEnd = from.IndexOf(f);
			toStart = to.IndexOf(f);
			break;
		}
		return (from.GetRange(fromStart, fromEnd - fromStart + 1).Concat(to.GetRange(toStart, toEnd - toStart + 1))).Distinct().ToList();
	}
	
	/// <summary>
	/// Rebuilds the path nodes and moves the character along them at m_TestCharaWalkSpeed. While
	/// moving, the heading follows each frame's motion; at the end the character faces 180 degrees
	/// and plays its idle motion.
	/// </summary>
	private void WalkCharacter( int startNo, int endNo ) {
		if( startNo == endNo ) return ;
		
		// Fills m_TweenPath's nodes; the tween below fetches the path registered under the name
		// "Path", which must be this component's path.
		m_MapInfo.m_TweenPath.nodes = new List<Vector3>();
		// A negative start gives a two-node path at the destination icon.
		if (startNo < 0) {
			m_MapInfo.m_TweenPath.nodes.Add(m_AreaLocations[endNo].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
			m_MapInfo.m_TweenPath.nodes.Add(m_AreaLocations[endNo].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
		}
		else {
			var nodeNos = (List<int>)GetLocationPath(startNo, endNo);
			foreach (var nodeNo in nodeNos) {
				var pos = m_AreaLocations[nodeNo].transform.localPosition;
				// Only the endpoints get the stand-beside offset.
				if (nodeNo == startNo || nodeNo == endNo) pos += m_MapInfo.m_TestCharaPosAdjust;
				m_MapInfo.m_TweenPath.nodes.Add(pos);
			}
		}
		
		Vector3 oldPosition = m_MapInfo.m_CharacterAdjust.transform.localPosition;
		
		iTween.MoveTo(m_MapInfo.m_CharacterAdjust.gameObject, iTween.Hash(
			"path", iTweenPath.GetPath("Path"),
			"speed", m_TestCharaWalkSpeed,
			"islocal", true,
			"movetopath", false,
			"easetype", iTween.EaseType.linear,
			"onstart", (Action)(()=>
			{
				Motion.CrossFadeRun( m_MapInfo.m_Character.animation, m_MapInfo.m_Character.unit.Card.motionType, m_MapInfo.m_Character.EquipWeapon.type, ref m_MapInfo.m_Character.currentAnimationName );
			}),
			"onupdate", (Action)(()=>
			{
				Vector3 v = m_MapInfo.m_CharacterAdjust.transform.localPosition - oldPosition;
				
				// Zero-length moves are ignored, so the heading is not recomputed from a zero
				// vector.
				if (v.sqrMagnitude <= 0f) return ;
				
				// Heading from the XY motion: moving right gives tangent 0 and rotateY -90; moving
				// up gives tangent 90 and rotateY 0.
				var tangent  = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
				var rotateY  = tangent - 90f;
				m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis(m_MapInfo.m_CharaSlant, Vector3.right) * Quaternion.AngleAxis(rotateY, Vector3.down);
				
				oldPosition               = m_MapInfo.m_CharacterAdjust.transform.localPosition;
			}),
			"oncomplete", (Action)(()=>
			{
				float targetAngle = 180f;
				m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis(m_MapInfo.m_CharaSlant, Vector3.right) * Quaternion.AngleAxis(targetAngle, Vector3.down);
				
				Motion.CrossFadeIdleForInn(0, m_MapInfo.m_Character.animation, m_MapInfo.m_Character.unit.Card.motionType,m_MapInfo.m_Character.EquipWeapon.type, ref m_MapInfo.m_Character.currentAnimationName );
			})
		));
	}
	
	#endregion
	
	/// <summary>
	/// Called from the centering component's onStart event and directly from CompAnimeToDeck.
	/// Parses the deck index from the name suffix (UI_DeckListItem3 gives 3), stores it in state
	/// and save data, updates both arrows and lights the matching page icon. Names that do not
	/// parse change nothing.
	/// </summary>
	void OnCenterOfChild( GameObject centeredObject )
	{
		if( centeredObject.name.Contains( "UI_DeckListItem" ) ) {
			string itemIndexString      = centeredObject.name.Replace( "UI_DeckListItem", string.Empty );
			int itemIndex               = 0;
			if( int.TryParse( itemIndexString, out itemIndex ) ) {
				Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo = m_DeckInfo.m_CurrentDeckNo = itemIndex;

				// 左の矢印
				iTween.StopByName( m_DeckInfo.m_SpriteArrowL.gameObject, "ArrowLAnimation" );
				if( itemIndex <= 0 )
				{
					m_DeckInfo.m_SpriteArrowL.gameObject.SetActive(false);
				}
				else
				{
					m_DeckInfo.m_SpriteArrowL.gameObject.SetActive(true);
					Vector3[] v = new Vector3[2];
					v[0] = new Vector3(-10, 0);
					v[1] = Vector3.zero;
					
					// Loops a 10-unit nudge to the left and back over 2 s.
					iTween.MoveTo( m_DeckInfo.m_SpriteArrowL.gameObject, iTween.Hash( "name", "ArrowLAnimation", "path", v, "islocal", true, "time", 2, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop ) );
				}
				
				// 右の矢印
				iTween.StopByName( m_DeckInfo.m_SpriteArrowR.gameObject, "ArrowRAnimation" );
				// At the last page icon the right arrow is hidden; with 4 icons that is index 3 or
				// higher.
				if( itemIndex >= m_DeckInfo.m_SpritePageIcons.Count - 1 )
				{
					m_DeckInfo.m_SpriteArrowR.gameObject.SetActive(false);
				}
				else
				{
					m_DeckInfo.m_SpriteArrowR.gameObject.SetActive(true);
					Vector3[] v2 = new Vector3[2];
					v2[0] = new Vector3(10, 0);
					v2[1] = Vector3.zero;
					
					iTween.MoveTo( m_DeckInfo.m_SpriteArrowR.gameObject, iTween.Hash( "name", "ArrowRAnimation", "path", v2, "islocal", true, "time", 2, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop ) );
				}
				
				// ページ切り替え
				foreach( var p in m_DeckInfo.m_SpritePageIcons.Select((v,i)=>new{v,i}) )
				{
					// Page icons are lit by list position, so they must be in deck order.
					p.v.spriteName = ( p.i == itemIndex ) ? "quest_deck_on" : "quest_deck_off";
				}
			}
		}
	}
	
	/// <summary>
	/// Talk step handler: if the player's name was already changed the talk moves on; otherwise it
	/// opens the name input, replacing any earlier one, and advances the talk when that input
	/// closes.
	/// </summary>
	private void InputUserName( UI_Talk talk )
	{
		if( Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName )
		{
			talk.Next();
			return ;
		}

		if( null != m_InputUserName )
		{
			Destroy( m_InputUserName.gameObject );
			m_InputUserName = null;
		}
		
		GameObject obj = Instantiate( Resources.Load("UI/Prefabs/UI_InputUserName" ) ) as GameObject;
		obj.transform.parent         = Singleton<UIManager>.I.SystemGUIParent.transform;
		obj.transform.localScale     = Vector3.one;
		obj.transform.position       = Vector3.zero;
		
		m_InputUserName              = obj.GetComponent<UI_InputUserName>();
		m_InputUserName.m_OnClose    = () => {
			if( null != m_InputUserName )
			{
				Destroy( m_InputUserName.gameObject );
				m_InputUserName = null;
			}
			talk.Next();
		};
	}

	private void OpenCutScene( UI_Talk talk )
	{
		talk.Next();
	}

	/// <summary>
	/// Before the title: menus closed, event icon hidden, title root shown. PickupChapterTitle
	/// reverses these steps.
	/// </summary>
	private void PrepareChapterTitle() {
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		if( null != m_ChapterTitleInfo.m_EventIcon ) {
			m_ChapterTitleInfo.m_EventIcon.gameObject.SetActive(false);
		}
		m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(true);
	}

	private void PickupChapterTitle() {
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		if( null != m_ChapterTitleInfo.m_EventIcon ) {
			m_ChapterTitleInfo.m_EventIcon.gameObject.SetActive(true);
		}
		m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(false);
	}

	/// <summary>
	/// Continues at once when no title is due; otherwise ChapterTitleCoroutine calls onComplete
	/// itself.
	/// </summary>
	private void OccurChapterTitle( System.Action onComplete = null ) {
		if( ! HaveToOccurChapterTitle() ) {
			Debug.LogWarning( "chaptertitle: no perfomance.");
			if( null != onComplete ) onComplete();
			return;
		}
		PrepareChapterTitle();
		StartCoroutine( ChapterTitleCoroutine(onComplete) );
	}

	/// <summary>
	/// Loads the title texture, fades the title in, waits m_KeepTime, fades it out, fades the
	/// background out, marks the title as seen and unloads it. Completion flags set in the tweens
	/// gate each stage.
	/// </summary>
	private IEnumerator ChapterTitleCoroutine( System.Action onComplete = null ) {
		var pathTitle = GetChapterTitlePath();
		if( string.IsNullOrEmpty(pathTitle) ) {
			PickupChapterTitle();
			Debug.LogWarning( "chaptertitle: no path");
			if( null != onComplete ) onComplete();
			yield break;
		}

		m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive(false);
		m_ChapterTitleInfo.m_SpriteBG.gameObject.SetActive(true);
		// Loads asynchronously, then fetches the loaded asset synchronously; a null texture
		// releases the path and skips the title.
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( pathTitle, this, null, true, false ) );
		var textureTitle = Singleton<ResourceManager>.I.Load( pathTitle ) as Texture2D;
		if( null == textureTitle ) {
			Singleton<ResourceManager>.I.Unload( pathTitle, this );
			PickupChapterTitle();
			Debug.LogWarning( "chaptertitle: no texture");
			if( null != onComplete ) onComplete();
			yield break;
		}
		m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive(true);
		m_ChapterTitleInfo.m_TexTitle.mainTexture = textureTitle;
		m_ChapterTitleInfo.m_TexTitle.MakePixelPerfect();
		// Title starts transparent and the background sprite is already active, so the first stage
		// fades the title in over the background.
		m_ChapterTitleInfo.m_TexTitle.alpha = 0;

		var bVisibleTitle = false;
		var bVisibleBG = true;
		System.Action<float> onUpdateTitleAlpha = delegate(float val) {
			m_ChapterTitleInfo.m_TexTitle.alpha = val;
		};
		System.Action onCompleteTitleAlpha = delegate {
			Debug.LogWarning( "oncomplete title alpha");
			// True only when alpha has reached 1, false once it is below 1; the two while loops
			// wait on these values.
			bVisibleTitle = ( m_ChapterTitleInfo.m_TexTitle.alpha < 1 ) ? false : true;
		};

		System.Action<float> onUpdateBGAlpha = delegate(float val) {
			m_ChapterTitleInfo.m_SpriteBG.alpha = val;
		};
		System.Action onCompleteBGAlpha = delegate {
			Debug.LogWarning( "oncomplete BG alpha");
			bVisibleBG = ( m_ChapterTitleInfo.m_SpriteBG.alpha < 1 ) ? false : true;
		};

		// The title fades are tweens on the title root and share the update and completion
		// delegates above.
		iTween.ValueTo( m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
			"from", 0, 
			"to", 1, 
			"time", m_ChapterTitleInfo.m_EaseTimeTitleIn, 
			"easeType", m_ChapterTitleInfo.m_EaseTypeTitleIn, 
			"oncomplete", onCompleteTitleAlpha, 
			"onupdate", onUpdateTitleAlpha
			) );
		while( ! bVisibleTitle ) yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds( m_ChapterTitleInfo.m_KeepTime );
		iTween.ValueTo( m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
			"from", 1, 
			"to", 0, 
			"time", m_ChapterTitleInfo.m_EaseTimeTitleOut, 
			"easeType", m_ChapterTitleInfo.m_EaseTypeTitleOut, 
			"oncomplete", onCompleteTitleAlpha, 
			"onupdate", onUpdateTitleAlpha
			) );
		while( bVisibleTitle ) yield return new WaitForEndOfFrame();
		// The background fade also starts from 1, so the sprite is set fully opaque on its first
		// update before fading out.
		iTween.ValueTo( m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
			"from", 1, 
			"to", 0, 
			"time", m_ChapterTitleInfo.m_EaseTimeBGOut, 
			"easeType", m_ChapterTitleInfo.m_EaseTypeBGOut, 
			"oncomplete", onCompleteBGAlpha, 
			"onupdate", onUpdateBGAlpha
			) );
		while( bVisibleBG ) yield return new WaitForEndOfFrame();

		Debug.LogWarning( "oncomplete chapter title");

		// Recording the title name as read makes HaveToOccurChapterTitle return false on later
		// visits.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk( GetTitleName() );
		Singleton<ResourceManager>.I.Unload( pathTitle, this );
		PickupChapterTitle();
		if( null != onComplete ) onComplete();
	}

	/// <summary>
	/// True for areas at or above m_ChapterTitleAreaMin whose quests are all New with no before or
	/// after talk read, and whose title flag is not set. An empty quest list passes the quest
	/// check.
	/// </summary>
	private bool HaveToOccurChapterTitle() {
		if( null == m_LocationInfo ) return false;
		if( null == m_LocationInfo.m_Quests ) return false;
		if( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < m_ChapterTitleAreaMin ) return false;
		var hasFirstStep = false;
		// 一つでもニュー以外があれば非表示
		m_LocationInfo.m_Quests.ForEach( quest => {
				if( quest.QuestStatus != QuestModel.Param.Status.New) hasFirstStep = true;

				// 会話が再生済みだったら出さない
				if( quest.beforeRead > 0 || quest.afterRead > 0) hasFirstStep = true;
		});
		if( hasFirstStep ) return false;
		hasFirstStep = Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk( GetTitleName() );
		if( hasFirstStep ) return false;
		return true;
	}

	/// <summary>
	/// Zero-padded to three digits: area 7 gives chapter_title007; below the minimum area the name
	/// is empty.
	/// </summary>
	private string GetTitleName() {
		if( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < m_ChapterTitleAreaMin ) return string.Empty; 
		return string.Format( "chapter_title{0:D3}", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId );
	}

	/// <summary>
	/// Area 12 gives Area/012/chapter_title.png; below the minimum area the path is empty, and
	/// ChapterTitleCoroutine then skips the title.
	/// </summary>
	private string GetChapterTitlePath() {
		if( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < m_ChapterTitleAreaMin ) return string.Empty;
		return string.Format( "Area/{0:D3}/chapter_title.png", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId );
	}
}
