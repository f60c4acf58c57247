/*
 * Plays the portal BGM and opens the mission list, giving it this object and the portal as owners;
 * closing or destroying this menu closes the list.
 */
using UnityEngine;


public class UI_PortalTopMenu : MonoBehaviour
{
	[SerializeField]
	UI_PortalMissionListMenu missionListMenu = null;


	public UI_Portal Owner { get; set; }


	public void Open ()
	{
		Close();
		SoundManager.I.Play(SoundManager.BGM.Portal, true, null);
		missionListMenu.Owner = this.gameObject;
		missionListMenu.Portal = Owner;
		missionListMenu.Open();
	}


	public void Close ()
	{
		missionListMenu.Close();
	}


	void OnDestroy ()
	{
		Close();
	}
	
}
