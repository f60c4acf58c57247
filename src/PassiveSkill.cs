/*
 * A unit's passive skill as its card describes it: a category (Refer.PassiveSkillCategory) and up
 * to four numbers, read as the rates and switches Player.SetupParameterFromPassiveSkill adds up.
 * Rates are given in percent and kept as shares (30 -> 0.3). Blocks name what they make void by
 * number: StatusBlock the ailments (Refer.AbnormalState), AttributeBlock the elements
 * (Refer.ElementType). ConditionBuff is a pinch buff when num1 is 0 (HP at or under num2 %) and a
 * full-HP buff when num1 is 1 (HP at or over num2 %), raising the status by num3 %.
 */
using UnityEngine;

public class PassiveSkill
{
	public int Id { get; private set; }
	public string Name { get; private set; }
	public string Description { get; private set; }
	public Refer.PassiveSkillCategory Category { get; private set; }

	public float HpUpRate { get; private set; }
	public float SpUpRate { get; private set; }
	public float AtkUpRate { get; private set; }
	public float DefUpRate { get; private set; }
	public float HitUpRate { get; private set; }
	public float DamageOffRate { get; private set; }
	public float HpAbsorptionRate { get; private set; }
	public float CounterRate { get; private set; }
	public float HpRegenerationRate { get; private set; }
	public float SpOffRate { get; private set; }
	public float ActionSkillBuffRate { get; private set; }

	public bool HasPinch { get; private set; }
	public float PinchHpRate { get; private set; }
	public float PinchStatusBoostRate { get; private set; }

	public bool HasHpEnough { get; private set; }
	public float EnoughHpRate { get; private set; }
	public float EnoughStatusBoostRate { get; private set; }

	public bool HasPatience { get; private set; }
	public float PatienceRate { get; private set; }

	public bool IsBurningInvalid { get; private set; }
	public bool IsSlowInvalid { get; private set; }
	public bool IsShockInvalid { get; private set; }
	public bool IsPoisonInvalid { get; private set; }
	public bool IsDarkInvalid { get; private set; }
	public bool IsFreezeInvalid { get; private set; }

	public bool IsFireInvalid { get; private set; }
	public bool IsWaterInvalid { get; private set; }
	public bool IsThunderInvalid { get; private set; }

	public PassiveSkill(int id, string name, string desc, int type, int num1, int num2, int num3, int num4)
	{
		Id = id;
		Name = name;
		Description = desc;
		// The int is cast without a range check, so a type that matches none of the cases below
		// sets nothing: every rate stays 0 and every flag false.
		Category = (Refer.PassiveSkillCategory)type;

		// Float division keeps the fraction (num1 = 15 gives 0.15, where integer division would
		// give 0). The rate is worked out for every category, but only the single-rate cases and
		// Patience read it.
		float rate = num1 / 100f;
		switch (Category)
		{
		case Refer.PassiveSkillCategory.HpUp:			HpUpRate = rate;			break;
		case Refer.PassiveSkillCategory.SpUp:			SpUpRate = rate;			break;
		case Refer.PassiveSkillCategory.AtkUp:			AtkUpRate = rate;			break;
		case Refer.PassiveSkillCategory.DefUp:			DefUpRate = rate;			break;
		case Refer.PassiveSkillCategory.HitUp:			HitUpRate = rate;			break;
		case Refer.PassiveSkillCategory.DamageOff:		DamageOffRate = rate;		break;
		case Refer.PassiveSkillCategory.Absorption:		HpAbsorptionRate = rate;	break;
		case Refer.PassiveSkillCategory.Counter:		CounterRate = rate;			break;
		case Refer.PassiveSkillCategory.Regeneration:	HpRegenerationRate = rate;	break;
		case Refer.PassiveSkillCategory.SpOff:			SpOffRate = rate;			break;
		case Refer.PassiveSkillCategory.AttackSkillBuff:	ActionSkillBuffRate = rate;	break;
		// HasPatience is set whatever num1 holds, so a num1 of 0 still marks the skill as present,
		// with a PatienceRate of 0.
		case Refer.PassiveSkillCategory.Patience:
			HasPatience = true;
			PatienceRate = rate;
			break;
		case Refer.PassiveSkillCategory.ConditionBuff:
			// Any nonzero num1, not just 1, takes the full-HP branch. For example, num1 = 0, num2
			// = 30 and num3 = 20 gives a pinch buff below 0.3 of HP with a 0.2 boost. The same
			// numbers with num1 = 2 set HasHpEnough instead.
			if (num1 == 0)
			{
				HasPinch = true;
				PinchHpRate = num2 / 100f;
				PinchStatusBoostRate = num3 / 100f;
			}
			else
			{
				HasHpEnough = true;
				EnoughHpRate = num2 / 100f;
				EnoughStatusBoostRate = num3 / 100f;
			}
			break;
		case Refer.PassiveSkillCategory.StatusBlock:
			// All four numbers are checked in turn, so one skill can void up to four ailments. A
			// number that matches none of the six cases sets nothing, and a repeated number sets
			// the same flag again. Unused slots can therefore hold any such value.
			foreach (int n in new int[] { num1, num2, num3, num4 })
			{
				switch ((Refer.AbnormalState)n)
				{
				case Refer.AbnormalState.Flame:		IsBurningInvalid = true;	break;
				case Refer.AbnormalState.Slow:		IsSlowInvalid = true;		break;
				case Refer.AbnormalState.Shock:		IsShockInvalid = true;		break;
				case Refer.AbnormalState.Poison:	IsPoisonInvalid = true;		break;
				case Refer.AbnormalState.Dark:		IsDarkInvalid = true;		break;
				case Refer.AbnormalState.Freeze:	IsFreezeInvalid = true;		break;
				}
			}
			break;
		case Refer.PassiveSkillCategory.AttributeBlock:
			// As with StatusBlock, each of the four numbers may void one element, but only Fire,
			// Water and Thunder have flags here. Any other element number is skipped.
			foreach (int n in new int[] { num1, num2, num3, num4 })
			{
				switch ((Refer.ElementType)n)
				{
				case Refer.ElementType.Fire:	IsFireInvalid = true;		break;
				case Refer.ElementType.Water:	IsWaterInvalid = true;		break;
				case Refer.ElementType.Thunder:	IsThunderInvalid = true;	break;
				}
			}
			break;
		}
	}
}
