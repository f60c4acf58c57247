/*
 * Groups the game's shared enumerations as nested types of Refer, so callers name them as Refer.X.
 * Each member is an int constant, and its number is what gets saved or sent. Unassigned members
 * count up from the previous one, so adding at the end keeps existing numbers, while inserting or
 * reordering shifts every later value.
 */
using System;

public class Refer
{
	public enum AbnormalState
	{
		None,
		Flame,
		Slow,
		Shock,
		Poison,
		Dark,
		Freeze
	}

	public enum ActionSkillCategory
	{
		NearAttack,
		FarAttack,
		Reinforcement,
		Heal
	}

	public enum AttackTarget
	{
		All,
		Myself,
		Friend,
		FriendWithoutMyself,
		AllWithoutMyself,
		Enemy
	}

	public enum BoostCategory
	{
		None,
		Type1_Exp,
		Type1_Money,
		Type1_Soul,
		Type2,
		Type3,
		/// <summary>
		/// Type1_Rune is 6, placed after Type3 (5), so the Type1 variants are not consecutive
		/// numbers.
		/// </summary>
		Type1_Rune
	}

	public enum BuildingCategory
	{
		Resource,
		Laboratory,
		House,
		TrainingField,
		Decoration,
		Obstacle
	}

	public enum BuildingResourceType
	{
		None,
		Money,
		Non = None
	}

	public enum BulletType
	{
		Arrow,
		RodAttack,
		MiniDragonFire,
		FallStone,
		DeathFrowerPoison,
		MagicBullet,
		ThroughBullet,
		InductionMagic,
		ShizukuResidual,
		SpiderWeb,
		VArrow,
		ThunderCannon,
		FireArrow,
		IceArrow,
		ThunderArrow,
		FireCannon,
		IceCannon,
		MeteorStrike,
		WindGodBreath,
		SlowArrow,
		StrongAttackArrow,
		SkillArrow,
		PoisonArrow,
		ShockArrow,
		SkeletonArrow,
		StrongAttackMagicBullet,
		/// <summary>
		/// Max is 26, the count of bullet kinds before it, not a bullet itself.
		/// </summary>
		Max
	}

	public enum CardType
	{
		None,
		Male,
		Famale,
		Rune,
		Soul
	}

	public enum CharacterType
	{
		Player,
		/// <summary>
		/// Low is set to 0, the same value as Player, so Middle is 1, Boss 2 and EnemyPlayer 3, and
		/// a stored 0 matches both names.
		/// </summary>
		Low = 0,
		Middle,
		Boss,
		EnemyPlayer
	}

	public enum ElementType
	{
		None,
		Fire,
		Water,
		Thunder
	}

	public enum EmotionType
	{
		Handwaving,
		Bowing,
		Banzai,
		HighFive,
		Dogeza,
		Distress
	}

	public enum ItemType
	{
		None,
		Card,
		Gold,
		Soul,
		Other1,
		Crystal,
		Weapon,
		TownDecoration,
		Item,
		/// <summary>
		/// Sp jumps to 100 and Hp follows as 101, leaving 9 to 99 unnamed after Item (8).
		/// </summary>
		Sp = 100,
		Hp
	}

	public enum LeaderSkillCategory
	{
		AttackUp,
		DefenceUp,
		HitUp,
		AgiUp,
		HealUp,
		ExpUp,
		GoldUp,
		BuildingEffectUp
	}

	public enum LeaderSkillTargetType
	{
		AllMember,
		Swordsman,
		Boxer,
		Axeman,
		Spearman,
		Archer,
		Sorcerer
	}

	/// <summary>
	/// Numbering starts at 1, so default(MotionType), which is 0, is no named member.
	/// </summary>
	public enum MotionType
	{
		Attack = 1,
		Skill
	}

	public enum ParameterType
	{
		Atk = 1,
		Hit,
		Agi,
		Sp,
		Hp,
		Def
	}

	public enum PassiveSkillCategory
	{
		HpUp,
		SpUp,
		AtkUp,
		DefUp,
		HitUp,
		StatusBlock,
		AttributeBlock,
		DamageOff,
		Absorption,
		Counter,
		Regeneration,
		SpOff,
		ConditionBuff,
		Patience,
		AttackSkillBuff
	}

	public enum PlayerOrMonster
	{
		Player,
		Monster,
		Object
	}

	public enum RuneColor
	{
		RedRune = 1,
		OrangeRune,
		YellowRune,
		PurpleRune,
		GreenRune,
		BlueRune
	}

	public enum SpawnTrigger
	{
		None,
		EventTouch,
		TreasureOpen,
		EnemyGroupCrush,
		TimeElapsed,
		TimeElapsedRevival
	}

	public enum StageCategory
	{
		Plain,
		Ruin,
		Cave,
		Mountain,
		SteamPunl,
		Sea,
		Forest,
		Castle,
		Beach,
		Town,
		Max
	}

	public enum Status
	{
		None,
		Poison,
		Sleep,
		Stun,
		SpeedUp,
		SpeedDown,
		Conversion,
		BeeInfest,
		Blast,
		Upper,
		Heal,
		DamageDown,
		DamageReflection,
		Invincible,
		Stealth,
		KnockBack,
		Burning,
		Darkness,
		Stickiness,
		Shock,
		Freeze,
		AtkUp,
		DefUp,
		/// <summary>
		/// Max is 23, one past DefUp.
		/// </summary>
		Max
	}

	/// <summary>
	/// Inside Refer this name hides System.TimeZone. Code elsewhere that imports System must write
	/// Refer.TimeZone to reach this enum.
	/// </summary>
	public enum TimeZone
	{
		Morning,
		Day,
		Evening,
		Night,
		Dark,
		Fushigi,
		Max
	}

	public enum TreeType
	{
		Param = 1,
		StatusBlock,
		Combo,
		Passive,
		Action,
		Leader
	}

	/// <summary>
	/// Inside Refer this name likewise hides System.ValueType.
	/// </summary>
	public enum ValueType
	{
		Value,
		Rate,
		Fixed = Value
	}

	public enum WeaponAttribute
	{
		None,
		Slash,
		Beat,
		Stab,
		Magic
	}

	public enum WeaponSkillCategory
	{
		Attribute,
		EffectAttack,
		EffectGuard,
		StatusUp,
		Chain,
		Critical,
		HpDrain,
		Counter,
		Patience,
		Pinch,
		HpEnough,
		SpSave
	}

	public enum WeaponType
	{
		None,
		Sword,
		Glove,
		Axe,
		Spear,
		Bow,
		Rod,
		NONE = None
	}

	public enum Weather
	{
		Fine,
		Cloud,
		Rain,
		Snow,
		Magical,
		Evil,
		/// <summary>
		/// Max is 6, the number of weather kinds.
		/// </summary>
		Max
	}
}
