/*
 * One heal: how much, whether the amount is drawn, and whom it is meant for. A heal hit's value
 * is taken from its attack-table row: a Value row heals that many points, a Rate row that share
 * (in percent) of the healer's attack value.
 */
using UnityEngine;

public class HealData
{
	public int HealValue { get; private set; }
	public bool IsDrawFont { get; private set; }
	public Refer.AttackTarget TargetType { get; private set; }

	public HealData(int healValue, bool isDrawFont, Refer.AttackTarget targetType)
	{
		HealValue = healValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
	}

	public HealData(AttackCollision ac, bool isDrawFont)
	{
		AttackTable.HitData hit = ac.hit;
		if ((Refer.ValueType)hit.type == Refer.ValueType.Rate)
		{
			HealValue = (int)((float)ac.attack.AttackValue * hit.value / 100f);
		}
		else
		{
			HealValue = hit.value;
		}
		IsDrawFont = isDrawFont;
		TargetType = (Refer.AttackTarget)hit.target;
	}
}
