/*
 * A leader's skill as its card describes it, read into the rates InGameLeaderSkill adds up:
 * num1 is the category (Refer.LeaderSkillCategory), num2 the members it works on
 * (Refer.LeaderSkillTargetType) and num3 the amount in percent, kept as a share (10 -> 0.1).
 */
using UnityEngine;

public class LeaderSkill
{
	public int Id { get; private set; }
	public string Name { get; private set; }
	public string Description { get; private set; }
	public Refer.LeaderSkillCategory Category { get; private set; }
	public Refer.LeaderSkillTargetType TargetType { get; private set; }

	public float DamageUpRate { get; private set; }
	public float DamageTakenDownRate { get; private set; }
	public float HitUpRate { get; private set; }
	public float AgiUpRate { get; private set; }
	public float HealUpRate { get; private set; }
	public float ExpUpRate { get; private set; }
	public float GoldUpRate { get; private set; }
	public float BuildingEffectUpRate { get; private set; }

	public LeaderSkill(int id, string name, string desc, int num1, int num2, int num3, int num4)
	{
		Id = id;
		Name = name;
		Description = desc;
		Category = (Refer.LeaderSkillCategory)num1;
		TargetType = (Refer.LeaderSkillTargetType)num2;

		float rate = num3 / 100f;
		switch (Category)
		{
		case Refer.LeaderSkillCategory.AttackUp:			DamageUpRate = rate;			break;
		case Refer.LeaderSkillCategory.DefenceUp:			DamageTakenDownRate = rate;		break;
		case Refer.LeaderSkillCategory.HitUp:				HitUpRate = rate;				break;
		case Refer.LeaderSkillCategory.AgiUp:				AgiUpRate = rate;				break;
		case Refer.LeaderSkillCategory.HealUp:				HealUpRate = rate;				break;
		case Refer.LeaderSkillCategory.ExpUp:				ExpUpRate = rate;				break;
		case Refer.LeaderSkillCategory.GoldUp:				GoldUpRate = rate;				break;
		case Refer.LeaderSkillCategory.BuildingEffectUp:	BuildingEffectUpRate = rate;	break;
		}
	}
}
