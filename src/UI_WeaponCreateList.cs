/*
 * Holds references to the parts of a weapon creation view: panel, drag background, weapon image,
 * rate stars, name and stat labels, skill text, cursor and create button. No behaviour is defined
 * here; every field is serialized.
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
}
