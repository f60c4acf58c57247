/*
 * Shows an enhancement as two panels side by side, one for the weapon before and one for after.
 * Assigning either weapon redraws both panels, so the after panel can color every stat that rose.
 * Assigning the after weapon also checks the level cap and the player's gold, sets the decide
 * button's sprite and runs the tutorial hint. The decide button then either reports true through
 * m_OnButton or opens a warning dialog, and any other button reports false.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_WeaponEnhanceResult : MonoBehaviour
{

	/// <summary>
	/// One column of the comparison. Sprites, labels and the two colors are assigned in the
	/// inspector.
	/// </summary>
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
		public UISprite m_SpriteElmArrow;
		public UISprite m_SpriteBad;
		public UISprite m_SpriteBadName;
		public UISprite m_SpriteBadArrow;
		public UILabel m_LabelBad;
		public List<UISprite> m_SpritesRarity;

		[SerializeField]
		private Color m_ColorDefault;
		[SerializeField]
		private Color m_ColorImprove;

		/// <summary>
		/// With compare null every label uses the default color. Otherwise a stat uses the improve
		/// color only when it is strictly greater. For example, atk 120 against 100 is highlighted,
		/// and 100 against 100 is not.
		/// </summary>
		public void UpdateView(WeaponModel.Param weapon, WeaponModel.Param compare = null)
		{
			if(weapon == null) return;

			m_LabelName.text    = weapon.name;
			m_LabelLevel.text   = weapon.level.ToString();
			m_LabelAtk.text     = weapon.atk.ToString();
			m_LabelDef.text     = weapon.def.ToString();
			m_LabelHit.text     = weapon.hit.ToString();
			m_LabelAgi.text     = weapon.agi.ToString();
			m_LabelElm.text     = weapon.elemAtk.ToString();
			m_LabelBad.text     = "" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + weapon.statLv.ToString();

			m_LabelLevel.color  = compare == null ? m_ColorDefault : weapon.level   <= compare.level   ? m_ColorDefault : m_ColorImprove;
			m_LabelAtk.color    = compare == null ? m_ColorDefault : weapon.atk     <= compare.atk     ? m_ColorDefault : m_ColorImprove;
			m_LabelDef.color    = compare == null ? m_ColorDefault : weapon.def     <= compare.def     ? m_ColorDefault : m_ColorImprove;
			m_LabelHit.color    = compare == null ? m_ColorDefault : weapon.hit     <= compare.hit     ? m_ColorDefault : m_ColorImprove;
			m_LabelAgi.color    = compare == null ? m_ColorDefault : weapon.agi     <= compare.agi     ? m_ColorDefault : m_ColorImprove;
			m_LabelElm.color    = compare == null ? m_ColorDefault : weapon.elemAtk <= compare.elemAtk ? m_ColorDefault : m_ColorImprove;
			m_LabelBad.color    = compare == null ? m_ColorDefault : weapon.statLv  <= compare.statLv  ? m_ColorDefault : m_ColorImprove;


			if(weapon.HasElementDamage()) {
				m_LabelElm.text	                = weapon.elemAtk.ToString();
				m_SpriteElmName.spriteName	    = weapon.GetSpriteElementName();
				m_SpriteElm.gameObject.SetActive(true);
				m_SpriteElmName.gameObject.SetActive(true);
				m_SpriteElmArrow.gameObject.SetActive(true);
			} else {
				// When compare is given, a weapon with no element damage shows a blank label. Only
				// a panel with no comparison shows ElementNoDamageLabel.
				m_LabelElm.text	                = compare == null ? WeaponModel.Param.ElementNoDamageLabel : string.Empty;
				m_SpriteElmArrow.gameObject.SetActive(false);
				m_SpriteElmName.gameObject.SetActive(false);
				m_SpriteElm.gameObject.SetActive(false);
			}

			if(weapon.HasBadStatus()) {
				m_LabelBad.text	                = "" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + weapon.statLv.ToString();
				m_SpriteBadName.spriteName      = weapon.GetSpriteBadStatusName();
				m_SpriteBad.gameObject.SetActive(true);
				m_SpriteBadName.gameObject.SetActive(true);
				m_SpriteBadArrow.gameObject.SetActive(true);
			} else {
				// Follows the same rule as the element label: the bad-status name is shown only on
				// a panel with no comparison.
				m_LabelBad.text     = compare == null ? weapon.GetBadStatusName() : string.Empty;
				m_SpriteBadArrow.gameObject.SetActive(false);
				m_SpriteBadName.gameObject.SetActive(false);
				m_SpriteBad.gameObject.SetActive(false);
			}

			for(int i = 0; i < m_SpritesRarity.Count; i++) {
				m_SpritesRarity[i].spriteName	= weapon.GetRarityStarSpriteName();
				m_SpritesRarity[i].gameObject.SetActive(i < weapon.rarity);
			}
		}
	}
	[SerializeField]
	private ViewParam   m_ViewParamBefore;
	[SerializeField]
	private ViewParam   m_ViewParamAfter;

	#region enhance

	private WeaponModel.Param   _m_WeaponBefore;
	public WeaponModel.Param m_WeaponBefore
	{
		get { return _m_WeaponBefore; }
		set {
			_m_WeaponBefore	= value;
			// The after panel is redrawn too, because its highlight colors depend on this weapon.
			m_ViewParamBefore.UpdateView(_m_WeaponBefore);

			// 同時に比較情報を更新する
			m_ViewParamAfter.UpdateView(_m_WeaponAfter, _m_WeaponBefore);
		}
	}

	WeaponModel.Param   _m_WeaponAfter;
	public WeaponModel.Param m_WeaponAfter
	{
		get { return _m_WeaponAfter; }
		set {
			_m_WeaponAfter	= value;
			m_ViewParamAfter.UpdateView(_m_WeaponAfter, _m_WeaponBefore);

			// Assigning null redraws the panel but leaves the earlier flags in place.
			if(value != null) {
				// 天井到達とゴールド不足での実行可能条件
				m_bEnableLevel		= value.level       < value.levelMax;
				m_bEnableGold		= value.cMoney      <= Singleton<GlobalDataManager>.I.m_Player.status.money;
				m_bEnableEnhance	= m_bEnableLevel && m_bEnableGold;

				// 実行可、不可でパネル背景の色情報を変更する
				if(m_SpriteButton != null) {
					m_SpriteButton.spriteName	= m_bEnableEnhance ?  "btn_common_yes" : "btn_common2_disable";
				}
			}

			SetupTutorial();
		}
	}

	#endregion
	//	強化可能判定
	private bool    m_EnableEnhance = false;
	/// <summary>
	/// Written only by the m_WeaponAfter setter and read by TriEnhance, so the after weapon must be
	/// assigned before the decide button is pressed.
	/// </summary>
	private bool    m_bEnableLevel;
	private bool    m_bEnableGold;
	private bool    m_bEnableEnhance;

	/// <summary>
	/// True means the enhancement was confirmed. False means a cancel, or a decide press with no
	/// weapon selected.
	/// </summary>
	public System.Action<bool> m_OnButton;

	[SerializeField]
	private UISprite            m_SpriteButton;
	[SerializeField]
	private GameObject          m_ObjBackButton;

	private UI_Finger       m_Finger;

	private void CheckContinue()
	{
		if (m_WeaponAfter == null) return;
	}

	#region finger

	UI_Finger CreateFinger(GameObject parent)
	{
		// Any earlier finger is destroyed first, so at most one exists, held in m_Finger.
		DestroyFinger();

		var obj	= Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		obj.transform.parent		= parent.transform;
		obj.transform.localScale	= Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_Finger	= obj.GetComponent<UI_Finger>();
		return m_Finger;
	}

	void DestroyFinger()
	{
		if(m_Finger != null) {
			Destroy(m_Finger.gameObject);
			m_Finger	= null;
		}
	}

	void SetupTutorial()
	{
		// Both conditions must hold. The hint then points at the back button and hides the decide
		// button.
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorialEnd()	// 装備強化チュートリアル終了後
			&& !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("weapon_enhance_end")) {			// 全体チュートリアル完了確認
			// 戻る案内
			CreateFinger(m_ObjBackButton);
			m_SpriteButton.gameObject.SetActive(false);
		}
	}
	#endregion

	// 強化実行ボタン
	void TriEnhance()
	{
		if(m_WeaponAfter == null) {
			// 武器未選択
			if(m_OnButton != null) {
				m_OnButton(false);
			}
			return;
		}

		// 確認条件
		if(m_bEnableEnhance) {
			// 武器強化確認
			if(m_OnButton != null) {
				m_OnButton(true);
			}
		} else {
			// 強化対象に天井に達した場合
			string  message = string.Empty;
			// The level cap is checked first, so a weapon at its cap whose cost also exceeds the
			// player's gold shows only the limit message.
			if(!m_bEnableLevel) {
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_WARN_LIMIT);
			} else if (!m_bEnableGold) {
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
			}

			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
			return;
		}
	}

	// ボタン
	private void OnButton(GameObject buttonObj)
	{
		// Any name other than "Button Decide" counts as a cancel.
		switch(buttonObj.name) {
			case "Button Cancel":
			default:
				if(m_OnButton != null) {
					m_OnButton(false);
				}
				break;
			case "Button Decide":
				TriEnhance();
				break;
		}
	}
}
