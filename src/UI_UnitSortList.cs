/*
 * Lets the player pick a sort key and a sort direction for a unit list, and hands the choice back
 * through a callback. Open stores the starting pair twice, once as the working value and once as a
 * saved copy, and moves the two cursor sprites onto the matching buttons. OnButton changes the
 * working pair as sort and order buttons are pressed. OK passes the working pair to the callback
 * and Back passes the saved copy, so backing out restores the choice made at Open.
 */
using UnityEngine;
using System.Collections.Generic;
using static ConfigModel;

public class UI_UnitSortList : MonoBehaviour
{
	[SerializeField]
	private UISprite m_SpriteCursorType;
	
	[SerializeField]
	private UISprite m_SpriteCursorOrder;
	
	[SerializeField]
	private UIButton m_ButtonOrderAsc;
	
	[SerializeField]
	private UIButton m_ButtonOrderDesc;
	
	private Param.SortType m_SortType;
	
	private Param.SortOrder m_SortOrder;

	/// <summary>
	/// Values given to Open; they are returned unchanged when Back is pressed.
	/// </summary>
	private Param.SortType m_SortTypeOld;
	private Param.SortOrder m_SortOrderOld;

	private System.Action<Param.SortType, Param.SortOrder> m_OnClose;

	public static string[] SortTypeNameTable = {
		"入手順",
		"レベル",
		"コスト",
		"HP",
		"SP",
		"攻撃",
		"防御",
		"命中",
		"回避",
		"総合",
		"レアリティ",
		"売却額"
	};
	/// <summary>
	/// Out-of-range values are clamped to the table, so a value below zero gives the first name and
	/// 20 gives the last, index 11.
	/// </summary>
	public static string SortTypeName(Param.SortType index)
	{
		int clamped = Mathf.Clamp((int)index, 0, SortTypeNameTable.Length - 1);
		return SortTypeNameTable[clamped];
	}
	
	public void Open(Param.SortType defaultSortType, Param.SortOrder defaultSortOrder, System.Action<Param.SortType, Param.SortOrder> onClose)
	{
		m_SortType = m_SortTypeOld = defaultSortType;
		m_SortOrder = m_SortOrderOld = defaultSortOrder;
		m_OnClose = onClose;

		var childButtons = new List<UIButton>(gameObject.GetComponentsInChildren<UIButton>());
		foreach(var childButton in childButtons)
		{
			// Buttons are matched by name, 'Button Sort ' plus the enum member name; if none
			// matches, the type cursor stays where it was.
			if(childButton.name != "Button Sort " + m_SortType)
			{
				continue;
			}
			m_SpriteCursorType.transform.localPosition = childButton.transform.localPosition;
			break;
		}
		switch(m_SortOrder)
		{
		// Any order value other than Desc puts the cursor on the ascending button.
		default:
		case Param.SortOrder.Asc:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			break;
		case Param.SortOrder.Desc:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			break;
		}
	}
	
	public void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		case "Button OK":
			if(m_OnClose != null)
			{
				m_OnClose(m_SortType, m_SortOrder);
			}
			break;
		case "Button Back":
			if(m_OnClose != null)
			{
				m_OnClose(m_SortTypeOld, m_SortOrderOld);
			}
			break;
		case "Button Order Asc":
			m_SortOrder = Param.SortOrder.Asc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			break;
		case "Button Order Desc":
			m_SortOrder = Param.SortOrder.Desc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			break;
		default:
			// The rest of the name must be a SortType member name, because Enum.Parse throws on
			// anything else.
			if(buttonObj.name.Contains("Button Sort "))
			{
				string newSortTypeName = buttonObj.name.Replace("Button Sort ", string.Empty);
				m_SortType = (Param.SortType)System.Enum.Parse(typeof(Param.SortType), newSortTypeName);
				m_SpriteCursorType.transform.localPosition = buttonObj.transform.localPosition;
			}
			break;
		}
	}
}
