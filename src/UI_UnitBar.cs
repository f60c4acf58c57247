/*
 * Fills one bar with a unit's name, level and leader or member mark. It keeps one child unit list
 * item, which is rebuilt only when a unit with a different ucId is opened. Tutorial flags set
 * whether the weapon-change and soul-board buttons are visible. OnButton routes clicks by button
 * object name to the two callbacks.
 */
using System;
using UnityEngine;

public class UI_UnitBar : MonoBehaviour
{
	#region serialize
	
	/// <summary>
	/// Parent object for the instantiated unit list item.
	/// </summary>
	[SerializeField]	private GameObject	m_ParentUnitListItem;
	
	[SerializeField]	private	UILabel		m_NameLabel;
	[SerializeField]	private	UILabel		m_LvLabel;
	public	UILabel		LvLabel		{ get { return m_LvLabel; } }
	
	[SerializeField]	private	GameObject	m_ObjectLeaderMark;
	[SerializeField]	private	GameObject	m_ObjectMemberMark;

	[SerializeField]	public	UIButton	m_ButtonChangeWeapon;
	[SerializeField]	public	UIButton	m_ButtonSoulBoard;

	#endregion

	#region callbacks

	public Action<UI_UnitBar> m_OnClickWeaponChange;
	public Action<UI_UnitBar> m_OnClickShowEnhanceTree;

	#endregion
	
	#region public

	#endregion
	
	#region private
	public UnitModel.Param m_Unit;

	UI_UnitListItem	m_UnitListItem;
	#endregion
	
	#region method
	public void Open(UnitModel.Param unit)
	{
		m_Unit = unit;
		
		m_NameLabel.text	= m_Unit.Name;

		m_LvLabel.text = m_Unit.Level.ToString();

		// The unit counts as leader when its ueId matches the current deck's hand leader.
		bool	is_leader	= m_Unit.ueId == Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.ueId;

		m_ObjectLeaderMark.SetActive(is_leader);
		m_ObjectMemberMark.SetActive(!is_leader);
		
		// If the same unit (by ucId) is opened again, the existing item is kept and is not
		// re-opened, so its display is not refreshed here.
		if (m_UnitListItem == null || m_UnitListItem.m_Unit.ucId != m_Unit.ucId) 
		{
			if (m_UnitListItem != null) 
			{
				GameObject.Destroy(m_UnitListItem.gameObject);
				m_UnitListItem	= null;
			}
			GameObject	prefab		= Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			// After parenting, scale and position are reset so the item sits at the parent's
			// origin at scale 1.
			prefab.transform.parent	= m_ParentUnitListItem.transform;
			
			prefab.transform.localScale		= Vector3.one;
			prefab.transform.localPosition	= Vector3.zero;
			
			m_UnitListItem					= prefab.GetComponent<UI_UnitListItem>();
			m_UnitListItem.Open(m_Unit, UI_UnitListItem.ParamShowType.None, false);
			// Tapping the embedded item opens the unit detail menu for that unit.
			m_UnitListItem.m_OnClick		= delegate(UI_UnitListItem item){ Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null); };
		}

		// チュートリアルでのアクティブ制御
		m_ButtonChangeWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponChange());
		m_ButtonSoulBoard.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnUnitEnhance());
	}

	void OnButton(GameObject buttonObj)
	{
		// Matching uses the clicked GameObject's name, so renaming a button stops it from reaching
		// its callback. A callback that is not set is skipped.
		switch (buttonObj.name) 
		{
			case "Button Weapon Change":

				if(m_OnClickWeaponChange != null) { m_OnClickWeaponChange(this); }

				break;

			case "Button Show Enhance Tree":

				if( m_OnClickShowEnhanceTree != null ) { m_OnClickShowEnhanceTree(this); }

				break;

			default:
				break;
		}
	}

	#endregion
}
