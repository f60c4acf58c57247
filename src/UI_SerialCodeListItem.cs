/*
 * Shows one serial or invite code entry. Setup fills the title and an optional deadline, clears
 * the input, and stores the id, type and send callback. The send button then passes the id, the
 * typed text and the type to that callback.
 */
using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// シリアルコードリストアイテムUI
/// </summary>
public class UI_SerialCodeListItem : MonoBehaviour
{
	/// <summary>
	/// id
	/// </summary>
	private int m_id;

	/// <summary>
	/// タイトルテキストUIラベル
	/// </summary>
	[SerializeField]
	private UILabel m_TitleLabel;

	/// <summary>
	/// 期日テキストUIラベル
	/// </summary>
	[SerializeField]
	private UILabel m_DateLabel;

	/// <summary>
	/// シリアル入力フィールドUI
	/// </summary>
	[SerializeField]
	private UIInput m_SerialInput;

	// タイプ
	public enum SerialType
	{
		Invite,
		Serial,
	}
	
	/// <summary>
	/// タイプ
	/// </summary>
	private SerialType m_type;

	/// <summary>
	/// 送信ボタンUI
	/// </summary>
	[SerializeField]
	private UIButton m_SendButton;

	/// <summary>
	/// 送信時のコールバック
	/// </summary>
	private System.Action<int ,string, SerialType> m_callbackSend = null;

	/// <summary>
	/// UIの高さ
	/// </summary>
	[SerializeField]
	private int m_height;

	public int Height { get { return m_height; } }
	
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(int id ,string title ,string date, SerialType type, System.Action<int ,string, SerialType> onSend)
	{
		m_id = id;
		m_TitleLabel.text = title;

		if( !string.IsNullOrEmpty( date ) )
		{
			// The text must match "yyyy-MM-dd HH:mm:ss" exactly, or ParseExact throws a
			// FormatException. The parsed value carries no time zone, and its ticks are compared
			// directly with the local DateTime.Now.
			var limitDate = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture ); 

			//現在時刻と指定時刻の差を取る
			var diff = new System.TimeSpan( limitDate.Ticks - System.DateTime.Now.Ticks );

			//差が720日を超えるなら期日未表示扱い
			if( 720 < diff.Days ) date = string.Empty;
		}

		if( string.IsNullOrEmpty( date ) ) m_DateLabel.text = string.Empty;
		else m_DateLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_SERIAL_LIMITTIME ) , date );

		m_SerialInput.value = string.Empty;
		m_type = type;
		m_callbackSend = onSend;
	}

	/// <summary>
	/// ボタンすたんぷUIによるメッセージ受付
	/// </summary>
	private void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
			case "Button (Send) Serial":
				// Nothing is sent if Setup was given no callback.
				if( m_callbackSend != null ) m_callbackSend( m_id ,m_SerialInput.value, m_type );
				break;
		}
	}
}
