/*
 * Keeps two callbacks set by Open and runs one per button press, chosen by the pressed object's
 * name.
 */
using System;
using UnityEngine;

public class UI_GoogleAchievementDialog : MonoBehaviour 
{
	Action m_OnPushClose;
	Action m_OnPushSignIn;

	void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		case "Button Back":
			if( m_OnPushClose != null ) m_OnPushClose();
			break;
		case "Button SignIn":
			if( m_OnPushSignIn != null ) m_OnPushSignIn();
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Each call replaces both callbacks; omitted arguments clear earlier ones.
	/// </summary>
	public void Open(Action onPushSignIn = null , Action onPushClose = null )
	{
		m_OnPushClose = onPushClose;
		m_OnPushSignIn = onPushSignIn;
	}
}
