/*
 * Added to each soul-board node's gem model. It colours the gem by the node's state: bright once
 * learned, mid while it can be opened (no previous node, or the previous one learned), dark while
 * closed; SetPalse adds the wave of light that the board sends out each frame.
 * The node's skill is read on every call, so a node learned since Setup shows as learned.
 */
using UnityEngine;

public class SoulBoardGem : MonoBehaviour
{
	private SkillTreeListModel.Skill m_Skill;
	private SkillTreeListModel.Skill m_PrevSkill;

	public void Setup(SkillTreeListModel.Skill skill)
	{
		m_Skill = skill;
		SetPalse(0f);
	}

	public void SetPrev(SkillTreeListModel.Skill prevSkill)
	{
		m_PrevSkill = prevSkill;
		SetPalse(0f);
	}

	/// <summary>
	/// rate: the node's distance from the board's wave, in 512ths; like the open line's light in
	/// UI_UnitEnhanceTreeItem, the gem's light grows by a fifth of it.
	/// </summary>
	public void SetPalse(float rate)
	{
		float brightness;
		if (m_Skill != null && m_Skill.IsLearned())
		{
			brightness = 1f;
		}
		else if (m_PrevSkill == null ? (m_Skill == null || m_Skill.prevNo == 0) : m_PrevSkill.IsLearned())
		{
			brightness = 0.7f;
		}
		else
		{
			brightness = 0.4f;
		}
		brightness = Mathf.Clamp01(brightness + 0.2f * rate);

		Color color = new Color(brightness, brightness, brightness, 1f);
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.material.SetColor("_Color", color);
		}
	}
}
