/*
 * Shows the message thread with a friend as a list stacked upward, loading it a page at a time and
 * keeping only the items near the view alive. CreateItemList loads the first page and starts
 * WatchScrollPosition, and AddListItems appends later pages. m_LayoutPositions and m_ItemList
 * share indices, one slot per message. m_MessageInfoLists keeps each page's data so that a
 * destroyed slot can be rebuilt. The watcher asks m_RequestNextPageItems for the next page when
 * the view nears the top, and it destroys or re-creates items by their distance from the view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_FriendMessageList : MonoBehaviour {
	[SerializeField] GameObject m_ItemPrefab;
	[SerializeField] GameObject m_FriendItemPrefab;
	[SerializeField] UIPanel m_PanelFriendMessageList;

	public FriendInfo m_FriendInfo;
	public int m_Page;
	public int m_PageNumMax;

	public Action<UI_FriendMessageList, int> m_RequestNextPageItems;

	public List<UI_FriendMessageListItem> m_ItemList = new List<UI_FriendMessageListItem>();
	public List<List<MessageInfo>> m_MessageInfoLists = new List<List<MessageInfo>>();
	public List<Vector3> m_LayoutPositions = new List<Vector3>();

	public int m_PageItemNumMax = 10;
	/// <summary>
	/// Base y for the first item, set to half the view height plus 60 below the list origin; with
	/// an 800-high view that is -460.
	/// </summary>
	Vector3 m_ItemPosOffset = Vector3.zero;

	int m_LoadingPageIndex = -1;

	public void CreateItemList(MessageModel messageModel, FriendInfo friendInfo, int page) {
		StartCoroutine(CreateItemListImpl(messageModel, friendInfo, page));
	}
	IEnumerator CreateItemListImpl(MessageModel messageModel, FriendInfo friendInfo, int page) {
		m_FriendInfo = friendInfo;
		m_Page = page;
		m_PageNumMax = messageModel.result.pageNumMax;

		// 1行分の高さ
		m_ItemPosOffset = Vector3.down*m_PanelFriendMessageList.GetViewSize().y/2 + Vector3.down*60;

		List<MessageInfo> messageInfoList = messageModel.result.messageInfoList;
		List<UI_FriendMessageListItem> newItems = new List<UI_FriendMessageListItem>();
		for (int i = 0; i < messageInfoList.Count; i++) {
			MessageInfo messageInfo = messageInfoList[i];
			UI_FriendMessageListItem item = CreateItem(messageInfo);
			item.transform.parent = this.transform;
			// New items are parked far to the right and are measured only after a frame has
			// passed, then laid out.
			item.transform.localPosition = Vector3.right*5000;
			item.transform.localScale = Vector3.one;
			newItems.Add(item);
		}

		yield return new WaitForEndOfFrame();

		// Positions are added before the items, so ResetLayout always has a position for every
		// slot.
		AddCalculatedLayout(newItems);
		for (int i = 0; i < newItems.Count; i++) {
			m_ItemList.Add(newItems[i]);
		}
		ResetLayout();

		for (int i = 0; i < newItems.Count; i++) {
			newItems[i].OpenTween(i);
		}

		m_MessageInfoLists.Add(messageInfoList);

		StartCoroutine(WatchScrollPosition());
	}

	public void AddListItems(MessageModel messageModel, int page) {
		// Only the page right after the loaded ones is accepted, so with two pages loaded only
		// page 2 is added; repeated and out-of-order pages are dropped.
		if(page != m_MessageInfoLists.Count)		return;

		StartCoroutine(AddListItemsImpl(messageModel, page));
		return;
	}
	IEnumerator AddListItemsImpl(MessageModel messageModel, int page) {
		List<MessageInfo> messageInfoList = messageModel.result.messageInfoList;
		List<UI_FriendMessageListItem> newItems = new List<UI_FriendMessageListItem>();
		for (int i = 0; i < messageInfoList.Count; i++) {
			MessageInfo messgeInfo = messageInfoList[i];
			UI_FriendMessageListItem item = CreateItem(messgeInfo);
			item.transform.parent = this.transform;
			item.transform.localPosition = Vector3.right*5000;
			item.transform.localScale = Vector3.one;
			newItems.Add(item);
		}

		yield return new WaitForEndOfFrame();

		AddCalculatedLayout(newItems);
		for (int i = 0; i < newItems.Count; i++) {
			m_ItemList.Add(newItems[i]);
		}
		ResetLayout();

		for (int i = 0; i < newItems.Count; i++) {
			newItems[i].OpenTween(i);
		}

		m_MessageInfoLists.Add(messageInfoList);
	}

	UI_FriendMessageListItem CreateItem(MessageInfo messageInfo) {
		GameObject currentPrefab;
		UnitModel.Param iconParam;
		// Messages from the friend use the friend prefab and the friend's unit icon, and all
		// others use the player's prefab and current deck leader.
		if(messageInfo.userId == m_FriendInfo.userInfo.id) {
			currentPrefab = m_FriendItemPrefab;
			iconParam = m_FriendInfo.Unit;
		}else{
			currentPrefab = m_ItemPrefab;
			iconParam = GlobalDataManager.I.m_Player.CurrentDeck.HandLeaderUnit;
		}

		GameObject obj = (GameObject)Instantiate(currentPrefab);
		UI_FriendMessageListItem messageListItem = obj.GetComponent<UI_FriendMessageListItem>();
		messageListItem.CreateItem(messageInfo, iconParam);

		return messageListItem;
	}

	void AddCalculatedLayout(List<UI_FriendMessageListItem> newItems) {
		Vector3 nextPos = m_ItemPosOffset;
		if(m_LayoutPositions.Count > 0) {
			nextPos = m_LayoutPositions[m_LayoutPositions.Count-1];
		}

		foreach (UI_FriendMessageListItem item in newItems) {
			// Each item sits 30 plus its balloon height above the previous one, continuing from
			// the last stored position.
			nextPos += Vector3.up*(30 + item.GetBalloonHeight());
			m_LayoutPositions.Add(nextPos);
		}
	}
	void ResetLayout() {
		for (int i = 0; i < m_ItemList.Count; i++) {
			UI_FriendMessageListItem item = m_ItemList[i];
			if(item == null)		continue;
			item.transform.localPosition = m_LayoutPositions[i];
		}
	}

	IEnumerator WatchScrollPosition() {
		while(true) {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			float panelHeight = m_PanelFriendMessageList.GetViewSize().y;

			float scrollY = transform.localPosition.y;
			if(m_LayoutPositions.Count == 0)	continue;

			// The list moves with scrolling, so this turns its offset into the list-local y of the
			// view's top edge; for example, a scrollY of -200 with a height of 800 gives 600.
			float viewportY = -scrollY + panelHeight / 2;

			// リストの一番上にあるアイテムの位置(まだ読み込んでないアイテムの方が大きくなることがある)
			Vector3 topItemPosition = m_LayoutPositions[m_LayoutPositions.Count-1];

			// 既に読み込んだページ数
			int loadedPageCount = m_MessageInfoLists.Count;

			// Requests a page when the view top is within 130 of the highest item. The
			// m_LoadingPageIndex test blocks a second request until the pending page arrives: with
			// one page loaded, page 1 is asked for once, and m_LoadingPageIndex stays at 1 until
			// the count reaches 2.
			if(viewportY > topItemPosition.y - 130 && m_LoadingPageIndex < loadedPageCount && loadedPageCount < m_PageNumMax) {
				m_LoadingPageIndex = loadedPageCount;

				if(m_RequestNextPageItems != null) {
					m_RequestNextPageItems(this, m_LoadingPageIndex);					
				}
			}

			// Items are kept within 2000 above and 2000 below the visible area.
			float topLimitY = viewportY + 2000;
			float bottomLimitY = viewportY - panelHeight - 2000;

			// 見えなくなったものを削除
			int index = 0;
			// Positions rise with index, so three passes in order cover the slots below the
			// window, inside it and above it.
			while(index < m_ItemList.Count && m_LayoutPositions[index].y < bottomLimitY) {
				// 削除
				if(m_ItemList[index] != null) {
					Destroy(m_ItemList[index].gameObject);
					m_ItemList[index] = null;
				}

				index++;
			}

			// インスタンス化を遅延
			while(index < m_ItemList.Count && m_LayoutPositions[index].y < topLimitY) {
				bool resetFlag = false;
				if(m_ItemList[index] == null) {
					// Maps a slot back to its page and entry, assuming full pages of
					// m_PageItemNumMax; with 10, slot 23 is page 2, entry 3.
					int listIndex = index/m_PageItemNumMax;
					int infoIndex = index%m_PageItemNumMax;
					if(listIndex < m_MessageInfoLists.Count && infoIndex < m_MessageInfoLists[listIndex].Count) {
						MessageInfo messageInfo = m_MessageInfoLists[listIndex][infoIndex];
						UI_FriendMessageListItem messageListItem = CreateItem(messageInfo);
						messageListItem.transform.parent = this.transform;
						messageListItem.transform.localPosition = Vector3.right*5000;
						messageListItem.transform.localScale = Vector3.one;

						m_ItemList[index] = messageListItem;
						resetFlag = true;
					}
				}

				if(resetFlag) {
					ResetLayout();
				}
				index++;
			}

			// 削除
			while(index < m_ItemList.Count) {
				if(m_ItemList[index] != null) {
					Destroy(m_ItemList[index].gameObject);
					m_ItemList[index] = null;
				}
				
				index++;
			}
		}
	}
}
