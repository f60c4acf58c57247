/*
 * The friend screen (OutGameManager.Scene.Friend, prefab UI/Prefabs/UI_Friend): the numbers of
 * follows and followers (friend/top); one list at a time (UI_FriendList, fetched a page at a time)
 * of the players followed, the followers or the mutual follows to message; a friend's detail with
 * follow and unfollow; the messages with a mutual follow (UI_FriendMessageList).
 */
using UnityEngine;
using System;
using App.Network;

/// <summary>
/// Keeps at most one UI_FriendList and one UI_FriendMessageList under m_ListParent, each destroyed
/// before a new one is made; the detail group is hidden whenever the list is closed.
/// </summary>
public class UI_Friend : UIController
{
	[SerializeField] private UILabel	m_LabelFollowNum;		// フォロー数
	[SerializeField] private UILabel	m_LabelFollowerNum;		// フォロワー数
	[SerializeField] private GameObject	m_ListParent;			// リストの親
	[SerializeField] private GameObject	m_GroupDetail;			// フレンド詳細
	[SerializeField] private UILabel	m_LabelDetailName;		// 名前
	[SerializeField] private UILabel	m_LabelDetailRank;		// ランク
	[SerializeField] private UILabel	m_LabelDetailComment;	// ひとこと
	[SerializeField] private UIButton	m_ButtonFollow;			// フォローする
	[SerializeField] private UIButton	m_ButtonUnfollow;		// フォローをやめる

	/// <summary>
	/// Kept so that OnChangeFollow and Back reload the same kind of list; it changes as soon as
	/// OpenList is called, before the page arrives.
	/// </summary>
	private UI_FriendList.DispType	m_DispType = UI_FriendList.DispType.FOLLOW;	// 表示中のリスト
	private UI_FriendList			m_FriendList;
	private UI_FriendMessageList	m_MessageList;
	/// <summary>
	/// Null while no detail is shown; the Follow and Unfollow buttons act only when it is set.
	/// </summary>
	private FriendInfo				m_DetailInfo;			// 詳細を表示中のフレンド

	/// <summary>
	/// onComplete(true) is called at once, so the counts and the first page fill in later, when
	/// their requests answer.
	/// </summary>
	public override void Open(Action<bool> onComplete)
	{
		CloseDetail();
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

		RequestTop();
		OpenList(UI_FriendList.DispType.FOLLOW);

		if (onComplete != null)
		{
			onComplete(true);
		}
	}

	public override void Close()
	{
		CloseMessage();
		CloseList();
	}

	// フォロー数・フォロワー数を取得する
	private void RequestTop()
	{
		// On any error the retry dialog resends the same request, or leaves for the fatal scene.
		Singleton<NetworkManager>.I.Request<FriendTopSendParam, FriendTopModel>(
			FriendTopModel.URL, new FriendTopSendParam(), (FriendTopModel ret) => {
				switch (ret.Error) {
				case Error.None:
					m_LabelFollowNum.text = string.Format("{0}/{1}", ret.result.followNum, ret.result.followMaxNum);
					m_LabelFollowerNum.text = string.Format("{0}/{1}", ret.result.followerNum, ret.result.followerMaxNum);
					break;
				default:
					OpenRetryDialog(ret.Error, RequestTop);
					break;
				}
			}, string.Empty);
	}

	// フレンドリストの1ページを取得する
	private void RequestFriendList(UI_FriendList.DispType dispType, int page, Action<FriendModel> onSuccess)
	{
		// FOLLOW, and any value the switch does not name, uses the follow path.
		string path = FriendModel.RequestFriendList.followPath;
		switch (dispType) {
		case UI_FriendList.DispType.FOLLOWER:	path = FriendModel.RequestFriendList.followerPath; break;
		case UI_FriendList.DispType.MESSAGE:	path = FriendModel.RequestFriendList.messagePath; break;
		}

		FriendModel.RequestFriendList param = new FriendModel.RequestFriendList();
		param.page = page;
		Singleton<NetworkManager>.I.Request<FriendModel.RequestFriendList, FriendModel>(
			path, param, (FriendModel ret) => {
				switch (ret.Error) {
				case Error.None:
					onSuccess(ret);
					break;
				default:
					// A retry resends the same page with the same callback, so the caller still
					// gets the page it asked for.
					OpenRetryDialog(ret.Error, () => RequestFriendList(dispType, page, onSuccess));
					break;
				}
			}, string.Empty);
	}

	// リストを開く
	private void OpenList(UI_FriendList.DispType dispType)
	{
		m_DispType = dispType;
		// Page 0 is fetched first; the old list and any message list stay up until it arrives,
		// then both are destroyed and a new list is built from that page.
		RequestFriendList(dispType, 0, (FriendModel ret) => {
			CloseMessage();
			CloseList();

			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_FriendList")) as GameObject;
			obj.transform.parent = m_ListParent.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			m_FriendList = obj.GetComponent<UI_FriendList>();
			// Further pages use the list's own m_DispType; if the list was destroyed while the
			// request was out, Unity's null check on the destroyed component drops the page.
			m_FriendList.m_RequestNextPageItems = (list, page) => {
				RequestFriendList(list.m_DispType, page, (FriendModel next) => {
					if (list != null) {
						list.AddListItems(next, page);
					}
				});
			};
			m_FriendList.m_OpenFriendDetailDialog = OpenDetail;
			m_FriendList.m_OpenMessageDetailPage = OpenMessage;
			// Both follow and unfollow refresh the counts and reload the shown list.
			m_FriendList.m_FollowSuccess = OnChangeFollow;
			m_FriendList.m_UnfollowSuccess = OnChangeFollow;
			m_FriendList.CreateFriendList(ret, dispType);
		});
	}

	private void CloseList()
	{
		CloseDetail();
		if (m_FriendList != null) {
			Destroy(m_FriendList.gameObject);
			m_FriendList = null;
		}
	}

	// フレンド詳細を開く
	private void OpenDetail(FriendInfo friendInfo)
	{
		m_DetailInfo = friendInfo;
		m_GroupDetail.SetActive(true);
		m_LabelDetailName.text = friendInfo.userInfo.name;
		m_LabelDetailRank.text = friendInfo.userStatus.level.ToString();
		m_LabelDetailComment.text = friendInfo.userInfo.comment;
		// Only one of the two buttons shows, chosen by whether the friend is already followed.
		m_ButtonFollow.gameObject.SetActive(!friendInfo.following);
		m_ButtonUnfollow.gameObject.SetActive(friendInfo.following);
	}

	private void CloseDetail()
	{
		m_DetailInfo = null;
		m_GroupDetail.SetActive(false);
		m_ButtonFollow.gameObject.SetActive(false);
		m_ButtonUnfollow.gameObject.SetActive(false);
	}

	// フォロー・アンフォローしたら数とリストを更新する
	private void OnChangeFollow()
	{
		// The list is rebuilt from page 0, so any pages loaded past the first are dropped.
		RequestTop();
		OpenList(m_DispType);
	}

	// 詳細を表示中のフレンドのリスト項目
	private UI_FriendListItem DetailItem()
	{
		// Returns null when no row holds a FriendInfo equal (==) to the one in the detail.
		return m_FriendList.m_ItemList.Find(item => item != null && item.m_FriendInfo == m_DetailInfo);
	}

	// メッセージ詳細ページを開く(isOpen: ページを開く、でなければ続きのページを加える)
	private void OpenMessage(FriendInfo friendInfo, int page, bool isOpen)
	{
		MessageSendParam param = new MessageSendParam();
		param.friendUserId = friendInfo.userInfo.id;
		param.page = page;
		Singleton<NetworkManager>.I.Request<MessageSendParam, MessageModel>(
			MessageModel.URL, param, (MessageModel ret) => {
				switch (ret.Error) {
				case Error.None:
					// With isOpen the page replaces any message list and hides the friend list;
					// otherwise it is appended, and dropped if the message list has been closed
					// meanwhile.
					if (isOpen) {
						CloseMessage();
						GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_FriendMessageList")) as GameObject;
						obj.transform.parent = m_ListParent.transform;
						obj.transform.localPosition = Vector3.zero;
						obj.transform.localScale = Vector3.one;
						m_MessageList = obj.GetComponent<UI_FriendMessageList>();
						// Later pages come back through OpenMessage with isOpen false.
						m_MessageList.m_RequestNextPageItems = (list, nextPage) => OpenMessage(list.m_FriendInfo, nextPage, false);
						m_FriendList.gameObject.SetActive(false);
						m_MessageList.CreateItemList(ret, friendInfo, page);
					}
					else if (m_MessageList != null) {
						m_MessageList.AddListItems(ret, page);
					}
					break;
				default:
					OpenRetryDialog(ret.Error, () => OpenMessage(friendInfo, page, isOpen));
					break;
				}
			}, string.Empty);
	}

	private void CloseMessage()
	{
		if (m_MessageList != null) {
			Destroy(m_MessageList.gameObject);
			m_MessageList = null;
		}
	}

	// 通信エラー: 再送するか、しなければ終了
	private void OpenRetryDialog(Error error, Action retry)
	{
		// Yes reruns the given request; any other answer leaves for the fatal scene.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, error, (sel) => {
			if (sel == Dialog.Result.Yes) {
				retry();
			}
			else {
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		});
	}

	private void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by their GameObject names, which must match these strings.
		switch (buttonObj.name) {
		case "Button Follow List":
			OpenList(UI_FriendList.DispType.FOLLOW);
			break;
		case "Button Follower List":
			OpenList(UI_FriendList.DispType.FOLLOWER);
			break;
		case "Button Message List":
			OpenList(UI_FriendList.DispType.MESSAGE);
			break;
		case "Button Follow":
			if (m_DetailInfo != null) {
				m_FriendList.ExecFollow(DetailItem());
			}
			break;
		case "Button Unfollow":
			if (m_DetailInfo != null) {
				m_FriendList.ExecUnfollow(DetailItem());
			}
			break;
		case "Button Back":
			// Back from the messages reloads the current list from page 0, which destroys the
			// message list when it arrives; otherwise it only closes the detail.
			if (m_MessageList != null) {
				OpenList(m_DispType);
			}
			else {
				CloseDetail();
			}
			break;
		}
	}
}
