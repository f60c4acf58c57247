/*
 * The part of UI_WeaponEditList that builds the weapon list: SetupWeapoList makes one list item a
 * weapon, in columns of ROW_MAX from the top left, marks the weapons that the given units hold
 * (the sell list shows prices), and a tap on an item selects its weapon (OnAttachWeapon).
 */
using UnityEngine;
using System.Collections.Generic;

public partial class UI_WeaponEditList : MonoBehaviour
{
	// 一覧の並び: 先頭の位置と、列・行ごとのずれ
	[SerializeField] private Vector3 m_ItemPosOffset = new Vector3(-300f, 130f, 0f);
	[SerializeField] private Vector3 m_ItemPosMarginX = new Vector3(150f, 0f, 0f);
	[SerializeField] private Vector3 m_ItemPosMarginY = new Vector3(0f, -130f, 0f);

	private void SetupWeapoList(List<WeaponModel.Param> weapons, WeaponModel.Param equipedWeapon, List<UnitModel.Param> equipments)
	{
		ClearList();
		m_WeaponListItemLast = null;

		if (weapons == null)
		{
			return;
		}

		for (int i = 0; i < weapons.Count; ++i)
		{
			WeaponModel.Param weapon = weapons[i];

			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListItem")) as GameObject;
			obj.transform.parent = m_WeaponList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = m_ItemPosOffset + m_ItemPosMarginX * (i / ROW_MAX) + m_ItemPosMarginY * (i % ROW_MAX);

			// 装備しているユニット (初期装備の武器は誰のものでもない)
			UnitModel.Param equipedUnit = (equipments == null || weapon.UwId == 0) ? null : equipments.Find(u => u.uwId == weapon.uwId);

			UI_WeaponEditListItem item = obj.GetComponent<UI_WeaponEditListItem>();
			item.Open(weapon, true);
			item.SetEquiped(equipedUnit != null, equipedUnit);
			if (mMode == MODE.SELL)
			{
				item.PutLabel(UI_WeaponEditListItem.InfoType.Price);
			}
			item.m_OnClick = OnClickWeaponItem;
			m_WeaponListItems.Add(item);

			if (equipedWeapon != null && weapon.uwId == equipedWeapon.uwId)
			{
				m_WeaponListItemLast = item;
			}
		}
	}

	// 武器を選ぶ
	private void OnClickWeaponItem(UI_WeaponEditListItem item)
	{
		m_WeaponListItemLast = item;
		m_TempWeapon = item.m_Weapon;
		OnAttachWeapon(m_TempWeapon);
	}
}
