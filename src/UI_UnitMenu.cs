/*
 * Sets up a menu panel for one unit. Open writes the name and level labels, builds a
 * UI_UnitListItem preview from a prefab under the parent object, and shows or hides the weapon
 * change and soul board buttons based on tutorial progress. OnButton forwards clicks to the
 * owner's callbacks by the clicked object's name.
 */
using UnityEngine;
using System;

/// <summary>
/// ユニットメニューのパーツクラス
/// </summary>
public class UI_UnitMenu : MonoBehaviour
{
	/// <summary>
	/// 影になるリストアイテムの親オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_ParentUnitListItem = null;

	/// <summary>
	/// 名前ラベル
	/// </summary>
	[SerializeField]
	private UILabel m_NameLabel = null;
	/// <summary>
	/// レベルラベル
	/// </summary>
	[SerializeField]
	private UILabel m_LvLabel = null;
	/// <summary>
	/// 武器変更ボタン
	/// </summary>
	[SerializeField]
	public UIButton m_ButtonChangeWeapon = null;
	/// <summary>
	/// ソウルボードボタン
	/// </summary>
	[SerializeField]
	public UIButton m_ButtonSoulBoard = null;
	
	public Action<UI_UnitMenu> m_OnClickWeaponChange = null;
	public Action<UI_UnitMenu> m_OnClickShowEnhanceTree = null;
	public Action<UI_UnitMenu> m_OnClose = null;
	
	public UnitModel.Param m_Unit = null;
	private UI_UnitListItem m_UnitListItem = null;
	
	public void Open(UnitModel.Param unit)
	{
		m_Unit = unit;
		
		// 名前
		m_NameLabel.text = m_Unit.Name;
		// Lv
		m_LvLabel.text = m_Unit.Level.ToString();
		
		// The preview is rebuilt only when none exists or its unit's ucId differs. The same unit
		// reuses the existing preview.
		if(m_UnitListItem == null || m_UnitListItem.m_Unit.ucId != m_Unit.ucId)
		{
			if(m_UnitListItem != null)
			{
				GameObject.Destroy(m_UnitListItem.gameObject);
				m_UnitListItem = null;
			}
			
			// 影
			GameObject instanceListItem = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			instanceListItem.transform.parent = m_ParentUnitListItem.transform;
			instanceListItem.transform.localScale = Vector3.one;
			instanceListItem.transform.localPosition = Vector3.zero;
			
			m_UnitListItem = instanceListItem.GetComponent<UI_UnitListItem>();
			// Uses no stat labels and no equip mark, so only the icon, weapon icon and stars
			// appear.
			m_UnitListItem.Open(m_Unit, UI_UnitListItem.ParamShowType.None, false);
			// イベントを設定
			m_UnitListItem.m_OnClick = delegate(UI_UnitListItem item){
				// Clicking the preview opens the detail view for that unit.
				Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
			};
		}
		
		// ボタンの表示/非表示
		m_ButtonChangeWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponChange());
		m_ButtonSoulBoard.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnUnitEnhance());
	}
	
	/// <summary>
	/// [UNITY Inspector] ボタン通知
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// Dispatches on the GameObject name. Any unrecognized name is ignored.
		switch(buttonObj.name)
		{
			case "Button Weapon Change":
			{
				if(m_OnClickWeaponChange != null)
				{
					m_OnClickWeaponChange(this);
				}
				break;
			}
			case "Button Show Enhance Tree":
			{
				if(m_OnClickShowEnhanceTree != null)
				{
					m_OnClickShowEnhanceTree(this);
				}
				break;
			}
			case "Button Close":
			{
				if(m_OnClose != null)
				{
					m_OnClose(this);
				}
				break;
			}
		}
	}
}
