/*
 * Plays the rank-up sequence. A background fade and the jingle come first, then the logo "in"
 * animation, then one dialog listing the buildings that were unlocked or improved, then the logo
 * "out" animation and finally the completion callback. Open starts the chain of coroutines, and
 * bOpen blocks a second Open until the building dialog has been closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_RankUp : MonoBehaviour {

	[SerializeField]private UISprite bgSprite;
	[SerializeField]private GameObject messageObject;
	[SerializeField]private UILabel messageLabel;
	[SerializeField]private GameObject buttonObject;
	/// <summary>
	/// Its animation component must have clips named "in" and "out".
	/// </summary>
	[SerializeField]private Logo rankupLogo;

	//======================================//
	private bool bOpen = false;
	private bool bBuildingStarted = false;
	/// <summary>
	/// Kept by Open and read later by ShowOpenBuilding.
	/// </summary>
	private List<BuildingCompleteModel.OpenBuilding> openBuildingList = null;
	
	/// <summary>
	/// 表示　ランクアップメッセージ　解除される施設一覧
	/// </summary>
	public void Open(string message, List<BuildingCompleteModel.OpenBuilding> buildingList)
	{
		// Ignores calls while a sequence is still running.
		if (bOpen == true) {
			return;
		}
		
		bOpen = true;
		bBuildingStarted = false;
		// Puts a common message from the message manager on the first line, with the caller's
		// message below it.
		messageLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_COST_RESTORED) + "\n" + message;
		openBuildingList = buildingList;

		StartCoroutine(ShowRankup());
		
	}

	private System.Collections.IEnumerator ShowRankup()
	{
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup, false);
		// The background fades in from clear over the same 0.5s that the next line waits.
		iTween.ColorFrom(bgSprite.gameObject, Color.clear, 0.5f);
		yield return new WaitForSeconds(0.5f);
		rankupLogo.animation.Play("in");

		// Polls every frame until the "in" clip has finished.
		while (rankupLogo.animation.isPlaying)
			yield return new WaitForEndOfFrame ();

		StartCoroutine(ShowOpenBuilding());

		yield break;
	}

	/// <summary>
	/// Called once after the "out" animation and then cleared, so a callback set for one sequence
	/// never fires again later.
	/// </summary>
	public System.Action m_OnComplete;

	private System.Collections.IEnumerator CloseRankup()
	{
		yield return new WaitForSeconds(0.5f);

		rankupLogo.animation.Play("out");

		while (rankupLogo.animation.isPlaying)
			yield return new WaitForEndOfFrame ();


		if (m_OnComplete != null)
		{
			m_OnComplete();
		}

		m_OnComplete = null;
		yield break;
	}

	private void OnButtonOK()
	{
		if (bOpen == false) {
			return;
		}
		
		StartCoroutine(ShowOpenBuilding());
	}

	private System.Collections.IEnumerator ShowOpenBuilding()
	{
		if (bBuildingStarted == true) {
			yield break;
		}
		bBuildingStarted = true;
		// Waits until the player closes the building dialog before allowing a new Open and
		// starting the closing animation.
		yield return StartCoroutine(ShowBuildingAllDialog(openBuildingList));

		bOpen = false;
		StartCoroutine(CloseRankup());

		yield break;
	}
	
	/// <summary>
	/// Builds a message for a single building and shows it in an OK dialog, putting a line break
	/// between the level and count lines. It waits until the dialog is closed, and when there is
	/// nothing to report it returns at once.
	/// </summary>
	private System.Collections.IEnumerator ShowBUildingDialog(BuildingCompleteModel.OpenBuilding building)
	{
		bool bClose = false;
		string message = string.Empty;
		if (building.before == null) {
			message += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NEW_BUILDING), building.name);
		}
		else {
			if (building.before.level < building.after.level) {
				message += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_LEVEL_BUILDING), building.name, building.after.level);
				message += "\n";
			}
			if (building.before.num < building.after.num) {
				message += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NUM_BUILDING), building.name, building.after.num);
			}
		}
		if (string.IsNullOrEmpty(message) == false) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result ret)=>{
				bClose = true;
			});
			while(bClose == false) {
				yield return new WaitForEndOfFrame();
			}
		}
		yield break;
	}

	/// <summary>
	/// Turns each changed building into dialog entries. A building with no before state gives one
	/// "new" entry. Otherwise it gives a level entry when the level rose and a count entry when the
	/// count rose. For example, before level 1 count 2 and after level 2 count 3 gives two entries.
	/// The list must not be null.
	/// </summary>
	private System.Collections.IEnumerator ShowBuildingAllDialog(List<BuildingCompleteModel.OpenBuilding> buildings)
	{
		bool bClose = false;
		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (var building in buildings) {
			if (building.before == null) {
				UI_ResultOpenBuildingListItem.OpenBuildingInfo info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
				info.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NEW_BUILDING), building.name);
				info.modelId = building.after.modelId;
				messageInfos.Add(info);
			}
			else {
				if (building.before.level < building.after.level) {
					UI_ResultOpenBuildingListItem.OpenBuildingInfo info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
					info.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_LEVEL_BUILDING), building.name, building.after.level);
					info.modelId = building.after.modelId;
					messageInfos.Add(info);
				}
				if (building.before.num < building.after.num) {
					UI_ResultOpenBuildingListItem.OpenBuildingInfo info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
					info.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NUM_BUILDING), building.name, building.after.num);
					info.modelId = building.after.modelId;
					messageInfos.Add(info);
				}
			}
		}

		// With no entries, no dialog is created and the coroutine ends at once, so the closing
		// animation follows straight away.
		if (messageInfos.Count > 0) {
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
			UI_ResultOpenBuildingDialog dialog = obj.GetComponent<UI_ResultOpenBuildingDialog>();
			// The dialog is put under this screen at the origin with unit scale, and its layer is
			// set so that it draws on the system GUI layer.
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			dialog.Open(messageInfos, () => {
				bClose = true;
			});
			Util.SetLayerInChildren(obj.transform, "SystemGUI");
			
			while(bClose == false) {
				yield return new WaitForEndOfFrame();
			}
		}	

		yield break;
	}
}
