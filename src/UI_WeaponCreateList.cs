/*
 * The weapon shop's create list (the shop's top opens it): the player's weapons as items (three a
 * column), the one tapped under the cursor with its name, rarity, stats and bad status; Create
 * hands that weapon on (the shop then starts its enhance from it), Back hands on none. A weapon at
 * its level max is masked and can't be taken.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_WeaponCreateList : MonoBehaviour
{
	[SerializeField]
	private UIPanel m_UIPanel;
	
	[SerializeField]
	private UISprite m_DragItemBG;
	
	[SerializeField]
	private UISprite m_WeaponModelParent;
	
	[SerializeField]
	private UITexture m_TextureWeapon;
	
	[SerializeField]
	private List<UISprite> m_RateStars;

	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelAtk;

	[SerializeField]
	private UILabel m_LabelDef;

	[SerializeField]
	private UILabel m_LabelHit;

	[SerializeField]
	private UILabel m_LabelAgi;
	
	[SerializeField]
	private UILabel m_LabelSkillDescription;
	
	[SerializeField]
	private UISprite m_Cursor;
	
	[SerializeField]
	public UIButton m_ButtonCreate;

	private List<UI_WeaponCreateListItem> m_Items = new List<UI_WeaponCreateListItem>();
	private WeaponModel.Param m_Weapon;
	private System.Action<WeaponModel.Param> m_OnClose;

	public void Open(List<WeaponModel.Param> weapons, System.Action<WeaponModel.Param> onClose)
	{
		Clear();
		m_OnClose = onClose;

		for (int i = 0; i < weapons.Count; ++i)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponCreateListItem")) as GameObject;
			obj.transform.parent = m_UIPanel.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(-300f + 150f * (i / UI_WeaponEditList.ROW_MAX), 130f - 130f * (i % UI_WeaponEditList.ROW_MAX), 0f);

			UI_WeaponCreateListItem item = obj.GetComponent<UI_WeaponCreateListItem>();
			item.Open(weapons[i], this);
			item.m_OnClick = Select;
			m_Items.Add(item);
		}

		Select(null);
	}

	public void Clear()
	{
		foreach (UI_WeaponCreateListItem item in m_Items)
		{
			Destroy(item.gameObject);
		}
		m_Items.Clear();
	}

	// 武器を選ぶ
	private void Select(UI_WeaponCreateListItem item)
	{
		m_Weapon = (item == null || item.IsMasked) ? null : item.m_Weapon;

		m_Cursor.gameObject.SetActive(m_Weapon != null);
		m_DragItemBG.gameObject.SetActive(m_Weapon != null);
		m_ButtonCreate.isEnabled = (m_Weapon != null);
		m_LabelName.text = (m_Weapon != null) ? m_Weapon.name : string.Empty;
		m_LabelAtk.text = (m_Weapon != null) ? m_Weapon.atk.ToString("#,0") : string.Empty;
		m_LabelDef.text = (m_Weapon != null) ? m_Weapon.def.ToString("#,0") : string.Empty;
		m_LabelHit.text = (m_Weapon != null) ? m_Weapon.hit.ToString("#,0") : string.Empty;
		m_LabelAgi.text = (m_Weapon != null) ? m_Weapon.agi.ToString("#,0") : string.Empty;
		m_LabelSkillDescription.text = (m_Weapon != null) ? m_Weapon.GetBadStatusName() : string.Empty;
		for (int i = 0; i < m_RateStars.Count; ++i)
		{
			m_RateStars[i].gameObject.SetActive(m_Weapon != null && i < m_Weapon.rarity);
			if (m_Weapon != null) m_RateStars[i].spriteName = m_Weapon.GetRarityStarSpriteName(false);
		}

		m_TextureWeapon.gameObject.SetActive(false);
		m_WeaponModelParent.gameObject.SetActive(m_Weapon != null);
		if (m_Weapon != null)
		{
			m_Cursor.transform.localPosition = item.transform.localPosition;
			WeaponModel.Param weapon = m_Weapon;
			Singleton<ResourceManager>.I.LoadAsyncRequest(weapon.GetImagePath(), this, (AssetModel asset) =>
			{
				if (m_TextureWeapon != null && m_Weapon == weapon)
				{
					m_TextureWeapon.mainTexture = asset.asset as Texture2D;
					m_TextureWeapon.gameObject.SetActive(true);
				}
			}, true, false);
		}
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Create":
				if (m_Weapon != null && m_OnClose != null) m_OnClose(m_Weapon);
				break;
			case "Button Back":
				if (m_OnClose != null) m_OnClose(null);
				break;
		}
	}
}
