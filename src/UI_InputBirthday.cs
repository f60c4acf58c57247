/*
 * Birthday entry dialog. The OK button checks the year and month labels, asks for confirmation and
 * then sends them to the server. On success the player info is replaced and m_OnClose(true) fires,
 * while Back fires m_OnClose(false). m_OnClose is cleared after the success and Back calls. The
 * static helpers read the stored player info for a registered birthday and for the community flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InputBirthday : MonoBehaviour {
	[SerializeField] UIInput m_InputComment;
	public System.Action<bool> m_OnClose;
	[SerializeField] private UIPopupList m_PopupYear;
	[SerializeField] private UIPopupList m_PopupMonth;

	private List<string> m_ListStringYear;
	private List<string> m_ListStringMonth;

	[SerializeField] private UILabel m_LabelYear;
	[SerializeField] private UILabel m_LabelMonth;
	private int m_nYear;
	private int m_nMonth;

	//dropbox

	[SerializeField]
	private UI_NumSelector			m_YearSelector;
	[SerializeField]
	private UI_NumSelector			m_MonthSelector;
	private static Dictionary<string,int> bdm;
		
	public static bool hasUserRegisterBirthDay()
	{
		return !string.IsNullOrEmpty(GlobalDataManager.I.m_Player.info.birthday);
	}

	public static bool IsUserEnableCommunity()
	{
		return GlobalDataManager.I.m_Player.info.communityFlag;
	}

	public void Setup()
	{
		
	}

	private void RequestUpdateBirthday()
	{
		UserRegisterBirthdaySendParam sendParam = new UserRegisterBirthdaySendParam();

		sendParam.year = m_LabelYear.text;
		sendParam.month = m_LabelMonth.text;
		sendParam.day = 1.ToString();

		// The year must parse to 1900–2050 and the month to 1–12, both read from the label texts;
		// for example, month 13 shows the warning and nothing is sent. The day is always sent as
		// 1.
		int nCheckNum;
		// NULL CHECK
		if( string.IsNullOrEmpty(sendParam.year) || string.IsNullOrEmpty(sendParam.month)
		|| !int.TryParse(sendParam.year, out nCheckNum ) || nCheckNum < 0 || nCheckNum < 1900 || nCheckNum > 2050
		|| !int.TryParse(sendParam.month, out nCheckNum ) || nCheckNum < 1 || nCheckNum > 12 
		)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_BIRTHDAY), null );
			return ;
		}

		string strDialog = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_BIRTHDAY), sendParam.year, sendParam.month );
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, strDialog, ( Dialog.Result sel ) => {
			if (sel == Dialog.Result.Yes) {
				SendBirthDay(sendParam);
			}
		});
	}
	
	private void SendBirthDay( UserRegisterBirthdaySendParam sendParam )
	{
		// FrontalCollider stays on while the request runs and is turned off when the resulting
		// dialog is answered.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;	         						
		Singleton<NetworkManager>.I.Request( UserBirthdayModel.URL, sendParam, (UserBirthdayModel ret) => {
			if (ret.Error != App.Network.Error.None) {
				// On error, Yes retries with the same parameters and No reports failure through
				// m_OnClose.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, ( Dialog.Result sel ) => {	
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;	
					if( sel == Dialog.Result.Yes ) {
						SendBirthDay( sendParam );
					} else {
						m_OnClose( false );
					}
				} );
				return;
			}
			// The server's player info replaces the local copy, so hasUserRegisterBirthDay then
			// reflects the server's answer.
			GlobalDataManager.I.m_Player.info = ret.result;
			string strDialog = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_BIRTHDAY) ;
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,  strDialog, (Dialog.Result sel)=> {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;	
				if( m_OnClose != null ) {
					m_OnClose( true );
					m_OnClose = null;
				}	
			});
		}, string.Empty );
	}

	void OnButton(GameObject buttonObj) {
		// Buttons are matched by their GameObject name, and any other name is ignored.
		switch(buttonObj.name)
		{
			case "Button OK":
				RequestUpdateBirthday();
				break;
			
			case "Button Back":
				if ( m_OnClose != null ) {
					m_OnClose( false );
					m_OnClose = null;
				}
				break;
				
			default:
				break;
		}
	}	
}
