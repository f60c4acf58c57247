/*
 * Lets the player type a five-digit room number on an on-screen keypad and join that co-op room
 * for the owner's selected quest. OnButton routes clicks by the button object's name: digit
 * buttons overwrite placeholder dashes in the label, Clear resets it, Back returns to the select
 * screen and Join sends the request. The label text is the only store of the entered number, and
 * the join button is enabled only while no dash remains.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UI_PortalSearchNumMenu : MonoBehaviour
{
	const int m_nDigit = 5;

	[SerializeField]
	UILabel titleLabel;
	[SerializeField]
	int maxNumCount;
	[SerializeField]
	UILabel labelNum;
	[SerializeField]
	UIButton joinButton;
	[SerializeField]
	UISprite joinButtonBaseSprite;
	[SerializeField]
	UISprite joinButtonTextSprite;

	int m_nCursor;


	public UI_Portal Owner { get; set; }



	public void Open ()
	{
		titleLabel.text = Owner.SelectQuest.name;
		ClearNum ();

		Owner.m_SearchNumInfo.AnimateFromBackWard (() => {});
	}

	public void Close ()
	{

	}

	void OnButton (GameObject buttonObj)
	{
		switch (buttonObj.name) {
		case "Button1":		AddNum (1);	break;
		case "Button2":		AddNum (2);	break;
		case "Button3":		AddNum (3);	break;
		case "Button4":		AddNum (4);	break;
		case "Button5":		AddNum (5);	break;
		case "Button6":		AddNum (6);	break;
		case "Button7":		AddNum (7);	break;
		case "Button8":		AddNum (8);	break;
		case "Button9":		AddNum (9);	break;
		case "Button0":		AddNum (0);	break;
		case "ButtonClear":	ClearNum ();	break;
		case "ButtonBack":
			Owner.ChangePlace (UI_Portal.Place.Select);
			break;
		case "ButtonJoin":
			RequestSearchRoom ();
			break;
		}
	}



	void AddNum (int value)
	{
		if (0 > value || 9 < value) {
			return;
		}
		// After five digits the cursor sits at the end, so further digits are ignored until the
		// number is cleared.
		if (m_nDigit <= m_nCursor) {
			return;
		}

		// Each digit replaces the dash at the cursor, keeping the text five characters long:
		// "12---" with cursor 2 and value 7 becomes "127--".
		string numStr = labelNum.text.Remove (m_nCursor, 1);
		numStr = numStr.Insert (m_nCursor, value.ToString ());
		labelNum.text = numStr;
		m_nCursor = Mathf.Min (m_nDigit, m_nCursor + 1);

		UpdateNumState ();
	}

	void ClearNum ()
	{
		labelNum.text = "-----";
		m_nCursor = 0;
		UpdateNumState ();
	}

	private void UpdateNumState ()
	{
		// Completion is read from the text, so any remaining dash means fewer than five digits
		// were entered.
		bool isComplete = !labelNum.text.Contains ("-");
		// Both the button component and its collider are switched, so a disabled join neither
		// reacts nor receives clicks.
		joinButton.enabled = joinButton.collider.enabled = (isComplete);

		if (isComplete) {
			joinButtonBaseSprite.spriteName = "btn_common2";
			joinButtonTextSprite.spriteName = "txt_join";
		} else {
			joinButtonBaseSprite.spriteName = "btn_common2_disable";
			joinButtonTextSprite.spriteName = "txt_join_g";
		}
	}

	void RequestSearchRoom ()
	{
		UIManager.I.CommonUI.FrontalCollider = true;
		// The label text is sent as the room number, so only a full five-digit entry can reach
		// here.
		CoopManager.I.JoinRoom (Owner.SelectQuest.questId, labelNum.text, RoomModel.SlotInfo.Status.WAITING, delegate(bool joinRet) {
			// Input is unblocked on both success and failure before the result is handled.
			UIManager.I.CommonUI.FrontalCollider = false;

			if (joinRet == false) {
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.OK, MessageManager.I.GetMessage (Message.Common_msg.PORTAL_FAILED_JOIN), null);
			} else {
				Owner.OnSelectCoopRoom ();
			}
		});
	}
}
