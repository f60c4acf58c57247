using UnityEngine;
using System.Collections.Generic;

public class UI_PortalRoomListItem : MonoBehaviour 
{
	/// <summary>
	/// The owner player icon.
	/// </summary>
    [SerializeField]
    private UI_PortalPlayerIcon ownerPlayerIcon;

	/// <summary>
	/// The name label.
	/// </summary>
    [SerializeField]
    private UILabel nameLabel;

	/// <summary>
	/// The lv value label.
	/// </summary>
    [SerializeField]
    private UILabel lvValueLabel;

	/// <summary>
	/// The guest player icons.
	/// </summary>
    [SerializeField]
    private List<UI_PortalPlayerIcon> guestPlayerIcons;
	
	/// <summary>
	/// The callback object.
	/// </summary>
	private GameObject callbackObject = null;

	/// <summary>
	/// Gets the room info.
	/// </summary>
	/// <value>The room info.</value>
	public RoomModel.UserLobby RoomInfo { get; private set; }
	
	/// <summary>
	/// Setup the specified room and callback.
	/// </summary>
	/// <param name="room">Room.</param>
	/// <param name="callback">Callback.</param>
	public void Setup(RoomModel.UserLobby room, GameObject callback)
	{
		RoomInfo = room;
		callbackObject = callback;

		// オーナープレイヤー部分表示設定
		var host = getHostUserInfo();
        this.nameLabel.text = host.name;
        this.lvValueLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + '.' + host.level.ToString();
		this.ownerPlayerIcon.Setup(host.card);

		// ゲストプレイヤー部分を表示しない
        foreach (var guest in this.guestPlayerIcons)
        {
			guest.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Raises the button join event.
	/// </summary>
	private void OnButtonJoin()
	{
		if (null != callbackObject)
		{
			callbackObject.SendMessage("OnButtonJoin", this.gameObject);
		}
	}
	
	/// <summary>
	/// Gets the host user info.
	/// </summary>
	/// <returns>The host user info.</returns>
	private RoomModel.UserInfo getHostUserInfo()
	{
        if (RoomInfo == null) { return null; }

		foreach (var info in RoomInfo.slotInfos)
        {
			if (info.userInfo.userId == RoomInfo.hostUserId)
            {
				return info.userInfo;
			}
		}
		return null;
	}
}
