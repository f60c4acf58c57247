/*
 * Shows a unit's six status-block values and previews how a tree item would raise one of them.
 * PreviewOn resets every row through the base class. It then uses the skill's effectType minus one
 * both as the row index and as the block kind, so effectType 1 to 6 must match Flame to Freeze in
 * order.
 */
using UnityEngine;

public class UI_UnitEnhanceTreeMenuStatusBlockWindow : UI_UnitEnhanceTreeMenuWindowBase
{
	private enum ParameterType
	{
		Flame,
		Slow,
		Shock,
		Poison,
		Dark,
		Freeze,
		Max
	}

	private void Start()
	{
	}

	/// <summary>
	/// Runs every frame but only sets text, leaving a preview's tint and layout in place.
	/// </summary>
	private void Update()
	{
		parameters[0].currentValue.text = unit.Card.flameBlock.ToString();
		parameters[1].currentValue.text = unit.Card.slowBlock.ToString();
		parameters[2].currentValue.text = unit.Card.shockBlock.ToString();
		parameters[3].currentValue.text = unit.Card.poisonBlock.ToString();
		parameters[4].currentValue.text = unit.Card.darkBlock.ToString();
		parameters[5].currentValue.text = unit.Card.freezeBlock.ToString();
	}

	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		base.PreviewOn(item);
		UI_UnitEnhanceTreeMenuParameter uI_UnitEnhanceTreeMenuParameter = parameters[item.m_Skill.effectType - 1];
		if (item.m_Skill.learnStatus == 2)
		{
			uI_UnitEnhanceTreeMenuParameter.currentValue.color = new Color(0.5f, 1f, 0.5f, 1f);
			return;
		}
		uI_UnitEnhanceTreeMenuParameter.addValue.gameObject.SetActive(true);
		// The sum is taken before concatenation because of the parentheses: a flameBlock of 10 and
		// a baseVal of 5 shows " → 15".
		switch ((ParameterType)(item.m_Skill.effectType - 1))
		{
		case ParameterType.Flame:
			uI_UnitEnhanceTreeMenuParameter.addValue.text = " → " + (unit.Card.flameBlock + item.m_Skill.baseVal);
			break;
		case ParameterType.Slow:
			uI_UnitEnhanceTreeMenuParameter.addValue.text = " → " + (unit.Card.slowBlock + item.m_Skill.baseVal);
			break;
		case ParameterType.Shock:
			uI_UnitEnhanceTreeMenuParameter.addValue.text = " → " + (unit.Card.shockBlock + item.m_Skill.baseVal);
			break;
		case ParameterType.Poison:
			uI_UnitEnhanceTreeMenuParameter.addValue.text = " → " + (unit.Card.poisonBlock + item.m_Skill.baseVal);
			break;
		case ParameterType.Dark:
			uI_UnitEnhanceTreeMenuParameter.addValue.text = " → " + (unit.Card.darkBlock + item.m_Skill.baseVal);
			break;
		case ParameterType.Freeze:
			uI_UnitEnhanceTreeMenuParameter.addValue.text = " → " + (unit.Card.freezeBlock + item.m_Skill.baseVal);
			break;
		}
		// Moves the current value left by the new text's width so both fit on the row.
		uI_UnitEnhanceTreeMenuParameter.currentValue.transform.localPosition = new Vector3(-uI_UnitEnhanceTreeMenuParameter.addValue.width, 0f, 0f);
	}

	public override void PreviewOff()
	{
		base.PreviewOff();
	}
}
