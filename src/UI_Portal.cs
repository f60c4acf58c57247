/*
 * Runs the online portal menu. Open clears coop connection state, fetches the coop quest list from
 * the server, loads and attaches the counter prefab, and makes this object the Owner of all five
 * sub-menus. It then starts the portal music and shows the Top menu. Navigation goes through
 * ChangePlace, which closes the menu for CurrentPlace before opening the new one, and the OnSelect
 * handlers store the chosen mission, event mission or quest before switching. The nested Info
 * classes hold Inspector-tuned iTween settings and run each screen's slide animations; they call
 * back from the last list item's tween, or once a counted group of tweens has finished. A line
 * dialog shows network wait messages and is dismissed whenever a menu closes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

///<summary>Portal(オンラインメニュー)
///</summary>
public class UI_Portal : UIController
{
	//*******************************************************************
	// 共通変数
	//*******************************************************************
	public enum Place : int {
		/// <summary>
		/// Top is 0, the enum default, so CurrentPlace reads Top until some other place is opened.
		/// </summary>
		Top = 0,
		Quest,
		Event,
		Select,
		Search,
		Room,
	}
    /// <summary>
    /// Chooses the text that GetWaitStatusMessage returns for the wait dialog; CREATE_PARTY and
    /// UPDATE_PARTY map to the same text.
    /// </summary>
    public enum WaitStatus
    {
        CREATE_PARTY = 0,
		UPDATE_PARTY,
		GET_LOCATION,
    }
	/// <summary>
	/// Each sub-menu is shown by OpenMenu and hidden by CloseMenu; Open_Imp sets its Owner to this
	/// before the first ChangePlace.
	/// </summary>
	[SerializeField] private UI_PortalTopMenu topMenu;
	[SerializeField] private UI_PortalQuestMenu questMenu;
	[SerializeField] private UI_PortalSelectMenu selectMenu;
	[SerializeField] private UI_PortalSearchNumMenu searchNumMenu;
	[SerializeField] private UI_PortalRoomMenu roomMenu;
	/// <summary>
	/// Dimming sprite whose alpha the fade callbacks drive between 0 and 0.5.
	/// </summary>
	[SerializeField] private UISprite blackBG;
	public UISprite BlackBG { get { return blackBG; } }

	/// <summary>
	/// Public per-screen animation data and target objects, filled in the Inspector; each
	/// instance's methods move only the objects assigned to it.
	/// </summary>
	public TopInfo m_TopInfo = new TopInfo();
	public LocationInfo m_LocationInfo = new LocationInfo();
	public SelectInfo m_SelectInfo = new SelectInfo();
	public SearchNumInfo m_SearchNumInfo = new SearchNumInfo();
	public RoomInfo m_RoomInfo = new RoomInfo();
	//*******************************************************************
	// TOPシーン用アニメーションデータ 
	//*******************************************************************

	[System.Serializable]
	public class TopInfo
	{
		public iTween.EaseType m_EaseTypeListItemOut;
		public float m_EaseTimeListItemOut;
		public float m_DelayTimeListItem;
		/// <summary>
		/// Distance each list item travels left when leaving the Top screen.
		/// </summary>
		public float m_EaseListItemLeft;
		/// <summary>
		/// Items are animated in list order: the index sets each item's start delay, and the last
		/// item carries the completion callback.
		/// </summary>
		public List<GameObject> m_ListItems = new List<GameObject>();
		
		/// <summary>
		/// Slides every list item left by m_EaseListItemLeft from its current x, staggering starts
		/// by index times m_DelayTimeListItem; with a delay of 0.1, the third item (index 2) starts
		/// after 0.2 seconds. onComplete fires only from the last item's tween. With an empty list
		/// no tween starts and onComplete is never called.
		/// </summary>
		public void AnimateToForward (System.Action onComplete)
		{
			Vector3 movement = Vector3.left * this.m_EaseListItemLeft;
			// Items other than the last get a no-op callback, so completion is reported once.
			System.Action onCompleteList = (System.Action)(() => { });
			System.Action onCompleteLastItem = (System.Action)(() => {
				onComplete();
			});

			// リスト要素のアニメーション
			foreach (var item in m_ListItems.Select((v, i) => new { v, i })) {
				// The target is relative to the current x, so calling again before the items are
				// reset moves them further left; x 0 with m_EaseListItemLeft 600 ends at -600.
				float newPos = item.v.transform.localPosition.x + movement.x;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", newPos,
					"islocal", true,
					"time", this.m_EaseTimeListItemOut,
					"delay", this.m_DelayTimeListItem * item.i,
					"easetype", this.m_EaseTypeListItemOut,
					"oncomplete", item.i < m_ListItems.Count - 1 ? onCompleteList : onCompleteLastItem
				));
			}
		}
	}
	//*******************************************************************
	// LOCATIONシーン用アニメーションデータ 
	//*******************************************************************
	[System.Serializable]
	public class LocationInfo
	{
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_DelayTimeListItem;
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public GameObject m_LocationName;
		public GameObject m_BtnBack;
		/// <summary>
		/// Resting position of the back button, captured by SetupDefaultPos. Both animations move
		/// relative to it, so SetupDefaultPos must run while the button is at rest and before
		/// either animation.
		/// </summary>
		public Vector3 m_BtnBackPos;
		public List<GameObject> m_ListItems = new List<GameObject>();

		//固定値のセットアップ
		public void SetupDefaultPos()
		{
			this.m_BtnBackPos = this.m_BtnBack.transform.localPosition;
		}

		/// <summary>
		/// Slides the title in from the left and the list items in from the right, all to local x
		/// 0, and raises the back button from m_EaseButtonDown below its stored position. Only the
		/// last list item's tween calls onComplete; the title and button tweens report nothing, and
		/// with an empty list onComplete never runs.
		/// </summary>
		public void AnimateFromBackWard (System.Action onComplete)
		{
			// ロケーション名
			this.m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			// The title is offset from its current spot and then always tweened to x 0, so its
			// rest x is taken to be 0; at x 0 with m_EaseTitleLeft 300, it jumps to -300 and
			// slides back.
			iTween.MoveTo(this.m_LocationName, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", m_EaseTypeTitleIn
			));

			// リスト要素のアニメーション
			System.Action onCompleteList = (System.Action)(() => { });
			foreach (var item in m_ListItems.Select((v, i) => new { v, i }))
			{
				// The offset is added, not assigned, so y and z stay as they were and only x
				// moves.
				item.v.transform.localPosition += Vector3.right * m_EaseListItemRight;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeListItemIn,
					"delay", m_DelayTimeListItem * item.i,
					"easetype", m_EaseTypeListItemIn,
					"oncomplete", item.i < m_ListItems.Count - 1 ? onCompleteList : onComplete
				));
			}

			// BACKボタンのアニメーション
			this.m_BtnBack.transform.localPosition = this.m_BtnBackPos + Vector3.down * this.m_EaseButtonDown;
			// Tweens the full position, so the button returns exactly to m_BtnBackPos; no easetype
			// is passed, so iTween's default ease applies here.
			iTween.MoveTo(this.m_BtnBack.gameObject, iTween.Hash(
				"position", this.m_BtnBackPos,
				"islocal", true,
				"time", m_EaseTimeButtonIn
			));
		}

		/// <summary>
		/// Reverse of AnimateFromBackWard. The title goes to x = -m_EaseTitleLeft, the list items
		/// move left by m_EaseListItemLeft from their current x with the same per-index stagger,
		/// and the back button drops m_EaseButtonDown below m_BtnBackPos. onComplete is tied to the
		/// last list item's tween.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			//ロケーション名
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft,
				"islocal", true,
				"time", m_EaseTimeTitleOut,
				"easetype", m_EaseTypeTitleOut
			));

			// リスト要素のアニメーション
			Vector3 movement = Vector3.left * m_EaseListItemLeft;
			System.Action onCompleteLastItem = (System.Action)(() => {
				onComplete();
			});
			System.Action onCompleteListItem = (System.Action)(() => { });
			foreach (var item in m_ListItems.Select((v, i) => new { v, i })) {
				float newPos = item.v.transform.localPosition.x + movement.x;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", newPos,
					"islocal", true,
					"time", this.m_EaseTimeListItemOut,
					"delay", this.m_DelayTimeListItem * item.i,
					"easetype", this.m_EaseTypeListItemOut,
					"oncomplete", item.i < m_ListItems.Count - 1 ? onCompleteListItem : onCompleteLastItem
				));
			}

			// BACKボタンのアニメーション
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", this.m_BtnBackPos + Vector3.down * this.m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut
			));
		}
	}
	//*******************************************************************
	// SELECTシーン用アニメーションデータ 
	//*******************************************************************
	[System.Serializable]
	public class SelectInfo
	{
		public iTween.EaseType m_EaseTypeLocationOut;
		public iTween.EaseType m_EaseTypeLocationIn;
		public iTween.EaseType m_EaseTypeButtonOut;
		public iTween.EaseType m_EaseTypeButtonIn;
		public iTween.EaseType m_EaseTypeBackButtonOut;
		public iTween.EaseType m_EaseTypeBackButtonIn;
		public float m_EaseTimeLocationOut;
		public float m_EaseTimeLocationIn;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeButtonIn;
		public float m_EaseTimeBackButtonOut;
		public float m_EaseTimeBackButtonIn;
		/// <summary>
		/// Hidden offsets: the location name sits m_EaseLocationOffset to the left, both buttons
		/// m_EaseButtonOffset to the right, and the back button m_EaseClaseButtonOffset below.
		/// </summary>
		public float m_EaseLocationOffset;
		public float m_EaseButtonOffset;
		public float m_EaseClaseButtonOffset;
		public GameObject m_LocationName;
		public GameObject m_CreateButton;
		public GameObject m_JoinButton;
		public GameObject m_BackButton;

		/// <summary>
		/// Snaps the four elements to their hidden spots, then tweens them home to x 0 or y 0.
		/// Positions are assigned, not added, so each element's rest position is the local origin,
		/// and the other axes are reset to 0.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			// Countdown shared through the closure: each of the four tweens decrements it, and
			// onComplete runs once, when the last of them ends, in whatever order they finish.
			// Adding or removing a tween here means changing the 4.
			int remainTweenCount = 4;
			System.Action onCompleteTween = () => { 
				remainTweenCount--;
				if(remainTweenCount == 0) { onComplete(); }
			};
			
			// Location名のアニメーション
			m_LocationName.transform.localPosition = Vector3.left * m_EaseLocationOffset;
			iTween.MoveTo(this.m_LocationName, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeLocationIn,
				"easetype", m_EaseTypeLocationIn,
				"oncomplete", onCompleteTween
			));
			
			// クエスト作成ボタンのアニメーション
			m_CreateButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
			iTween.MoveTo(this.m_CreateButton, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeButtonIn,
				"easetype", m_EaseTypeButtonIn,
				"oncomplete", onCompleteTween
			));

			// クエスト検索ボタンのアニメーション
			m_JoinButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
			iTween.MoveTo(this.m_JoinButton, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeButtonIn,
				"easetype", m_EaseTypeButtonIn,
				"oncomplete", onCompleteTween
			));

			// BACKボタンのアニメーション
			m_BackButton.transform.localPosition = Vector3.down * m_EaseClaseButtonOffset;
			iTween.MoveTo(this.m_BackButton, iTween.Hash(
				"y", 0,
				"islocal", true,
				"time", m_EaseTimeBackButtonIn,
				"easetype", m_EaseTypeBackButtonIn,
				"oncomplete", onCompleteTween
			));
		}

		/// <summary>
		/// Moves the same four elements back to the hidden offsets used by AnimateFromBackWard,
		/// with the Out ease settings, and calls onComplete after all four tweens end through the
		/// same countdown. Only x or y is targeted, so the other axes keep their current values.
		/// </summary>
		public void AnimateListsFromBackWard(System.Action onComplete)
		{
			int remainTweenCount = 4;
			System.Action onCompleteTween = () => { 
				remainTweenCount--;
				if(remainTweenCount == 0) { onComplete(); }
			};
			
			// Location名のアニメーション
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", (Vector3.left * m_EaseLocationOffset).x,
				"islocal", true,
				"time", m_EaseTimeLocationOut,
				"easetype", m_EaseTypeLocationOut,
				"oncomplete", onCompleteTween
			));
			
			// クエスト作成ボタンのアニメーション
			iTween.MoveTo(this.m_CreateButton, iTween.Hash(
				"x", (Vector3.right * m_EaseButtonOffset).x,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut,
				"oncomplete", onCompleteTween
			));

			// クエスト検索ボタンのアニメーション
			iTween.MoveTo(this.m_JoinButton, iTween.Hash(
				"x", (Vector3.right * m_EaseButtonOffset).x,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut,
				"oncomplete", onCompleteTween
			));

			// BACKボタンのアニメーション
			iTween.MoveTo(this.m_BackButton, iTween.Hash(
				"y", (Vector3.down * m_EaseClaseButtonOffset).y,
				"islocal", true,
				"time", m_EaseTimeBackButtonOut,
				"easetype", m_EaseTypeBackButtonOut,
				"oncomplete", onCompleteTween
			));
		}
	}

	//*******************************************************************
	// SEARCHNUMシーン用アニメーションデータ 
	//*******************************************************************
	[System.Serializable]
	public class SearchNumInfo
	{
		public iTween.EaseType m_EaseTypeHeaderOut;
		public iTween.EaseType m_EaseTypePanelOut;
		public iTween.EaseType m_EaseTypeFooterOut;
		public iTween.EaseType m_EaseTypeHeaderIn;
		public iTween.EaseType m_EaseTypePanelIn;
		public iTween.EaseType m_EaseTypeFooterIn;

		public float m_EaseTimeHeaderOut;
		public float m_EaseTimePanelOut;
		public float m_EaseTimeFooterOut;
		public float m_EaseTimeHeaderIn;
		public float m_EaseTimePanelIn;
		public float m_EaseTimeFooterIn;

		/// <summary>
		/// Hidden offsets: the header sits to the left, the panel to the right on entry, and the
		/// footer below.
		/// </summary>
		public float m_EaseHeaderOffset;
		public float m_EasePanelOffset;
		public float m_EaseFooterOffset;

		public GameObject m_HeaderInfo;
		public GameObject m_NumPanel;
		public GameObject m_FooterInfo;

		/// <summary>
		/// Places the header, panel and footer at their offsets, then tweens the header and panel
		/// to x 0 and the footer to y 0. Assigning whole positions resets the other axes to 0, so
		/// each element's rest position is the local origin.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			//初期予定地にオフセット分スライドしておく
			this.m_HeaderInfo.transform.localPosition = Vector3.left * this.m_EaseHeaderOffset;
			this.m_NumPanel.transform.localPosition = Vector3.right * this.m_EasePanelOffset;
			this.m_FooterInfo.transform.localPosition = Vector3.down * this.m_EaseFooterOffset;

			//３つのアニメーションが終了してから、完了通知を出す
			int remainTweenCount = 3;
			System.Action onCompleteTween = () => { 
				remainTweenCount--;
				if(remainTweenCount == 0) { onComplete(); }
			};
			
			//アニメーション開始
			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeHeaderIn,
				"easetype", m_EaseTypeHeaderIn,
				"oncomplete", onCompleteTween
			));
			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", this.m_EaseTimePanelIn,
				"easetype", this.m_EaseTypePanelIn,
				"oncomplete", onCompleteTween
			));
			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", 0,
				"islocal", true,
				"time", m_EaseTimeFooterIn,
				"easetype", m_EaseTypeFooterIn,
				"oncomplete", onCompleteTween
			));
		}

		/// <summary>
		/// Header and panel both leave toward negative x and the footer goes down, so the panel
		/// exits on the opposite side from where AnimateFromBackWard brings it in: with
		/// m_EasePanelOffset 800 it enters from x 800 and leaves to -800. The countdown of 3 fires
		/// onComplete once all three tweens finish.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			int remainTweenCount = 3;
			System.Action onCompleteTween = () => {
				remainTweenCount--;
				if(remainTweenCount == 0) { onComplete(); }
			};

			//アニメーション開始
			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", (Vector3.left * this.m_EaseHeaderOffset).x,
				"islocal", true,
				"time", m_EaseTimeHeaderOut,
				"easetype", m_EaseTypeHeaderOut,
				"oncomplete", onCompleteTween
			));
			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", (Vector3.left * this.m_EasePanelOffset).x,
				"islocal", true,
				"time", this.m_EaseTimePanelOut,
				"easetype", this.m_EaseTypePanelOut,
				"oncomplete", onCompleteTween
			));
			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", (Vector3.down * this.m_EaseFooterOffset).y,
				"islocal", true,
				"time", m_EaseTimeFooterOut,
				"easetype", m_EaseTypeFooterOut,
				"oncomplete", onCompleteTween
			));
		}
	}

	//*******************************************************************
	// ROOMシーン用アニメーションデータ 
	//*******************************************************************
	[System.Serializable]
	public class RoomInfo
	{
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeInfoFooterOut;
		public iTween.EaseType m_EaseTypePopupOut;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeInfoFooterIn;
		public iTween.EaseType m_EaseTypePopupIn;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeInfoFooterOut;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeInfoFooterIn;
		public float m_EaseTimePopupIn;
		public float m_DelayTimeListItem;
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseInfoFooterDown;
		public float m_EasePopupLeft;
		public float m_EaseMemberNum;
		public float m_EaseChange;
		public float m_EaseEmotion;
		public GameObject m_LocationName;
		public GameObject m_InfoFooter;
		public GameObject m_MemberNum;
		public GameObject m_ChangeButtons;
		public GameObject m_EmotionObject;
		/// <summary>
		/// Resting footer position captured by SetupDefaultPos; AnimateFromBackWard depends on it,
		/// so SetupDefaultPos must run first, while the footer is in place.
		/// </summary>
		public Vector3 m_InfoFooterPos;
		public List<GameObject> m_ListItems = new List<GameObject>();

		//固定値のセットアップ
		public void SetupDefaultPos()
		{
			this.m_InfoFooterPos = m_InfoFooter.transform.localPosition;
		}
		
		/// <summary>
		/// Slides the title, member count and emotion icon in from the left and the change buttons
		/// and list items in from the right, all to x 0, and raises the footer to m_InfoFooterPos.
		/// The popup elements share m_EaseTimePopupIn and m_EaseTypePopupIn. Only the last list
		/// item's tween reports completion; no other tween is waited for.
		/// </summary>
		public void AnimateFromBackWard (System.Action onComplete)
		{
			// ロケーション名
			this.m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			iTween.MoveTo(this.m_LocationName, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", m_EaseTypeTitleIn
			));
			
			// リスト要素のアニメーション
			System.Action onCompleteList = (System.Action)(() => { });
			// Staggered entry: item i waits m_DelayTimeListItem times i, so with a delay of 0.05
			// the fifth item (index 4) starts after 0.2 seconds.
			foreach (var item in m_ListItems.Select((v, i) => new { v, i })) {
				item.v.transform.localPosition += Vector3.right * m_EaseListItemRight;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeListItemIn,
					"delay", m_DelayTimeListItem * item.i,
					"easetype", m_EaseTypeListItemIn,
					"oncomplete", item.i < m_ListItems.Count - 1 ? onCompleteList : onComplete
				));
			}

			// フッター
			this.m_InfoFooter.transform.localPosition = this.m_InfoFooterPos + Vector3.down * this.m_EaseInfoFooterDown;
			// No easetype is passed, so the footer uses iTween's default ease rather than
			// m_EaseTypeInfoFooterIn.
			iTween.MoveTo(this.m_InfoFooter.gameObject, iTween.Hash(
				"position", this.m_InfoFooterPos,
				"islocal", true,
				"time", m_EaseTimeInfoFooterIn
			));
			
			// メンバー数のアニメーション
			this.m_MemberNum.transform.localPosition += Vector3.left * this.m_EaseMemberNum;
			iTween.MoveTo(this.m_MemberNum, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimePopupIn,
				"easetype", m_EaseTypePopupIn
			));

			// 交換Buttonのアニメーション
			this.m_ChangeButtons.transform.localPosition += Vector3.right * this.m_EaseChange;
			iTween.MoveTo(this.m_ChangeButtons, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimePopupIn,
				"easetype", m_EaseTypePopupIn
			));

			// エモーションアイコンのアニメーション
			this.m_EmotionObject.transform.localPosition += Vector3.left * this.m_EaseEmotion;
			iTween.MoveTo(this.m_EmotionObject, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimePopupIn,
				"easetype", m_EaseTypePopupIn
			));
		}
	}
	
	//*******************************************************************
	//共通メソッド 
	//*******************************************************************
	public void OnDestroy()
	{
	}
	
	/// <summary>
	/// Clears CoopManager first so state from an earlier coop connection is not carried into the
	/// portal, then runs the loading steps as a coroutine on this component.
	/// </summary>
	public override void Open (System.Action<bool> onComplete) 
	{
        // 進行中のクー子との接続情報をクリアします
        Singleton<CoopManager>.I.Clear();

        StartCoroutine( this.Open_Imp( onComplete ) );
	}

	/// <summary>
	/// The steps run strictly in order: quest list request, prefab load, Owner wiring, then showing
	/// the UI, because later steps use CoopQuest and m_PortalCounter set by earlier ones.
	/// onComplete receives true only after the Top menu opens.
	/// </summary>
	private IEnumerator Open_Imp( System.Action<bool> onComplete ) 
    {
        // CoopQuest情報を取得
        bool isGetQuestListComplete = false;
        // Waits for the request to finish. On error a Yes/No dialog offers a retry: Yes calls Open
        // again, which starts a fresh coroutine, and No switches to the Fatal out-game scene. On
        // success the result is stored in CoopQuest.
        yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine<CoopQuestModel>(
            "ajax/coop/questlist",
            ret => {
                if( ret.Error != App.Network.Error.None ) {
                    //ネットワークエラー
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, sel => {
                        if( sel == Dialog.Result.Yes ) {
                            this.Open( onComplete );
                        }
                        else {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
                else {
                    this.CoopQuest = ret.result;
                    isGetQuestListComplete = true; 
                }
            },
            string.Empty
        ));
        // Any error ends this run here, so onComplete is not called from it; a retry reports
        // through the new Open call instead.
        if( isGetQuestListComplete == false ) yield break;
		
		// 本体をリソースマネージャーから取得
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( "OutGame/Portal/Portal.prefab", this, (asset) => {
			// Instantiates the prefab, parents it under OutGameManager, resets its scale to one
			// and places it 50 units right of the parent's origin; the counter stays inactive
			// until the portal is shown.
			var mob = Instantiate(asset.asset) as GameObject;
			mob.transform.parent = Singleton<OutGameManager>.I.transform;
			mob.transform.localScale = Vector3.one;
			mob.transform.localPosition = Vector3.right * 50;

			m_PortalCounter = mob.GetComponent<UI_PortalCounter>();
			m_PortalCounter.gameObject.SetActive(false);
		}));

		///UI_Portal はマルチ用統括UI担当クラス
		///クエスト選択している時(UI_PortalQuestMenu)、部屋作成している時(UI_PortalSelectMenu)に
		///このクラスにデータを保管させていき、最後に部屋作成する時にUI_Portalからデータを利用する
		topMenu.Owner = this;
		questMenu.Owner = this;
		selectMenu.Owner = this;
		searchNumMenu.Owner = this;
		roomMenu.Owner = this;
		// Set before ChangePlace so that its CloseMenu closes and hides topMenu before OpenMenu
		// reopens it.
		CurrentPlace = Place.Top;

		// The portal and the counter become visible together once everything has loaded.
		this.gameObject.SetActive (true);
		m_PortalCounter.gameObject.SetActive (true);

		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

        Singleton<SoundManager>.I.Play(SoundManager.BGM.Portal);

		//最上位の画面を開く
        ChangePlace(Place.Top);

		if(onComplete != null) onComplete.Invoke(true);
	}

	/// <summary>
	/// Closes the menu named by CurrentPlace, which also closes the wait dialog, destroys the
	/// counter instance created in Open_Imp and hides the portal. Nulling m_PortalCounter makes a
	/// second Close skip the destroy.
	/// </summary>
	public override void Close () 
	{
		CloseMenu ();
		if (m_PortalCounter != null) {
			Destroy (m_PortalCounter.gameObject);
			m_PortalCounter = null;
		}

		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Quest and Event share questMenu, so both places close it. CurrentPlace is not changed here;
	/// OpenMenu updates it. The wait dialog is closed on every menu change.
	/// </summary>
	private void CloseMenu()
	{
		switch (CurrentPlace) {
		case Place.Top:
			topMenu.Close ();
			topMenu.gameObject.SetActive (false);
			break;
		case Place.Quest:
			questMenu.Close ();
			questMenu.gameObject.SetActive (false);
			break;
		case Place.Event:
			questMenu.Close ();
			questMenu.gameObject.SetActive (false);
			break;
		case Place.Select:
			selectMenu.Close ();
			selectMenu.gameObject.SetActive (false);
			break;
		case Place.Search:
			searchNumMenu.Close ();
			searchNumMenu.gameObject.SetActive (false);
			break;
		case Place.Room:
			roomMenu.Close ();
			roomMenu.gameObject.SetActive (false);
			break;
		}
		CloseWaitStatusDialog ();
	}

	/// <summary>
	/// Records place as CurrentPlace before opening, so the next CloseMenu targets this menu.
	/// Returning to Top clears all three selections; Quest and Event open the same questMenu with
	/// the stored mission or event mission.
	/// </summary>
	private void OpenMenu(Place place)
	{
		CurrentPlace = place;
		switch (place) {
		case Place.Top:
			SelectQuest = null;
			SelectMission = null;
			SelectEventMission = null;
			topMenu.gameObject.SetActive (true);
			topMenu.Open ();
			break;
		case Place.Quest:
			questMenu.gameObject.SetActive (true);
			questMenu.Open(SelectMission);
			break;
		case Place.Event:
			questMenu.gameObject.SetActive (true);
			questMenu.Open(SelectEventMission);
			break;
		case Place.Select:
			selectMenu.gameObject.SetActive (true);
			selectMenu.Open ();
			break;
		case Place.Search:
			searchNumMenu.gameObject.SetActive (true);
			searchNumMenu.Open ();
			break;
		case Place.Room:
			roomMenu.gameObject.SetActive (true);
			roomMenu.Open ();
			break;
		}
	}

	//ポータルで選択しているCoopQuestModelの情報
        public CoopQuestModel.Param CoopQuest { get; private set; }
	/// <summary>
	/// Set only by the OnSelect handlers and cleared when Top opens; each handler stores its value
	/// before switching, so the menu that opens can read it.
	/// </summary>
	public CoopQuestModel.EventMission SelectEventMission { get; private set; }
	public CoopQuestModel.Mission SelectMission { get; private set; }
	public CoopQuestModel.Quest SelectQuest { get; private set; }

	/// <summary>
	/// Starts as Top (0) and is written only by OpenMenu and Open_Imp.
	/// </summary>
	public Place CurrentPlace { get; private set; }

    /// <summary>
    /// メニュー変更
    /// </summary>
    /// <param name="place"></param>
    public void ChangePlace( Place place  )
    {
		//現在のメニューを閉じる
		CloseMenu();
		
		//指定のメニューを開く
		OpenMenu(place);
    }

	/// <summary>
	/// Stores the mission, then shows the Quest menu, which receives it through OpenMenu.
	/// </summary>
	public void OnSelectCoopMission (CoopQuestModel.Mission mission) {
		SelectMission = mission;
		ChangePlace(UI_Portal.Place.Quest);
	}
	public void OnSelectCoopEventMission (CoopQuestModel.EventMission eventMission) {
		SelectEventMission = eventMission;
		ChangePlace(UI_Portal.Place.Event);
	}
	/// <summary>
	/// Stores the quest and opens Select; SelectMission and SelectEventMission keep their current
	/// values.
	/// </summary>
	public void OnSelectCoopQuest (CoopQuestModel.Quest quest) {
		SelectQuest = quest;
		ChangePlace(UI_Portal.Place.Select);
	}
	public void OnSelectCoopTop () {
		ChangePlace(UI_Portal.Place.Top);
	}
	public void OnSelectCoopRoom () {
		ChangePlace(UI_Portal.Place.Room);
	}

	/// <summary>
	/// Created in Open_Imp from the loaded prefab and destroyed in Close; null before loading and
	/// after closing.
	/// </summary>
	private UI_PortalCounter m_PortalCounter;
    public UI_PortalCounter PortalCount
    {
        get { return m_PortalCounter; }
    }

    /// <summary>
    /// ratio runs from 0 to 1 during the fade, so alpha rises from 0 to 0.5; ratio 0.4 gives 0.2.
    /// </summary>
    public void OnFadeInBlackBG( float ratio ){
        BlackBG.alpha = 0.5f * ratio;
    }
    /// <summary>
    /// Mirror of the fade-in: ratio 0.4 gives 0.5 times 0.6, which is 0.3, and ratio 1 leaves the
    /// sprite fully transparent.
    /// </summary>
    public void OnFadeOutBlackBG( float ratio ){
        BlackBG.alpha = 0.5f * ( 1 - ratio );
    }

    /// <summary>
    /// Dispatches on the clicked object's name. Only the top back button is handled, returning to
    /// the Area out-game scene; any other name does nothing.
    /// </summary>
    public void OnButton( GameObject buttonObj ) 
    {
        switch( buttonObj.name )
        {
        case "Button Top Back":
            //前のシーンに戻る
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
            break;
        }
    }
    
    /// <summary>
    /// ネットワーク待ちステータスダイアログを表示します
    /// </summary>
    /// <param name="status">ステータス</param>
    public void OpenWaitStatusDialog(WaitStatus status)
    {
        // The line dialog slides in with expo easing to the zero position and stays there, because
        // a show time of float.MaxValue keeps it up until CloseWaitStatusDialog; on close it moves
        // 1300 units down.
        UI_Common.LineDialogOpenInfo openInfo = new UI_Common.LineDialogOpenInfo();
        openInfo.m_ShowTimeSec = float.MaxValue;
        openInfo.m_BeginPosition = Vector3.up * 0f;
        openInfo.m_TargetPosition = Vector3.down * 0f;
        openInfo.m_EndPosition = Vector3.down * 1300f;
        openInfo.m_InEaseType = iTween.EaseType.easeOutExpo;
        openInfo.m_OutEaseType = iTween.EaseType.easeInExpo;

        string message = this.GetWaitStatusMessage(status);
        
        Singleton<UIManager>.I.CommonUI.OpenLineDialog(message, openInfo, null);
    }
    
    /// <summary>
    /// ネットワーク待ちステータスダイアログを閉じます
    /// </summary>
    public void CloseWaitStatusDialog()
    {
        // CloseMenu also calls this, so any menu change dismisses the wait dialog.
        Singleton<UIManager>.I.CommonUI.CloseLineDialog();
    }
    
    private string GetWaitStatusMessage(WaitStatus status)
    {
        // A status with no case returns the empty string; CREATE_PARTY and UPDATE_PARTY share the
        // same text.
        string wait = string.Empty;
        switch(status)
        {
        case WaitStatus.CREATE_PARTY:
            wait = "パーティー情報を更新しています。";
            break;
		case WaitStatus.UPDATE_PARTY:
            wait = "パーティー情報を更新しています。";
			break;
        case WaitStatus.GET_LOCATION:
            wait = "位置情報を取得しています。";
			break;
        }
        return wait;
    }

}
