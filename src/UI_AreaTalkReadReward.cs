/*
 * Shows the reward for a read talk as a one-item panel. SetupReward slides the item in from the
 * right while the OK button grows from nothing, and OK becomes clickable only when the slide ends.
 * Pressing OK slides the item out to the left. The panel then hides itself, copies the present
 * count from the talk data into the player status, refreshes the top menu and runs the close
 * callback.
 */
using UnityEngine;

// イベント:報酬画面
public class UI_AreaTalkReadReward : MonoBehaviour {
	
	// 終了時に実行する関数
	private System.Action onCloseComplete;

	private TalkReadModel.Param talkReadParam;

	#region SerializeField

	[SerializeField] private UISprite bg;
	[SerializeField] private UI_ResultRewardListItem listItem;
	[SerializeField] private UISprite okButton;

	#endregion

	// 報酬表示
	public void SetupReward(TalkReadModel.Param talkReadParam, System.Action onComplete)
	{
		gameObject.SetActive(true);
		onCloseComplete = onComplete;
		this.talkReadParam = talkReadParam;

		UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
		data.iconInfo = new UI_PresentIcon.IconInfo();
		// The reward type number is cast directly to the icon type, so both enums must use the
		// same values.
		data.iconInfo.type = (UI_PresentIcon.IconInfo.Type)talkReadParam.reward.rewardType;
		data.iconInfo.id = talkReadParam.reward.rewardId;
		data.message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_TALK_READ);
	
		listItem.transform.localPosition = Vector3.right * 800.0f;
		listItem.transform.localScale = Vector3.one;
		listItem.SetItem(data);
		
		// oncompletetarget sends the completion message to this panel, which holds the handler,
		// rather than to the list item being moved.
		iTween.MoveTo(listItem.gameObject, iTween.Hash (
			"position",			Vector3.zero,
			"islocal",			true,
			"time",				0.5f,
			"oncomplete",		"OnCompleteTalkReadResultEntry",
			"oncompletetarget",	gameObject
		));

		okButton.GetComponent<UIButtonMessage>().enabled = false;
		okButton.transform.localScale = Vector3.zero;

		iTween.ScaleTo(okButton.gameObject, iTween.Hash(
			"scale",			Vector3.one,
			"time",				0.5f
		));

		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
	}
	
	private void OnCompleteTalkReadResultEntry()
	{
		// The scale is also set to exactly 1 here, and OK becomes clickable only once the item has
		// arrived.
		okButton.transform.localScale = Vector3.one;
		okButton.GetComponent<UIButtonMessage>().enabled = true;
	}

	private void Start () {}

	private void Update () {}

	private void OnClickOK(GameObject obj)
	{
		// OK is disabled at once, so a second press cannot start the exit tweens again.
		okButton.GetComponent<UIButtonMessage>().enabled = false;

		iTween.MoveTo(listItem.gameObject, iTween.Hash (
			"position",			-Vector3.right * 800.0f,
			"islocal",			true,
			"time",				0.5f,
			"oncomplete",		"OnCompleteTalkReadResultRemove",
			"oncompletetarget",	gameObject
		));

		iTween.ScaleTo(okButton.gameObject, iTween.Hash(
			"scale",			Vector3.zero,
			"time",				0.5f
		));
	}

	// 画面を閉じる
	private void OnCompleteTalkReadResultRemove()
	{
		gameObject.SetActive(false);

		// プレゼント数を更新
		Singleton<GlobalDataManager>.I.m_Player.status.presentNum = talkReadParam.presentNum;
		Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

		if (onCloseComplete != null)
		{
			onCloseComplete();
		}
	}
}
