/*
 * Shows a unit's leader, action and passive skill names in six rows and previews how a chosen tree
 * item would change one of them. Update rewrites each row's text every frame from the card data.
 * PreviewOn first resets all rows through the base class, then tints or extends only the row that
 * the item's skill type points to.
 */
using UnityEngine;

public class UI_UnitEnhanceTreeMenuSkillWindow : UI_UnitEnhanceTreeMenuWindowBase
{
	private enum ParameterType
	{
		LeaderSkill,
		ActionSkill1,
		ActionSkill2,
		PassiveSkill1,
		PassiveSkill2,
		PassiveSkill3,
		Max
	}

	private void Start()
	{
	}

	/// <summary>
	/// Only text is rewritten here, so the tint, position and visibility set by a preview stay
	/// until the next reset; an empty name shows the fixed placeholder.
	/// </summary>
	private void Update()
	{
		parameters[0].currentValue.text = (string.IsNullOrEmpty(cardDetail.lsName) ? "なし" : cardDetail.lsName);
		parameters[1].currentValue.text = (string.IsNullOrEmpty(unit.Card.asName1) ? "なし" : unit.Card.asName1);
		parameters[2].currentValue.text = (string.IsNullOrEmpty(unit.Card.asName2) ? "なし" : unit.Card.asName2);
		parameters[3].currentValue.text = (string.IsNullOrEmpty(unit.Card.ps1Name) ? "なし" : unit.Card.ps1Name);
		parameters[4].currentValue.text = (string.IsNullOrEmpty(unit.Card.ps2Name) ? "なし" : unit.Card.ps2Name);
		parameters[5].currentValue.text = (string.IsNullOrEmpty(unit.Card.ps3Name) ? "なし" : unit.Card.ps3Name);
	}

	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		base.PreviewOn(item);
		// Items without a skill keep the freshly reset rows and get no highlight.
		if (item.m_Skill == null)
		{
			return;
		}
		switch (item.m_Skill.type)
		{
		// Expects effectType 1 to 3 and picks a passive row: effectType 2 gives array[1], which is
		// PassiveSkill2, which is row 4.
		case 4:
		{
			ParameterType[] array = new ParameterType[3]
			{
				ParameterType.PassiveSkill1,
				ParameterType.PassiveSkill2,
				ParameterType.PassiveSkill3
			};
			ParameterType parameterType = array[item.m_Skill.effectType - 1];
			UI_UnitEnhanceTreeMenuParameter uI_UnitEnhanceTreeMenuParameter = parameters[(int)parameterType];
			// With learnStatus 2 the current name is only tinted green. Otherwise the new name
			// appears after an arrow, and the current name shifts left by that text's width so
			// both fit.
			if (item.m_Skill.learnStatus == 2)
			{
				uI_UnitEnhanceTreeMenuParameter.currentValue.color = new Color(0.5f, 1f, 0.5f, 1f);
				break;
			}
			uI_UnitEnhanceTreeMenuParameter.addValue.gameObject.SetActive(true);
			uI_UnitEnhanceTreeMenuParameter.addValue.text = "→" + item.m_Skill.effectTypeName;
			uI_UnitEnhanceTreeMenuParameter.currentValue.transform.localPosition = new Vector3(-uI_UnitEnhanceTreeMenuParameter.addValue.width, 0f, 0f);
			break;
		}
		case 5:
		{
			UI_UnitEnhanceTreeMenuParameter uI_UnitEnhanceTreeMenuParameter2 = parameters[2];
			if (item.m_Skill.learnStatus == 2)
			{
				uI_UnitEnhanceTreeMenuParameter2.currentValue.color = new Color(0.5f, 1f, 0.5f, 1f);
				break;
			}
			uI_UnitEnhanceTreeMenuParameter2.addValue.gameObject.SetActive(true);
			uI_UnitEnhanceTreeMenuParameter2.addValue.text = "→" + item.m_Skill.effectTypeName;
			uI_UnitEnhanceTreeMenuParameter2.currentValue.transform.localPosition = new Vector3(-uI_UnitEnhanceTreeMenuParameter2.addValue.width, 0f, 0f);
			break;
		}
		case 6:
		{
			// Unlike the other cases, the current name is hidden and the new name is shown alone
			// without an arrow.
			UI_UnitEnhanceTreeMenuParameter uI_UnitEnhanceTreeMenuParameter3 = parameters[0];
			if (item.m_Skill.learnStatus == 2)
			{
				uI_UnitEnhanceTreeMenuParameter3.currentValue.color = new Color(0.5f, 1f, 0.5f, 1f);
				break;
			}
			uI_UnitEnhanceTreeMenuParameter3.currentValue.gameObject.SetActive(false);
			uI_UnitEnhanceTreeMenuParameter3.addValue.gameObject.SetActive(true);
			uI_UnitEnhanceTreeMenuParameter3.addValue.text = item.m_Skill.effectTypeName;
			break;
		}
		}
	}

	public override void PreviewOff()
	{
		base.PreviewOff();
	}
}
