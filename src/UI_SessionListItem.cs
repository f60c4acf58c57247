using UnityEngine;
using System;

/// <summary>
/// セッションリストアイテムのUI
/// </summary>
public class UI_SessionListItem : MonoBehaviour 
{
	/// <summary>
	/// ボタンメッセージUI
	/// </summary>
	[SerializeField]
	private UIButtonMessage m_Button;

	/// <summary>
	/// ゲーム名テキストUIラベル
	/// </summary>
	[SerializeField]
	private UILabel m_TextGameName;

	/// <summary>
	/// メンバー数テキストUIラベル
	/// </summary>
	[SerializeField]
	private UILabel m_TextMemberNum;

	/// <summary>
	/// コメントテキストUIラベル
	/// </summary>
	[SerializeField]
	private UILabel m_TextComment;

	/// <summary>
	/// ホスト環境の読み込みセッション
	/// </summary>
	public HostData m_Session;
	
	/// <summary>
	/// クリック終了時のコールバック
	/// </summary>
	private Action<UI_SessionListItem> m_OnClick;
	
	/// <summary>
	/// 開始処理
	/// </summary>
	public void Open( GameObject target, int index, HostData session, Action<UI_SessionListItem> onClick )
	{
		m_Session = session;
		m_OnClick = onClick;
		
		m_TextGameName.text = m_Session.gameName;
		m_TextMemberNum.text = string.Format("{0}/{1}", m_Session.connectedPlayers, m_Session.playerLimit );
		m_TextComment.text = m_Session.comment;
	}

	/// <summary>
	///  ボタンすたんぷUIによるメッセージ受付
	/// </summary>
	public void OnButton( GameObject buttonObj )
	{
		m_OnClick( this );
	}
}
