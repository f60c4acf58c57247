/*
 * Shows an invite chooser and reports the picked channel once through the callback given to Open.
 * Every button hides the panel first and then calls the stored callback; cancel reports None.
 */
using UnityEngine;
using System;


public class UI_PortalInviteMenu : MonoBehaviour
{
	
	public enum InviteType
	{
		None,
		Twitter,
		Line,
		Mail,
	}
	
	[SerializeField] UILabel 	titleLabel 		= null;
	
	Action<InviteType>			callbackDelegater;
	
	
	// Open
	public
	void						Open( Action<InviteType> onComplete )
	{
		// Replaced on each Open, so only the latest caller is told of the choice.
		callbackDelegater = onComplete;
		
		gameObject.SetActive( true );
	}
	
	// Close
	public
	void						Close()
	{
		gameObject.SetActive( false );
	}
	
	void						OnDestroy()
	{
		Close();
	}
	
	void OnButtonCancel()
	{
		// Hiding before the callback means a callback that calls Open again leaves the panel
		// visible.
		Close();
		if( callbackDelegater != null )
			callbackDelegater( InviteType.None );
	}
	
	void						OnButtonTwitter()
	{
		Close();
		if( callbackDelegater != null )
			callbackDelegater( InviteType.Twitter );
	}
	
	void						OnButtonLine()
	{
		Close();
		if( callbackDelegater != null )
			callbackDelegater( InviteType.Line );
	}
	
	void						OnButtonMail()
	{
		Close();
		if( callbackDelegater != null )
			callbackDelegater( InviteType.Mail );
	}
	
}
