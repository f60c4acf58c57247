/*
 * One weapon of the weapon shop's create list: its picture and rarity stars, masked when it is at
 * its level max (nothing to make of it); a tap goes to m_OnClick. Its lines (joining a weapon to
 * the one it evolves into) stay hidden: the list shows no evolution tree.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_WeaponCreateListItem : MonoBehaviour
{
	[SerializeField]
	public List<UISimpleLine> m_Lines;

	[SerializeField]
	public GameObject m_LineJoint;
	
	[SerializeField]
	public UITexture m_TextureWeapon;
	
	[SerializeField]
	public List<UISprite> m_RaritySters;
	
	[SerializeField]
	public UISprite m_Mask;

	public WeaponModel.Param m_Weapon;
	public System.Action<UI_WeaponCreateListItem> m_OnClick;

	public bool IsMasked { get { return m_Mask.gameObject.activeSelf; } }

	public void Open(WeaponModel.Param weapon, Object owner)
	{
		m_Weapon = weapon;

		m_Mask.gameObject.SetActive(weapon.level >= weapon.levelMax);
		m_LineJoint.SetActive(false);
		m_Lines.ForEach(line => line.gameObject.SetActive(false));
		for (int i = 0; i < m_RaritySters.Count; ++i)
		{
			m_RaritySters[i].spriteName = weapon.GetRarityStarSpriteName(false);
			m_RaritySters[i].gameObject.SetActive(i < weapon.rarity);
		}

		m_TextureWeapon.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(weapon.GetImagePath(), owner, (AssetModel asset) =>
		{
			if (m_TextureWeapon != null)
			{
				m_TextureWeapon.mainTexture = asset.asset as Texture2D;
				m_TextureWeapon.gameObject.SetActive(true);
			}
		}, true, false);
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnClick != null) m_OnClick(this);
	}
}
