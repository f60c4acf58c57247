/*
 * Fills one row of an event location list. Open shows the event's name and time-limit text, loads
 * its banner image asynchronously, and keeps the event and callback so that any button tap reports
 * the event back.
 */
using System;
using UnityEngine;

public class UI_EventLocationListItem : MonoBehaviour {

	[SerializeField]
	public UILabel m_LabelName;

	[SerializeField]
	public UILabel m_LabelDate;
	
	// ヘッダー画像
	[SerializeField]
	public UITexture			m_TextureHeader;

	private LocationEventModel.Param	m_EventLocation;

	private System.Action<LocationEventModel.Param>	m_OnButton;


	// Use this for initialization
	public void Open (LocationEventModel.Param eventLocation, System.Action<LocationEventModel.Param> onButton)
	{
		m_EventLocation 	= eventLocation;
		m_OnButton			= onButton;

		// ロケーション名
		m_LabelName.text	= m_EventLocation.name;
		
		m_LabelDate.text	= m_EventLocation.limitTimeInfo;

		// The header stays hidden until the banner texture has arrived.
		m_TextureHeader.gameObject.SetActive(false);

		Singleton<ResourceManager>.I.LoadAsyncRequest(
										m_EventLocation.GetBannerImgPath(),
										this,
										delegate(AssetModel asset) {
											// The null checks cover an item destroyed before the
											// load finishes, since a destroyed Unity object
											// compares equal to null.
											if ( m_TextureHeader	!= null )				{ m_TextureHeader.mainTexture = asset.asset as Texture2D;	}
											if ( m_TextureHeader	!= null )				{ m_TextureHeader.gameObject.SetActive(true);				}
										}, true, false);
	}

	private void	OnButton(GameObject buttonObj)
	{
		switch( buttonObj.name )
		{
		default:
			if( m_OnButton != null )	{ m_OnButton(m_EventLocation); }
			break;
		}
	}
}
