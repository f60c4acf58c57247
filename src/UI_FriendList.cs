/*
 * Builds a vertically scrolling, paged list of friend rows, loading further pages on demand and
 * keeping only rows near the viewport alive. CreateFriendList lays out the first page and starts
 * WatchScrollPosition. Every few frames that coroutine asks the owner for the next page through
 * m_RequestNextPageItems and destroys or rebuilds rows by slot index. The owner answers with
 * AddListItems, which appends that page's rows. m_FriendInfoLists holds data per page while
 * m_ItemList holds one slot per row, null when culled, so both must stay indexed by the same page
 * and row numbers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App;
using App.Network;
using App.Network.Param.Friend;
using App.Network.Model.Friend;
using Message;

/// <summary>
/// Friend list.
/// フレンド一覧
/// </summary>
public class UI_FriendList : MonoBehaviour
{
	// 表示タイプ
	public enum DispType {
		FOLLOW,			// フォロー
		FOLLOWER,		// フォロワー
		SEARCH_BY_LEVEL,// 検索(レベル)
		SEARCH_BY_NAME,	// 検索(名前)
		MESSAGE,		// メッセージ
	}
	
	[SerializeField] private UIPanel	m_PanelFriendList;	// フレンド一覧
	[SerializeField] private UILabel	m_LabelNoFriend;	// 検索結果
	[SerializeField] private GameObject	m_ItemPrefab;		// リスト項目
	[SerializeField] private GameObject	m_ItemSearchPrefab;	// リスト項目
	[SerializeField] private GameObject m_FriendDetailPrefab; // フレンド詳細
	
	/// <summary>
	/// One entry per loaded page, in page order; the coroutine rebuilds culled rows from here and
	/// treats Count as the number of pages loaded.
	/// </summary>
	public List< List<FriendInfo> > m_FriendInfoLists = new List< List<FriendInfo> >();	// フレンド一覧
	
	/// <summary>
	/// Setting it to -1 makes the "loadedPageCount &lt; m_PageNumMax" test in WatchScrollPosition
	/// always fail, which stops further page requests.
	/// </summary>
	public int m_PageNumMax;					// ページ数の最大(ゼロ始まり、これ以上指定できない)
	public DispType m_DispType;					// 表示タイプ
	
	/// <summary>
	/// One slot per row ever created; culled rows stay as null so a slot's index keeps giving its y
	/// position.
	/// </summary>
	public List<UI_FriendListItem> m_ItemList = new List<UI_FriendListItem>();
	public int m_PageItemNumMax = 10;
	
	private Vector3 m_ItemPosOffset = Vector3.zero;				// リスト項目の表示開始位置
	private Vector3 m_ItemPosMargin = Vector3.down * 160;		// リスト項目の表示間隔
	
	/// <summary>
	/// Set to the page number when a request is sent; while it equals the loaded page count, no
	/// second request for that page is made.
	/// </summary>
	public int m_LoadingPageIndex = -1;			// ロード中のインデックス(ロード中でなければ-1)
	
	public Action<FriendInfo, int, bool> m_OpenMessageDetailPage;
	public Action<FriendInfo> m_OpenFriendDetailDialog;
	public Action<UI_FriendList, int> m_RequestNextPageItems;
	public Action m_FollowSuccess;
	public Action m_UnfollowSuccess;
	
	// フレンドリストを作成する
	public void CreateFriendList(FriendModel friendModel, DispType dispType)
	{
		m_PageNumMax = friendModel.result.pageNumMax;
		m_DispType = dispType;
		
		m_FriendInfoLists.Add(friendModel.result.friendInfoList);
		
		// The first row is centred half a margin below the top of the view: with a view height of
		// 800, (800 − 160) / 2 gives y = 320, then 160, 0 and so on.
		m_ItemPosOffset = (Vector3.up * m_PanelFriendList.GetViewSize().y + m_ItemPosMargin) / 2;
		
		List<FriendInfo> friendInfoList = friendModel.result.friendInfoList;
		if (friendInfoList.Count > 0)
		{
			for (int i = 0; i < friendInfoList.Count; ++i)
			{
				FriendInfo info = friendInfoList[i];
				UI_FriendListItem item = CreateItem(info);
				item.gameObject.transform.parent = this.transform;
				item.gameObject.transform.localPosition = m_ItemPosOffset + m_ItemPosMargin * i;
				item.gameObject.transform.localScale = Vector3.one;
				m_ItemList.Add(item);
				PlayItemTween(item, i);
			}
		}
		else
		{
			m_LabelNoFriend.gameObject.SetActive(true);
			switch (m_DispType) {
			case DispType.FOLLOW:       m_LabelNoFriend.text = "まだフォローしているユーザーがいません"; break;
			case DispType.FOLLOWER:     m_LabelNoFriend.text = "まだフォロワーがいません"; break;
			case DispType.SEARCH_BY_LEVEL:
			case DispType.SEARCH_BY_NAME:   m_LabelNoFriend.text = "ユーザーが見つかりませんでした"; break;
			case DispType.MESSAGE:      m_LabelNoFriend.text = "まだ相互フォローのユーザーがいません"; break;
			}
		}
		
		// Started once per call; the loop never exits, so it runs until Unity stops it along with
		// this object.
		StartCoroutine(WatchScrollPosition());
	}
	
	// フレンドリストをさらに追加する
	public void AddListItems(FriendModel friendModel, int page)
	{
		// Only the page right after the last loaded one is accepted; an out-of-order or repeated
		// reply, like an empty one below, sets m_PageNumMax to -1 and ends further loading.
		if (page != m_FriendInfoLists.Count)
		{
			m_PageNumMax = -1;
			return;
		}
		
		// 追加分がなければ終わり
		if (friendModel.result.friendInfoList.Count <= 0)
		{
			m_PageNumMax = -1;
			return;
		}

		m_FriendInfoLists.Add(friendModel.result.friendInfoList);
		
		List<FriendInfo> friendInfoList = friendModel.result.friendInfoList;
		for (int i = 0; i < friendInfoList.Count; ++i)
		{
			FriendInfo info = friendInfoList[i];
			UI_FriendListItem item = CreateItem(info);
			item.gameObject.transform.parent = this.transform;
			// The slot counts every earlier page as m_PageItemNumMax rows: page 1, i = 3 gives
			// slot 13 and, with offset 320, y = 320 − 13 × 160 = −1760.
			item.gameObject.transform.localPosition = m_ItemPosOffset + m_ItemPosMargin * (m_PageItemNumMax * page + i);
			item.gameObject.transform.localScale = Vector3.one;
			m_ItemList.Add(item);
			// The delay index restarts at 0 for each page, so the new rows slide in starting from
			// their first one.
			PlayItemTween(item, i);
		}
	}
	
	// フレンド情報からアイテムを作成する
	private UI_FriendListItem CreateItem(FriendInfo friendInfo)
	{
		// Both search types use the search prefab and the shared SEARCH row type; the other types
		// keep m_ItemPrefab.
		UI_FriendListItem.DispType type = UI_FriendListItem.DispType.FOLLOW;
		GameObject prefab = m_ItemPrefab;

		switch (m_DispType)
		{
		case DispType.FOLLOW:       type = UI_FriendListItem.DispType.FOLLOW; break;
		case DispType.FOLLOWER:     type = UI_FriendListItem.DispType.FOLLOWER; break;
		case DispType.SEARCH_BY_LEVEL:
			type = UI_FriendListItem.DispType.SEARCH;
			prefab = m_ItemSearchPrefab;
			break;
		case DispType.SEARCH_BY_NAME:
			type = UI_FriendListItem.DispType.SEARCH;
			prefab = m_ItemSearchPrefab;
			break;
		case DispType.MESSAGE:      type = UI_FriendListItem.DispType.MESSAGE; break;
		}

		GameObject obj = (GameObject)GameObject.Instantiate(prefab);
		UI_FriendListItem item = obj.GetComponent<UI_FriendListItem>();
		switch (m_DispType)
		{
		case DispType.FOLLOW:
		case DispType.FOLLOWER:
		case DispType.SEARCH_BY_LEVEL:
		case DispType.SEARCH_BY_NAME:
			// Follow and search rows get the follow action on their button, and a background tap
			// opens the detail dialog with the FriendInfo captured here.
			item.m_OnButton = ExecFollow;
			item.m_OnButtonBG = (_item) => {
				if (this.m_OpenFriendDetailDialog != null) {
					m_OpenFriendDetailDialog(friendInfo);
				}
			};
			break;
		case DispType.MESSAGE:
			// Message rows get no button action; a background tap opens the message page for the
			// row's own FriendInfo.
			item.m_OnButtonBG = (_item) => {
				if (m_OpenMessageDetailPage != null) {
					m_OpenMessageDetailPage(item.m_FriendInfo, 0, true);
				}
			};
			break;
		}
		item.CreateItem(friendInfo, type);

		return item;
	}
	
	// アイテム生成のアニメーションを再生
	private void PlayItemTween(UI_FriendListItem item, int delayIndex)
	{
		float time = 0.5f;
		// Rows slide in from 800 units to the right over 0.5 s, each starting 0.05 s after the one
		// above, so row 9 starts at 0.45 s.
		float delay = 0.05f * delayIndex;
		Vector3 offsetPosition = item.transform.localPosition + Vector3.right * 800;
		iTween.MoveFrom (item.gameObject, iTween.Hash("position", offsetPosition, "time", time, "delay", delay, "islocal", true));
	}

	private IEnumerator WatchScrollPosition()
	{
		while (true) {
			// まだ作成されていないページがスクロールされてくればデータの取得を開始する
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			float panelHeight = m_PanelFriendList.GetViewSize().y;
			float scrollY = this.transform.localPosition.y;
			// Bottom edge of the visible area in this list's local space: with panel height 800
			// and the list scrolled to y = 800, viewportY = −800 − 400 = −1200.
			float viewportY = -scrollY - panelHeight / 2;
			
			// データをロードする
			Vector3 bottomItemPosition = m_ItemPosOffset + m_ItemPosMargin * m_ItemList.Count;
			// Loading starts once the view's bottom comes within 130 units of the slot after the
			// last row: with 10 rows and offset 320 that slot is at −1280, so a viewportY of −1200
			// requests page 1, provided no request for it is pending and fewer than m_PageNumMax
			// pages are loaded.
			int loadedPageCount = m_FriendInfoLists.Count;
			
			// 一定スペースに項目が近づいて
			// 読み込んでるページ以下に行くときに
			// データをロードする
			// ただし、データが最終ページまで読み込まれていない場合はロードしない
			if (viewportY < (bottomItemPosition.y + 130) &&
			    m_LoadingPageIndex < loadedPageCount &&
			    loadedPageCount < m_PageNumMax) {

				// ページ読み込み中
				m_LoadingPageIndex = loadedPageCount;
				
				// The owner must call AddListItems with this page number; until it does,
				// m_LoadingPageIndex equals the page count and blocks repeats.
				if (m_RequestNextPageItems != null) {
					m_RequestNextPageItems(this, m_LoadingPageIndex);
				}
			}
			
			// リストの描画範囲外の項目は削除する
			float topLimitY = viewportY + panelHeight + 2000;
			float bottomLimitY = viewportY - 2000;
			
			// The three loops below share i and walk the slots once from top to bottom: above the
			// upper limit, inside the limits, then below the lower limit.
			int i = 0;
			
			// 項目がなくなるまでループ
			for (; i < m_ItemList.Count; ++i)
			{
				Vector3 itemPosition = m_ItemPosOffset + m_ItemPosMargin * i;
				// Slots run downward, so once one is at or below topLimitY all later ones are too
				// and the first loop can stop.
				if (itemPosition.y <= topLimitY)
				{
					break;
				}
				
				if (m_ItemList[i] != null) {
					GameObject.Destroy(m_ItemList[i].gameObject);
					// The slot is nulled but kept, so later indices and positions stay unchanged.
					m_ItemList[i] = null;
				}
			}
			
			// 項目がなくなるまでループ
			for (; i < m_ItemList.Count; ++i)
			{
				Vector3 itemPosition = m_ItemPosOffset + m_ItemPosMargin * i;
				if (itemPosition.y <= bottomLimitY)
				{
					break;
				}
				
				// 項目が空いていて、内容があれば項目を作る
				if (m_ItemList[i] == null) {
					// A rebuilt row finds its data by page and position in the page, e.g. slot 13
					// → page 1, row 3; slots with no data stay null, and rebuilt rows get no
					// slide-in tween.
					int listIndex = i / m_PageItemNumMax;
					int infoIndex = i % m_PageItemNumMax;
					if (listIndex < m_FriendInfoLists.Count && infoIndex < m_FriendInfoLists[listIndex].Count) {
						FriendInfo friendInfo = m_FriendInfoLists[listIndex][infoIndex];
						UI_FriendListItem friendListItem = CreateItem(friendInfo);
						friendListItem.gameObject.transform.parent = this.transform;
						friendListItem.gameObject.transform.localPosition = m_ItemPosOffset + m_ItemPosMargin * i;
						friendListItem.gameObject.transform.localScale = Vector3.one;
						m_ItemList[i] = friendListItem;
					}
				}
			}
			
			// もう見えない項目
			for (; i < m_ItemList.Count; ++i)
			{
				if (m_ItemList[i] != null) {
					GameObject.Destroy(m_ItemList[i].gameObject);
					m_ItemList[i] = null;
				}
			}
		}
	}
	
	/// <summary>
	/// UIの見た目を更新する
	/// </summary>
	public void UpdateAllItems()
	{
		foreach (UI_FriendListItem item in m_ItemList) {
			// Culled slots are null and are skipped.
			if (item != null) {
				item.UpdateView();
			}
		}
	}
	
	// フォローを実行する
	public void ExecFollow(UI_FriendListItem item)
	{
		// Stays on until the request succeeds or the limit dialog closes; on other errors it stays
		// on through the retry or the scene change.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		FriendFollowSendParam param = new FriendFollowSendParam();
		param.friendUserId = item.m_FriendInfo.userInfo.id;
		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(
			FriendFollowModel.URL, param, (FriendFollowModel ret) => {
				switch (ret.Error) {
				case Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					item.m_FriendInfo.following = true;
					item.UpdateView();
					if (m_FollowSuccess != null) {
						m_FollowSuccess();
					}
					break;
				case Error.ERR_FRIEND_FOLLOW_MAX:
				case Error.ERR_FRIEND_FOLLOWER_MAX:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (res) => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// Re-enables the row's button, which OnButton disabled when it was
						// pressed.
						item.m_Button.isEnabled = true;
					});
					break;
				default:
					// Yes sends the same request again through a recursive call; No leaves for the
					// Fatal out-game scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
						if (sel == Dialog.Result.Yes) {
							// 再送
							ExecFollow(item);
						}
						else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}, string.Empty);		
	}
	
	// アンフォローを実行する
	public void ExecUnfollow(UI_FriendListItem item)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		FriendUnfollowSendParam param = new FriendUnfollowSendParam();
		param.friendUserId = item.m_FriendInfo.userInfo.id;
		Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendUnfollowModel>(
			FriendUnfollowModel.URL, param, (FriendUnfollowModel ret) => {
				switch (ret.Error) {
				case Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					// The row's FriendInfo is changed in place so UpdateView redraws from the new
					// flag.
					item.m_FriendInfo.following = false;
					item.UpdateView();
					if (m_UnfollowSuccess != null) {
						m_UnfollowSuccess();
					}
					break;
				case Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
						if (sel == Dialog.Result.Yes) {
							// 再送
							ExecUnfollow(item);
						}
						else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}, string.Empty);		
	}

	private void MoveItween(GameObject obj, int num)
	{
		// Moves the object to x 0 and y = num × −200 after num × 0.05 s: num 3 gives y −600 and a
		// 0.15 s delay.
		iTween.MoveTo(obj, iTween.Hash("x", 0, "y", num*-200, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad, "delay", num*0.05f));
	}

	private void ButtonSetup(GameObject button, GameObject callBackObjSet)
	{
		// GetComponentInChildren returns the first UIButtonMessage on the object or its children,
		// so both lines set the same component to send "OnClick" to callBackObjSet.
		button.GetComponentInChildren<UIButtonMessage>().target = callBackObjSet;
		button.GetComponentInChildren<UIButtonMessage>().functionName = "OnClick";
	}
}
