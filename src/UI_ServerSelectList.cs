using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// サーバータイプ選択リストUI
/// </summary>
public class UI_ServerSelectList : MonoBehaviour 
{
	/// <summary>
	/// ポップアップリストUI
	/// </summary>
	[SerializeField]
	private UIPopupList m_PopupList;

	/// <summary>
	/// 選択対象リストの項目
	/// </summary>
	private List<string> m_Items;

	/// <summary>
	/// 選択時の動作
	/// </summary>
	private Action<string> m_OnClose;
}
