/*
 * Switches a room slot between a joined player card and a free waiting slot. Setup closes the old
 * view only when the style changes, then shows the new one; a Join without info returns early.
 * Open and Close hide both views, and Close also runs each view's own Close so the player model is
 * removed.
 */
using UnityEngine;


public class UI_PortalPlayer : MonoBehaviour
{
	public enum Style
	{
		PublicSlot,
		Join,
	}

	private CoopManager.ClientInfo		clientInfo;

	[SerializeField] UI_PortalLobbyPlayerItem	joinObject;
	[SerializeField] UI_PortalLobbySlotItem		waitObject;


	public UI_PortalRoomMenu Owner { get; set; }
	public UI_Portal Portal { get; set; }
	
	/// <summary>
	/// Starts as PublicSlot, the first enum value, so a first Setup with PublicSlot skips
	/// CloseViewMode.
	/// </summary>
	public Style StyleType { get; private set; }
	
	public void Open()
	{
		CreateListItem();
	}
	
	// ロビー情報クローズ
	public void Close()
	{
		DestroyListItem();
	}
	
	void OnDestroy()
	{
		Close();
	}

	//--------------------------------------------------------
	// ロビー情報作成･消去
	void CreateListItem()
	{
		waitObject.gameObject.SetActive( false );
		joinObject.gameObject.SetActive( false );
	}

	void DestroyListItem()
	{
		// Portal側での情報牽制は必要
		waitObject.Close();
		joinObject.Close();

		// 表記はした方が良い
		waitObject.gameObject.SetActive( false );
		joinObject.gameObject.SetActive( false );
	}

	//--------------------------------------------------------
	// ロビー情報セットアップ
	public void Setup( Style style, CoopManager.ClientInfo info = null )
	{
		// Same style again skips the close, so a Join refresh reuses joinObject and its model is
		// rebuilt only if equipment changed.
		if (style != StyleType)
		{
			CloseViewMode();
		}
		SetupViewMode(style, info);
		// Recorded even when Join returned early on null info, so the next style change closes
		// joinObject.
		StyleType = style;
	}
	
	// 受信成功
	void SetupViewMode( Style style, CoopManager.ClientInfo info = null )
	{
		switch( style )
		{
			case Style.Join:
				if(info == null)
				{
					return;
				}
				
				this.clientInfo		= info;

				this.joinObject.gameObject.SetActive( true );
				this.joinObject.Owner = this;
				this.joinObject.Setup( clientInfo );

				break;

			case Style.PublicSlot:
				// Dropping the client info marks the slot as free.
				this.clientInfo = null;
				this.waitObject.gameObject.SetActive(true);
				break;
		}

	}
	
	// 受信失敗 or ロビー返却
	void CloseViewMode()
	{
		switch( StyleType )
		{
			case Style.Join:
				this.joinObject.Close();
				this.joinObject.gameObject.SetActive( false );
				break;

			case Style.PublicSlot:
				this.waitObject.Close();
				this.waitObject.gameObject.SetActive(false);
				break;
		}
	}
}
