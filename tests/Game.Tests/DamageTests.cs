// Damage (the player's hit on a monster and its attack against defence: BattleTests): the rules
// of a hit's damage: the defender's block of the weapon's attribute, the element's damage and its block,
// a guarded hit.
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DamageTests
{
	[Fact]
	public void AnAttributeTheDefenderIsWeakToHitsHarderAndOneItBlocksHitsLess()
	{
		using (BattleWorld world = new BattleWorld())
		{
			world.Me.EquipWeapon.WeaponAttribute = Refer.WeaponAttribute.Slash;
			foreach (int block in new[] { -50, 0, 50 })
			{
				StageObject.Defence defence = new StageObject.Defence();
				defence.WeaponAttributeBlock.SlashBlock = block;
				// attack 100 against no defence: 50, times 1 - block / 100
				float expected = 50f * (1f - block / 100f);
				Assert.InRange(Hit(world, defence, 10100).DamageValue, (int)(expected * 0.95f), (int)(expected * 1.05f));
			}
		}
	}

	[Fact]
	public void AnElementalSkillAddsItsElementsDamageLessTheDefendersBlockAndNoneWhereTheElementIsVoid()
	{
		using (BattleWorld world = new BattleWorld())
		{
			StageObject.Defence defence = new StageObject.Defence();
			Assert.Equal(40, Hit(world, defence, 10000201).ElementDamageValue);
			defence.AttributeBlock.FireBlock = 50;
			Assert.Equal(20, Hit(world, defence, 10000201).ElementDamageValue);
			defence.ElementInvalid.IsFireInvalid = true;
			Assert.Equal(0, Hit(world, defence, 10000201).ElementDamageValue);
		}
	}

	[Fact]
	public void AGuardedHitDoesNoDamageAndIsNeverCritical()
	{
		using (BattleWorld world = new BattleWorld())
		{
			DamageData damage = new DamageData();
			damage.IsGuard = true;
			damage.Setup(new AttackCollision.Attack { AttackValue = 100, HitValue = 1000 }, world.Me, 10100, new StageObject.Defence(), FireHit(), false);
			Assert.Equal(0, damage.DamageValue);
			Assert.False(damage.IsCritical);
		}
	}

	// the player's hit (attack 100, a full-rate hit; an action skill's carries 40 of fire) on the defence
	static DamageData Hit(BattleWorld world, StageObject.Defence defence, int skillId)
	{
		DamageData damage = new DamageData();
		damage.Setup(new AttackCollision.Attack { AttackValue = 100 }, world.Me, skillId, defence, FireHit(), false);
		return damage;
	}

	static AttackTable.HitData FireHit()
	{
		return new AttackTable.HitData { type = (int)Refer.ValueType.Rate, value = 100, elem = (int)Refer.ElementType.Fire, elemAtk = 40 };
	}
}
