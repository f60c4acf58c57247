/*
 * The status build-up one hit brings to a character: where the attacker stood (for knockback),
 * who it was, which skill, how much each ailment and the knockback and faint gauges grow, and
 * which attack-table row (AttackId, HitId) holds the hit's own effect.
 */
using UnityEngine;

public class StatusData
{
	public Vector3     AttackerPosition { get; private set; }
	public StageObject Attacker         { get; private set; }
	/// <summary>-1 for a hit that comes from no skill.</summary>
	public int         SkillId          { get; private set; }

	public int KnockBackGain { get; private set; }
	public int FaintGain     { get; private set; }
	public int FlameGain     { get; private set; }
	public int SlowGain      { get; private set; }
	public int ShockGain     { get; private set; }
	public int PoisonGain    { get; private set; }
	public int DarkGain      { get; private set; }
	public int FreezeGain    { get; private set; }

	/// <summary>Key of AttackTable.Datas.</summary>
	public int AttackId { get; private set; }
	/// <summary>Index into that attack's hitDatas.</summary>
	public int HitId    { get; private set; }

	public StatusData()
	{
		AttackerPosition = Vector3.zero;
		Attacker = null;
		SkillId = -1;
		AttackId = -1;
		HitId = 0;
	}

	public void Setup(
		Vector3 attackerPosition,
		StageObject attacker,
		int skillId,
		int knockBackGain,
		int faintGain,
		int flameGain,
		int slowGain,
		int shockGain,
		int poisonGain,
		int darkGain,
		int freezeGain,
		int attackId,
		int hitId)
	{
		AttackerPosition = attackerPosition;
		Attacker = attacker;
		SkillId = skillId;
		KnockBackGain = knockBackGain;
		FaintGain = faintGain;
		FlameGain = flameGain;
		SlowGain = slowGain;
		ShockGain = shockGain;
		PoisonGain = poisonGain;
		DarkGain = darkGain;
		FreezeGain = freezeGain;
		AttackId = attackId;
		HitId = hitId;
	}
}
