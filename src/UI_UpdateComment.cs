/*
 * Edits the player's profile comment and saves it to the server. Setup fills the input. OK sends
 * the text and, on success, replaces the stored player info and reports the server's result
 * through m_OnClose, while Back reports null. The callback is cleared after each call, so one open
 * panel notifies its owner once.
 */
using UnityEngine;

public class UI_UpdateComment : MonoBehaviour
{
	[SerializeField]
	private UIInput m_InputComment;

	public System.Action<UserUpadateCommentModel.Param> m_OnClose;

	public void Setup(string defaultComment)
	{
		m_InputComment.value = m_InputComment.defaultText = defaultComment;
	}

	void RequestUpdateComment()
	{
		var param = new UserUpadateCommentSendParam();
		string input = m_InputComment.value;
		// Line breaks become spaces before sending, so 'a\nb' goes out as 'a b'.
		input = input.Replace("\n", " ");
		param.comment = input;

		// The full-screen blocker stays on through retries. It is lifted only when the success
		// dialog closes or when the game leaves for the fatal scene.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<UserUpadateCommentSendParam, UserUpadateCommentModel>(
			UserUpadateCommentModel.URL, param, ret =>
			{
				App.Network.Error error = ret.Error;
				switch (error)
				{
				case App.Network.Error.None:
						Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "コメントを編集しました。", sel => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						if (m_OnClose != null)
						{
							m_OnClose(ret.result);
							m_OnClose = null;
						}
					});
					break;

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel => {
						if (sel == Dialog.Result.Yes)
						{
							RequestUpdateComment();
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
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
				RequestUpdateComment();
				break;

			case "Button Back":
			default:
				if (m_OnClose != null)
				{
					m_OnClose(null);
					m_OnClose = null;
				}
				break;
		}
	}
}
