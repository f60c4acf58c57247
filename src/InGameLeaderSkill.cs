/*
 * Collects leader-skill bonuses for a battle and answers stat queries by weapon type. Each Setup
 * call adds one LeaderSkill's values into per-target arrays and into shared totals. The getters
 * map a weapon type to its target slot and add slot 0 on top.
 */
using System;
using UnityEngine;

public class InGameLeaderSkill
{
	//武器タイプ単位の効果値
	float [] DamageUpRate        = new float[Enum.GetNames( typeof( Refer.LeaderSkillTargetType ) ).Length];
	float [] DamageTakenDownRate = new float[Enum.GetNames( typeof( Refer.LeaderSkillTargetType ) ).Length];
	float [] HitUpRate           = new float[Enum.GetNames( typeof( Refer.LeaderSkillTargetType ) ).Length];
	float [] AgiUpRate           = new float[Enum.GetNames( typeof( Refer.LeaderSkillTargetType ) ).Length];
	float [] HealUpRate          = new float[Enum.GetNames( typeof( Refer.LeaderSkillTargetType ) ).Length];

	//全キャラクター共通の効果値
	public float ExpUpRate		   { get; private set; }
	public float GoldUpRate		   { get; private set; }
	public float BuildingEffectUpRate { get; private set; }

	public InGameLeaderSkill(){
		ExpUpRate = 0f;
		GoldUpRate = 0f;
	}

	/// <summary>
	/// 自身のリーダースキルをセットアップする
	/// </summary>
	public void SetupMyLeaderSkill( LeaderSkill skill )
	{
		// Both setups feed the same totals, so the player's and the friend's leader bonuses stack.
		// Nothing resets them, so calling either one twice counts that skill twice.
		SetupLeaderSkill( skill );
	}

	/// <summary>
	/// フレンドリーダーのリーダースキルをセットアップする
	/// </summary>
	public void SetupFriendLeaderSkill( LeaderSkill skill )
	{
		SetupLeaderSkill( skill );
	}
	
	/// <summary>
	/// Values are added, not assigned, so two skills with 0.1 damage-up for the same target type
	/// give 0.2. The skill must not be null.
	/// </summary>
	void SetupLeaderSkill( LeaderSkill skill )
	{
		DamageUpRate[ (int)skill.TargetType ]        += skill.DamageUpRate;
		DamageTakenDownRate[ (int)skill.TargetType ] += skill.DamageTakenDownRate;
		HitUpRate[ (int)skill.TargetType ]           += skill.HitUpRate;
		AgiUpRate[ (int)skill.TargetType ]           += skill.AgiUpRate;
		HealUpRate[ (int)skill.TargetType ]          += skill.HealUpRate;
		ExpUpRate        += skill.ExpUpRate;
		GoldUpRate       += skill.GoldUpRate;
		BuildingEffectUpRate += skill.BuildingEffectUpRate;
	}

	//ダメージ上昇率取得
	public float GetDamageUpRate(Refer.WeaponType type)
	{
		float ret = 0;

		// Example: if the Swordsman slot holds 0.1 and slot 0 holds 0.05, then a Sword returns
		// 0.15.
		ret = DamageUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		//全キャラ前提に上昇率を足す
		ret += DamageUpRate[0];

		return ret;
	}

	//ダメージ被ダメージ軽減率取得
	public float GetDamageTakenDownRate(Refer.WeaponType type)
	{
		float ret = 0;

		ret = DamageTakenDownRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		//全キャラ前提に上昇率を足す
		ret += DamageTakenDownRate[0];

		return ret;
	}

	//命中率取得
	public float GetHitUpRate(Refer.WeaponType type)
	{
		float ret = 0;

		ret = HitUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		//全キャラ前提に上昇率を足す
		ret += HitUpRate[0];

		return ret;
	}

	//AGI上昇率取得
	public float GetAgiUpRate(Refer.WeaponType type)
	{
		float ret = 0;

		ret = AgiUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		//全キャラ前提に上昇率を足す
		ret += AgiUpRate[0];

		return ret;
	}

	//回復上昇率取得
	public float GetHealUpRate(Refer.WeaponType type)
	{
		float ret = 0;

		ret = HealUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		//全キャラ前提に上昇率を足す
		ret += HealUpRate[0];

		return ret;
	}

	/// <summary>
	/// Weapon types not listed here fall to the default and read the Swordsman slot.
	/// </summary>
	Refer.LeaderSkillTargetType GetLeaderSKillTargetTypeByWeaponType(Refer.WeaponType weaponType)
	{
		switch(weaponType)
		{
			case Refer.WeaponType.Sword:
				return Refer.LeaderSkillTargetType.Swordsman;
			case Refer.WeaponType.Glove:
				return Refer.LeaderSkillTargetType.Boxer;
			case Refer.WeaponType.Axe:
				return Refer.LeaderSkillTargetType.Axeman;
			case Refer.WeaponType.Spear:
				return Refer.LeaderSkillTargetType.Spearman;
			case Refer.WeaponType.Bow:
				return Refer.LeaderSkillTargetType.Archer;
			case Refer.WeaponType.Rod:
				return Refer.LeaderSkillTargetType.Sorcerer;
			default:
				return Refer.LeaderSkillTargetType.Swordsman;
		}
	}
}
