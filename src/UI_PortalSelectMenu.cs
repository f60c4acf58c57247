/*
 * Lets the player create a co-op room for the owner's selected quest or move to the room-number
 * search screen, and sends Back to the event or quest list.
 */
using UnityEngine;


public class UI_PortalSelectMenu : MonoBehaviour
{
	[SerializeField]
	UILabel titleLabel;

	GameObject callbackTarget;


	public UI_Portal Owner { get; set; }



	public void Open ()
	{
		titleLabel.text = Owner.SelectQuest.name;

		Owner.m_SelectInfo.AnimateFromBackWard (() => {});
	}

	public void Close ()
	{

	}

	void OnButton (GameObject buttonObj)
	{
		switch (buttonObj.name) {
		case "ButtonCreate":
			CreateRoom ();
			break;
		case "ButtonJoin":
			Owner.ChangePlace (UI_Portal.Place.Search);
			break;
		case "ButtonBack":
			// Back goes to the event screen only when an event mission is selected without a
			// regular mission.
			if (Owner.SelectEventMission != null && Owner.SelectMission == null) {
				Owner.ChangePlace (UI_Portal.Place.Event);
			} else {
				Owner.ChangePlace (UI_Portal.Place.Quest);
			}
			break;
		}
	}

	void CreateRoom ()
	{
		UIManager.I.CommonUI.FrontalCollider = true;
		Owner.OpenWaitStatusDialog (UI_Portal.WaitStatus.CREATE_PARTY);
		CoopManager.I.CreateRoom (Owner.SelectQuest.questId, delegate(bool ret) {
			// The wait dialog and input block are removed whatever the result; on failure the menu
			// simply stays open.
			Owner.CloseWaitStatusDialog ();
			UIManager.I.CommonUI.FrontalCollider = false;
			if (ret) {
				Owner.OnSelectCoopRoom ();
			}
		});
	}
}
