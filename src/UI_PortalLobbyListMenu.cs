/*
 * Shows the lobby list for a quest under its title, and when a lobby is chosen asks to join it and
 * then moves on or back. Open clears old entries, sets the title and starts the search info
 * animation; entries arrive later through SetRoomListItems. The join coroutine waits for both the
 * animation and the join reply before it acts on the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UI_PortalLobbyListMenu : MonoBehaviour
{	
	[SerializeField] float				itemBaseHeight	= 70.0f;
	[SerializeField] GameObject			itemRoot		= null;
	[SerializeField] UILabel			titleLabel 		= null;
	
	List<GameObject>					itemList		= new List<GameObject>();

	public GameObject Owner { get; set; }
	public UI_Portal Portal { get; set; }


	// ロビー情報管理変数更新
	public
	void						Open( string questName )
	{
		// Clearing first means a reopen for another quest keeps no entries from the last one.
		Close();

		// 現在地情報更新
		titleLabel.text = questName;

		// アニメーション
		Portal.m_SearchNumInfo.AnimateToForward( ()=>{
			// アニメーションは制御しない
		});

		// 受注でロビー選出せず、受信したときにリストアップする
	}
	
	
	// ロビー情報設定・リストアップ反映
	public
	void						SetRoomListItems( List<RoomModel.UserLobby> roomListItems, bool isNear )
	{
		CreateListItem( roomListItems, isNear );
	}
	
	// ロビー情報クローズ
	public
	void						Close()
	{
		DestroyListItem();
	}

	void OnDestroy()
	{
		Close();
	}
	
	void						CreateListItem( List<RoomModel.UserLobby> roomListItems, bool isNear )
	{
		DestroyListItem();
	}
	
	// ボタン入力
	IEnumerator			OnButtonPressed( RoomModel.UserLobby lobby, bool isNear )
	{
		// Counts finished async steps: the forward animation and the JoinRoom reply each add one,
		// so the wait ends at exactly 2.
		int completeAnimations = 0;

		// View更新
		Portal.m_SearchNumInfo.AnimateToForward( ()=>{ 
			completeAnimations++;
		});

		// リクエスト
		bool requestJoinRoomResult = false;
		// Joins into a slot with WAITING status.
		RoomModel.SlotInfo.Status slotType = RoomModel.SlotInfo.Status.WAITING;
		Singleton<CoopManager>.I.JoinRoom(
			lobby.questId, 
			lobby.partyNumber,
			slotType,
			ret => {
				requestJoinRoomResult = ret;
				completeAnimations++;
			}
		);

		// Polls once per frame until both callbacks have fired, in either order.
		while( completeAnimations != 2 )
			yield return new WaitForEndOfFrame();
		// リクエスト結果の解釈
		if( requestJoinRoomResult )
		{
			// 遷移
			Portal.OnSelectCoopRoom();
		}
		else
		{
			// リクエスト失敗時にロビーに戻る
			SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
		}
	}
	
	// ロビー情報クリア
	void						DestroyListItem()
	{
		foreach( GameObject item in itemList )
		{
			// ゲームオブジェクトの破棄
			Destroy( item );
		}

		// Emptied after destroying so the list holds no references to destroyed objects.
		itemList.Clear();
	}

	// ロビー所属していたプレイヤー探索
	RoomModel.UserInfo			getHostUserInfo( RoomModel.UserLobby lobby )
	{
		if( lobby == null )
			return null;
		foreach( RoomModel.SlotInfo slot in lobby.slotInfos )
		{
			if( lobby.hostUserId == slot.userInfo.userId )
				return slot.userInfo;
		}
		return null;
	}
}
