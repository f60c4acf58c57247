/*
 * Renames the player. Open shows the panel with the current name. OK trims the input, checks its
 * length, asks for confirmation, and then sends the name to the server. On success, the player's
 * info, stock cards, weapons, items and decks are replaced with the server's copies, and Close
 * runs the completion callback and hides the panel. Back also goes through Close, so the callback
 * runs whether or not the name changed.
 */
using UnityEngine;

public class UI_UpdateName : MonoBehaviour
{
	[SerializeField]
	private UIInput m_InputName;

	private System.Action m_callback;

	public void Open(System.Action onComplete)
	{
		gameObject.SetActive(true);

		m_InputName.value = Singleton<GlobalDataManager>.I.m_Player.info.name;
		m_callback = onComplete;
	}
	
	public void Close()
	{
		if (m_callback != null)
		{
			m_callback();
		}
		m_callback = null;

		gameObject.SetActive(false);
	}
	
	private void CheckInputName(string input, System.Action onSuccess)
	{
		// Accepts 1 to 10 characters after trimming; an eleven-letter name shows the warning and
		// stops, and no request is sent.
		if (input.Length <= 0 || input.Length > 10)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_WARNING_OVER), null);
			return;
		}

		string confirmMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_CONFIRM), input);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, confirmMessage, sel => {
			if (sel == Dialog.Result.Yes)
			{
				onSuccess();
			}
		});
	}

	private void RequestUpdateName(string input, System.Action onComplete)
	{
		var param = new UserUpdateNameSendParam();
		param.name = input;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<UserUpdateNameSendParam, UserUpdateNameModel>(
			UserUpdateNameModel.URL, param, ret =>
		{
			// The blocker is lifted before any dialog opens, so a retry turns it on again in the
			// new request.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			switch(ret.Error)
			{
			case App.Network.Error.None:
				// データ受け取り
				Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
				// カード、武器、アイテムの更新
				Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
				// 部隊情報の更新
				Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				// The top menu is refreshed only when the out-game manager exists.
				if (Singleton<OutGameManager>.IsValid())
				{
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				}
				// 完了時処理呼び出し.
				onComplete();
				break;

			// A rejected name only shows the error, and the panel stays open so another name can
			// be tried.
			case App.Network.Error.ERR_USER_CHANGE_NAME:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
				break;

			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel => {
					if (sel == Dialog.Result.Yes)
					{
						RequestUpdateName(input, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				break;
			}
		},
		string.Empty);
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button OK":
				var input = m_InputName.value.Trim();
				CheckInputName(input, () => 
				{
					RequestUpdateName(input, () => 
					{
						Close();
					});
				});
				break;

			case "Button Back":
			default:
				Close();
				break;
		}
	}
}
