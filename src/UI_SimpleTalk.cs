/*
 * Plays a paged talk window. Open stores the page list and loads every distinct face icon and mask
 * path in one batch. It then slides the window in and shows page 0. Each page types out its body
 * through an iTween value tween named "body", and can advance by itself after a timer. A tap
 * either finishes the running text or moves to the next page, and stepping past the last page
 * calls the completion callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UI_SimpleTalk : MonoBehaviour 
{
	/// <summary>
	/// オープン情報
	/// </summary>
	[System.Serializable]
	public class OpenInfo
	{
		public Color m_ColorBG = new Color( 0f , 0f , 0f , 0.25f );
		public List<PageInfo> m_PageInfos = new List<PageInfo>();
	}

	/// <summary>
	/// ページ情報
	/// </summary>
	[System.Serializable]
	public class PageInfo
	{
		public Refer.WeaponType m_ImageWeaponType;
		public string m_Image = string.Empty;
		public string m_ImageMask = string.Empty;
		public string m_Body = string.Empty;
		public Vector2 m_WindowPos = new Vector2( 0f , 300 );
		public float m_AutoEndTimer = -1f;
		public Action m_OnStart = null;
		public Action m_OnEnd = null;

		/// <summary>
		/// Fills the icon, mask and weapon type from a card id. Only paths set before Open are
		/// gathered for loading.
		/// </summary>
		public void SetCharacter( int cId )
		{
			m_Image = CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, cId );
			m_ImageMask = CardModel.Param.GetIconMaskPath( cId );
			m_ImageWeaponType = CardModel.Param.cIdToWeaponType( cId );
		}

		public void SetCharacter( CardModel.Param.NPCIndex npcIndex )
		{
			m_Image = CardModel.Param.GetNPCTalkIconPath( npcIndex );
			m_ImageMask = CardModel.Param.GetNPCTalkIconMaskPath( npcIndex );
			m_ImageWeaponType = CardModel.Param.GetNPCTalkIconWeaponType( npcIndex );
		}
	}

	[SerializeField]
	private GameObject m_ObjWindow;
	[SerializeField]
	private UISprite m_SpriteBG;
	[SerializeField]
	private UISprite m_SpriteBodyBG;
	[SerializeField]
	private UILabel m_LabelBody;
	[SerializeField]
	private UI_FaceIcon m_FaceIcon;

	public OpenInfo m_OpenInfo;
	private Action m_OnComplete;

	private int m_Page = 0;
	private string m_Body = string.Empty;
	private AssetsModel assets;

	public float m_TestBodySpeed = 20f;

	public void Open( OpenInfo openInfo , Action onComplete )
	{
		m_OpenInfo = openInfo;
		m_OnComplete = onComplete;

		m_SpriteBG.color = m_OpenInfo.m_ColorBG;
		m_ObjWindow.SetActive( false );

		// The window stays hidden until loading ends, because IconUpdate reads from the loaded
		// assets.
		StartCoroutine( LoadPageData( () => {
			m_ObjWindow.SetActive( true );
			OpenPage( 0 );
			m_ObjWindow.transform.localPosition = Vector3.right * 50f;
			iTween.MoveTo( m_ObjWindow , iTween.Hash(
				"position"			, Vector3.zero ,
				"time"				, 0.75f ,
				"islocal"			, true ,
				"ignoretimescale"	, true
			) );
		} ) );
	}

	IEnumerator LoadPageData( Action onComplete )
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		List<string> paths = new List<string>();
		foreach( var info in m_OpenInfo.m_PageInfos )
		{
			// Paths are gathered without duplicates, so pages sharing a character load its
			// textures once.
			if( !string.IsNullOrEmpty( info.m_Image ) && !paths.Contains( info.m_Image ) ) paths.Add( info.m_Image );
			if( !string.IsNullOrEmpty( info.m_ImageMask ) && !paths.Contains( info.m_ImageMask ) ) paths.Add( info.m_ImageMask );
		}

		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( paths , this , ( AssetsModel a ) => { assets = a; } ) );

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		if( onComplete != null ) onComplete();
	}

	public void OpenPage( int page )
	{
		m_Page = page;

		if( m_Page < m_OpenInfo.m_PageInfos.Count )
		{
			var pageInfo = m_OpenInfo.m_PageInfos[ m_Page ];
			
			m_SpriteBodyBG.gameObject.SetActive( true );
			m_SpriteBodyBG.transform.localPosition = pageInfo.m_WindowPos;
			m_Body = pageInfo.m_Body;

			System.Action onStart = () =>
			{
				if( pageInfo.m_OnStart != null ) pageInfo.m_OnStart ();
			};
			System.Action<float> onBodyUpdate = ( float v ) =>
			{
				int newVal = (int)v;
				// Mathf.Max(1, 3) is 3, so the text sound plays only when the shown length grows
				// to a multiple of 3, for example at 3, 6 and 9 characters.
				if( newVal > m_LabelBody.text.Length && (newVal%Mathf.Max( 1 , 3 )) == 0 ) Singleton<SoundManager>.I.Play( SoundManager.SE.text );
				m_LabelBody.text = m_Body.Substring( 0 , newVal );
			};
			System.Action onEnd = () =>
			{
				if( pageInfo.m_OnEnd != null ) pageInfo.m_OnEnd ();
				// Forcing the full length here means a tween that is stopped and completed early
				// still leaves the whole body on screen.
				onBodyUpdate( m_Body.Length );
			};
			// Clearing the label and stopping the earlier "body" tween keep the previous page's
			// text from carrying on into this page.
			onBodyUpdate( 0 );
			iTween.StopByName( m_ObjWindow , "body" );
			iTween.ValueTo( m_ObjWindow , iTween.Hash(
					"name" , "body" ,
					"from" , 0 ,
					"to" , m_Body.Length ,
					"speed" , m_TestBodySpeed ,
					"ignoretimescale" , true ,
					"onstart" , onStart ,
					"onupdate" , onBodyUpdate ,
					"oncomplete" , onEnd
			) );

			// Any auto-advance timer left from the previous page is stopped first, so it cannot
			// advance the pages a second time.
			iTween.StopByName( m_ObjWindow , "auto" );
			if( pageInfo.m_AutoEndTimer > 0 )
			{
				System.Action onAutoEnd = () =>
				{
					// When the timer ends while text is still typing, the text is completed first,
					// so the page's OnEnd runs before the next page opens.
					if( iTween.IsRunningByName( m_ObjWindow , "body" ) ) iTween.StopAndCompleteByName( m_ObjWindow , "body" );
					OpenPage( m_Page + 1 );
				};

				iTween.ValueTo( m_ObjWindow , iTween.Hash(
					"name" , "auto" ,
					"from" , 0 ,
					"to" , 1 ,
					"time" , pageInfo.m_AutoEndTimer ,
					"ignoretimescale" , true ,
					"onupdate" , "dummy" ,
					"oncomplete" , onAutoEnd
				) );
			}

			m_FaceIcon.gameObject.SetActive( !string.IsNullOrEmpty( pageInfo.m_Image ) );
			IconUpdate( pageInfo );
		}
		else
		{
			if( m_OnComplete != null ) m_OnComplete();
		}
	}

	void IconUpdate( PageInfo pageInfo )
	{
		m_FaceIcon.gameObject.SetActive( false );
		// The icon becomes visible only when both the image and the mask are present in the loaded
		// results.
		var image = assets.results[ pageInfo.m_Image ];
		if( image == null ) return;
		var mask = assets.results[ pageInfo.m_ImageMask ];
		if( mask == null ) return;

		m_FaceIcon.Setup( image.asset as Texture2D , mask.asset as Texture2D );
		m_FaceIcon.SetBG( pageInfo.m_ImageWeaponType );
		m_FaceIcon.SetEvol( 0 );
		m_FaceIcon.SetRare( 0 );

		m_FaceIcon.gameObject.SetActive( true );
	}

	public void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
		case "BG Collider": break;
		}

		// Every tap, whatever the object's name, either completes the typing or opens the next
		// page.
		if( iTween.IsRunningByName( m_ObjWindow , "body" ) ) iTween.StopAndCompleteByName( m_ObjWindow , "body" );
		else OpenPage( m_Page + 1 );
	}
}
