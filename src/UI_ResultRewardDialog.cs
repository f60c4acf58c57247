/*
 * Turns a quest result into a flat list of reward entries and shows them in pages of up to four
 * rows that slide in from the right. Open builds the list and starts OpenAnimation. Each OK press
 * through OnButton either shows the next page or closes. m_ListItemDataList and
 * m_CurrentListItemIndex are shared paging state that only Open resets. The close callback is
 * stored once, and OnCloseComplete consumes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_ResultRewardDialog : MonoBehaviour
{
	[SerializeField] UISprite m_SpriteBG;
	[SerializeField] UIButton m_ButtonOK;
	/// <summary>
	/// The OK button's container object. It is shown, positioned and scaled by the slide
	/// coroutines, while m_ButtonOK only has its input switched on and off.
	/// </summary>
	[SerializeField] GameObject m_ButtonObject;

	/// <summary>
	/// One row to display: the icon to draw and the banner message that names which reward category
	/// the icon came from.
	/// </summary>
	public class ListItemData
	{
		public UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
		public string message = string.Empty;
	}

	/// <summary>
	/// Page size, used by OpenAnimation. SlideInItems spaces rows 190 apart around a layout made
	/// for four rows.
	/// </summary>
	int m_ListItemMax = 4;
	List<UI_ResultRewardListItem> m_RewardListItemList = new List<UI_ResultRewardListItem>();
	List<ListItemData> m_ListItemDataList = new List<ListItemData>();
	/// <summary>
	/// Index of the next entry not yet shown. When it equals the list count, the last page is on
	/// screen and OK closes the dialog.
	/// </summary>
	int m_CurrentListItemIndex = 0;

	/// <summary>
	/// 閉じた時のハンドラ
	/// </summary>
	public System.Action m_CloseHandle = null;

	//-----------------------------------------------------------------------------
	// MonoBehaviour functions

	void Awake() {
	}

	//-----------------------------------------------------------------------------
	// 表示初期化まわり

	/// <summary>
	/// UIの初期化
	/// </summary>
	public void Init()
	{
		// Starts hidden. Open activates the object only when there is at least one reward.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 有効な状態か取得
	/// - 自身のGameObjectがactiveかで判断
	/// </summary>
	public bool IsEnable()
	{
		// Uses activeInHierarchy, so this is also false when a parent object is inactive.
		return gameObject.activeInHierarchy;
	}
		
	/// <summary>
	/// UIを開く
	/// </summary>
	/// <param name="onClose">Callback on close.</param>
	public void Open(QuestCompleteModel.ResultReward rewards, System.Action onOpenStart, System.Action onClose) 
	{
		// Resets paging state so a reused dialog starts from the first entry. Old row objects are
		// dropped from the list, not destroyed here.
		m_CloseHandle = onClose;

		m_ListItemDataList.Clear();
		m_RewardListItemList.Clear();
		m_CurrentListItemIndex = 0;
	
		//サブ進捗報酬バナー
		if (rewards.subMissionRewards.IsValid && rewards.subMissionRewards.IsSubMissionClear) //達成時のみ演出
		{
			string message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.REWARD_MISSION);
			List<QuestCompleteModel.SubMissionReward.ClearIds.Info> allClearIds = new List<QuestCompleteModel.SubMissionReward.ClearIds.Info> ()
			{
				rewards.subMissionRewards.clearIds.idx1,
				rewards.subMissionRewards.clearIds.idx2,
				rewards.subMissionRewards.clearIds.idx3,
			};
			//報酬のタイプに関係なくmstMission情報がかぶっていたら重複をはじく
			List<QuestCompleteModel.SubMissionReward.ClearIds.Info> clearIds = new List<QuestCompleteModel.SubMissionReward.ClearIds.Info> ();
			// Skips entries that are not valid or were already received. It also skips one whose
			// rewardType and rewardId match an entry already kept. For example, if idx1 and idx2
			// both give type 3 and id 7, only idx1 gets a row.
			foreach (var item in allClearIds) {
				if (!item.IsValid) {
					continue;
				}
				//すでにもらった報酬はスキップ
				if (item.beforeStatus == QuestMissionData.MISSION_STATUS.SUBMISSION_STATUS_GETTED) {
					continue;
				}
				//すでに確認しているmstMissionの報酬だった
				bool foundItem = false;
				foreach (var item2 in clearIds) {
					if (item2.rewardType == item.rewardType && item2.rewardId == item.rewardId){
						Debug.Log ("found item:" + item.id);
						Debug.Log ("found item:" + item.RewardType);
						foundItem = true;
						break;
					}
				}
				if (foundItem) {
					continue;
				}
				Debug.Log ("add item:" + item.id);
				Debug.Log ("add item:" + item.RewardType);
				clearIds.Add (item);
				addListItemData (item, message);
			}
		}
		//サブ進捗報酬バナー(サブ進捗全クリア報酬演出)
		if (rewards.subMissionRewards.IsValid && rewards.subMissionRewards.IsSubMissionComplete) //全クリア達成時のみ演出
		{
			string message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.REWARD_ALL_MISSION);
			// The all-clear reward (idx4) is added without the validity, status or duplicate
			// checks used for idx1 to idx3.
			addListItemData(rewards.subMissionRewards.clearIds.idx4, message);
		}
		//初回クリア報酬バナー
		if (rewards.questRewards.IsValid) {
			string message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.REWARD_FIRST_QUEST);
			addListItemData (rewards.questRewards, message);
		}
		//初回エリア到達報酬バナー
		if (rewards.areaRewards.IsValid) {
			string message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.REWARD_AREA);
			addListItemData (rewards.areaRewards, message);
		}
		//初回クエスト達成報酬エリア ※対人
		if (rewards.firstMatchingRewards.IsValid) {
			string message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.REWARD_FIRST_MATCHING);
			addListItemData (rewards.firstMatchingRewards, message);
		}
		//報酬が一つもなかった
		if (m_ListItemDataList.Count == 0) {
			//報酬画面かかない
			if (m_CloseHandle != null) {
				m_CloseHandle ();
			}
			return;
		}
				
		if(onOpenStart != null) 
			onOpenStart();

		gameObject.SetActive(true);
		// Hides the button so the first page's SlideInItems can pop it in with a scale animation.
		m_ButtonObject.SetActive(false);
		StartCoroutine(OpenAnimation());
	}

	void addListItemData(QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo, string message)
	{
		ListItemData item = new ListItemData();
		item.iconInfo = UI_PresentIcon.ToIconInfo(rewardInfo);
		item.message = message;
		m_ListItemDataList.Add(item);
	}

	/// <summary>
	/// Makes one row per card and one per weapon. It adds a single gold row and a single crystal
	/// row only for positive amounts, and every row gets the same message. For example, 2 cards, no
	/// weapons and money 500 give 3 rows.
	/// </summary>
	void addListItemData(QuestCompleteModel.RewardInfo rewardInfo, string message)
	{
		foreach (var cardData in rewardInfo.getCards) {
			ListItemData item = new ListItemData();
			item.iconInfo = UI_PresentIcon.ToIconInfo (cardData);
			item.message = message;
			m_ListItemDataList.Add (item);
		}

		foreach (var weaponData in rewardInfo.getWeapons) {
			ListItemData item = new ListItemData();
			item.iconInfo = UI_PresentIcon.ToIconInfo (weaponData);
			item.message = message;
			m_ListItemDataList.Add (item);
		}

		if (rewardInfo.getMoney > 0) {
			ListItemData item = new ListItemData();
			item.iconInfo = UI_PresentIcon.CreateGoldIconInfo ();
			item.message = message;
			m_ListItemDataList.Add(item);
		}

		if (rewardInfo.getCrystal > 0) {
			ListItemData item = new ListItemData();
			item.iconInfo = UI_PresentIcon.CreateCrystalIconInfo ();
			item.message = message;
			m_ListItemDataList.Add(item);
		}
	}

	//-----------------------------------------------------------------------------
	// 表示アニメーションコントロール

	/// <summary>
	/// 表示用コルーチン
	/// </summary>
	IEnumerator OpenAnimation() 
	{
 		// Takes up to m_ListItemMax entries starting at the current index. Each new row is created
 		// 800 units to the right, so it starts off screen before its tween.
 		int count = 0;
		List<UI_ResultRewardListItem> oldItemList = m_RewardListItemList;
		m_RewardListItemList = new List<UI_ResultRewardListItem>();

		while(m_CurrentListItemIndex < m_ListItemDataList.Count && count < m_ListItemMax)
		{
			ListItemData listItemData = m_ListItemDataList[m_CurrentListItemIndex];
			GameObject itemObject = Instantiate(Resources.Load("UI/Prefabs/UI_ResultRewardListItem")) as GameObject;
			itemObject.transform.parent = transform;
			itemObject.transform.localPosition = Vector3.right * 800.0f;
			itemObject.transform.localScale = Vector3.one;

			UI_ResultRewardListItem item = itemObject.GetComponent<UI_ResultRewardListItem>();
			item.SetItem(listItemData);

			m_RewardListItemList.Add(item);
			m_CurrentListItemIndex++;
			count++;
		}
		//既にリストにあったものを退避(reward を 4 件一緒に表示するので)
		StartCoroutine(SlideOutItems(oldItemList, false, () => destroyItems(oldItemList)));
		//少し待ってから新しいものをMove
		yield return new WaitForSeconds(oldItemList.Count > 0 ? 0.5f : 0f);
		//新しいものを表示させる
		yield return StartCoroutine(SlideInItems(m_RewardListItemList, oldItemList.Count == 0));

	}

	/// <summary>
	/// スライドしながら入場
	/// - アニメーション完了待ち用
	/// </summary>
	IEnumerator SlideInItems(List<UI_ResultRewardListItem> items, bool buttonAnim = true, System.Action onComplete = null) 
	{
		// Blocks OK input until every row tween has reported completion, so a page cannot be
		// advanced mid-animation.
		m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = false;

		Vector3 listItemYMargin = Vector3.up * 190.0f;
		// Rows are laid out from the top. With a margin of 190, the top row is at 285, and rows 0
		// to 3 sit at 285, 95, -95 and -285. Each row tweens in from 800 to the right, starting
		// 0.125 seconds after the one above.
		Vector3 listItemYTop = listItemYMargin * 3.0f * 0.5f;
		float moveTime = 0.25f;
		float delayTime = 0.125f;
		int i = 0;
		int count = 0;
		foreach (UI_ResultRewardListItem item in items)
		{
			item.transform.localPosition = listItemYTop - listItemYMargin * i;
			var pos = item.transform.localPosition + Vector3.right * 800.0f;
			iTween.MoveFrom(item.gameObject, iTween.Hash("position", pos,
				"time", moveTime,
				"delay", delayTime * i,
				"islocal", true,
		        "easetype", iTween.EaseType.easeInBack,
		        "oncomplete", new System.Action(()=>count--)));
			// count goes up once per tween, and the tween's oncomplete brings it back down. The
			// loop below waits until every row has arrived.
			i++;
			count++;
		}
		if (buttonAnim)
		{
			m_ButtonObject.SetActive(true);
			// Puts the button 150 below the last row. With four rows it sits at -435, and with one
			// row at 135. Its pop-in delay follows the last row's.
			m_ButtonObject.transform.localPosition = listItemYTop - listItemYMargin * (i-1) - Vector3.up * 150.0f;
			iTween.ScaleFrom(m_ButtonObject.gameObject, iTween.Hash("scale", Vector3.zero, 
				"time", 0.25f,
				"delay", delayTime * i,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine));
		}

		while (count > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// Re-enables OK and plays the item jingle once per page, after all rows have landed.
		m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = true;

		//アイテムゲットのSE
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
		
		if (onComplete != null)
			onComplete ();
	}

	/// <summary>
	/// スライドしながら退場
	/// - アニメーション完了待ち用
	/// </summary>
	IEnumerator SlideOutItems(List<UI_ResultRewardListItem> items, bool buttonAnim = true, System.Action onComplete = null) 
	{
		int i = 0;
		int count = 0;
		float moveTime = 0.25f;
		float delayTime = 0.125f;
		foreach (UI_ResultRewardListItem item in items)
		{
			// Each row moves 800 units left from where it stands now, with the same staggered
			// timing as the slide-in.
			var pos = item.transform.localPosition + Vector3.left * 800.0f;
			iTween.MoveTo(item.gameObject, iTween.Hash("position", pos,
				"time", moveTime,
				"delay", delayTime * i,
				"islocal", true,
				"easetype", iTween.EaseType.easeInBack,
				"oncomplete", new System.Action(()=>count--)));
			i++;
			count++;
		}
		if (buttonAnim)
		{
			m_ButtonObject.SetActive(true);
			// When buttonAnim is true, the button shrinks to zero scale. This happens on close,
			// and not on page changes.
			iTween.ScaleTo(m_ButtonObject.gameObject, iTween.Hash("scale", Vector3.zero, 
				"time", 0.25f,
				"delay", delayTime * i,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine));
		}
		while (count > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		if (onComplete != null)
			onComplete ();
	}
	//-----------------------------------------------------------------------------
	// 操作

	/// <summary>
	/// 報酬ウインドウを閉じる操作受付
	/// </summary>
	public void Close()
	{
		m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = false;
		// Starts the slide-out but does not wait for it. OnCloseComplete below runs the close
		// callback in the same call, while the rows are still moving.
		List<UI_ResultRewardListItem> closingItems = m_RewardListItemList;
		StartCoroutine(SlideOutItems(closingItems, true, () => destroyItems(closingItems)));
		m_RewardListItemList = new List<UI_ResultRewardListItem>();

		OnCloseComplete();
	}

	/// <summary>
	/// Destroys the row objects once they have slid off screen.
	/// </summary>
	void destroyItems(List<UI_ResultRewardListItem> items)
	{
		foreach (UI_ResultRewardListItem item in items)
		{
			if (item != null)
				Destroy(item.gameObject);
		}
	}

	/// <summary>
	/// 報酬ウインドウを閉じた時の処理
	/// </summary>
	public void OnCloseComplete()
	{
		if(m_CloseHandle != null)
		{
			// Clears the stored handler before invoking it, so a second Close or OnCloseComplete
			// does nothing. This also leaves in place any new handler that the callback itself
			// sets by calling Open again.
			System.Action closeHandle = m_CloseHandle;
			m_CloseHandle = null;
			closeHandle();
		}
	}
	
	//-----------------------------------------------------------------------------
	// コールバック

	/// <summary>
	/// ボタンコールバック
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		// Picks the action by the pressed object's name. Names other than "Button OK" are ignored.
		switch (buttonObj.name)
		{
		case "Button OK":
			// Entries remain, so OK shows the next page. Otherwise the last page is already
			// visible and OK closes the dialog.
			if (m_CurrentListItemIndex < m_ListItemDataList.Count) {
				StartCoroutine (OpenAnimation ());
			} else {
				Close ();
			}
			break;
		}
	}

	//-----------------------------------------------------------------------------

}
