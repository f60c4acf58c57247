/*
 * Shows the result of a weapon evolution in a single stat panel. Assigning m_WeaponAfter redraws
 * the panel with rarity stars, a level of the form current/max, and element and bad-status rows
 * chosen by what the weapon has. Any button press then calls m_OnButton with no arguments.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_WeaponEvolutionResult : MonoBehaviour
{

	[System.Serializable]
	public class ViewParam
	{
		public UILabel m_LabelName;
		public UILabel m_LabelLevel;
		public UILabel m_LabelAtk;
		public UILabel m_LabelDef;
		public UILabel m_LabelHit;
		public UILabel m_LabelAgi;
		public UILabel m_LabelElm;
		public UISprite m_SpriteElm;
		public UISprite m_SpriteElmName;
		public UISprite m_SpriteBad;
		public UISprite m_SpriteBadName;
		public UILabel m_LabelBad;

		public List<UISprite> m_SpritesRarity;

		public void UpdateView(WeaponModel.Param weapon)
		{
			m_LabelName.text    = weapon.name;
			// Current and max level are joined with a slash, so level 1 with levelMax 40 reads "Lv
			// 1/40".
			m_LabelLevel.text   = "Lv " + weapon.level.ToString() + "/" + weapon.levelMax.ToString();
			m_LabelAtk.text     = weapon.atk.ToString();
			m_LabelDef.text     = weapon.def.ToString();
			m_LabelHit.text     = weapon.hit.ToString();
			// These first values are overwritten by the element and bad-status branches below.
			m_LabelElm.text     = weapon.elem.ToString();
			m_LabelBad.text     = weapon.stat.ToString();

			if(weapon.HasElementDamage()) {
				// Shown with thousands separators, so 1234 becomes "1,234".
				m_LabelElm.text	                = weapon.elemAtk.ToString("#,0");
				m_SpriteElmName.spriteName	    = weapon.GetSpriteElementName();
				m_SpriteElm.gameObject.SetActive(true);
				m_SpriteElmName.gameObject.SetActive(true);
			} else {
				m_LabelElm.text	                = WeaponModel.Param.ElementNoDamageLabel;
				m_SpriteElmName.gameObject.SetActive(false);
				m_SpriteElm.gameObject.SetActive(false);
			}

			if(weapon.HasBadStatus()) {
				m_LabelBad.text	                = "" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + weapon.statLv.ToString();
				m_SpriteBadName.spriteName      = weapon.GetSpriteBadStatusName();
				m_SpriteBad.gameObject.SetActive(true);
				m_SpriteBadName.gameObject.SetActive(true);
			} else {
				m_LabelBad.text	                = weapon.GetBadStatusName();
				m_SpriteBadName.gameObject.SetActive(false);
				m_SpriteBad.gameObject.SetActive(false);
			}

			// Stars past the rarity are hidden. With rarity 4, indices 0–3 show.
			for(int i = 0; i < m_SpritesRarity.Count; i++) {
				m_SpritesRarity[i].spriteName	= weapon.GetRarityStarSpriteName();
				m_SpritesRarity[i].gameObject.SetActive(i < weapon.rarity);
			}
		}
	}
	[SerializeField]
	private ViewParam   m_ViewParam;

	#region evolution

	// 情報
	WeaponModel.Param	_m_WeaponAfter;
	public WeaponModel.Param m_WeaponAfter
	{
		get { return _m_WeaponAfter; }
		set { 
			_m_WeaponAfter	= value;
			m_ViewParam.UpdateView(_m_WeaponAfter);
		}
	}

	// ボタン押下コールバック
	public System.Action m_OnButton;
	
	#endregion

	void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name) {
			// This case does nothing, so every button, the background included, falls through to
			// m_OnButton.
			case "BG Collider":
				break;
		}

		if(m_OnButton != null){
			m_OnButton();
		}
	}
}
