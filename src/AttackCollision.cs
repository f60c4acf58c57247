/*
 * The hit volume of an attack: who attacks (attacker), with which power (attack) and which row of
 * the attack table (hit). A character or object that touches its collider asks it for the damage
 * and status the hit brings (CreateDamageData, CreateStatusData); an area attack uses it the same
 * way without a collider. Its lifetime counts down on the 3D clock; at the end onLifeTimeEnd runs
 * and, unless isLifeTimeEndDestroy is off, the object goes (a bullet, a hit box). On an area
 * (AngleArea) only the attack ends: the area belongs to its owner, who erases it.
 */
using System;
using UnityEngine;

public class AttackCollision : MonoBehaviour
{
	/// <summary>
	/// The power of one attack, copied from the attacker when the collision is set up.
	/// </summary>
	public class Attack
	{
		public int AttackValue { get; set; }
		/// <summary>Hit rate of the attacker; also the base of the critical rate.</summary>
		public int HitValue { get; set; }
		/// <summary>Never misses (traps, stage damage).</summary>
		public bool IsSurehit { get; set; }
		/// <summary>A projectile or area, not a weapon swing.</summary>
		public bool IsFlying { get; set; }
		/// <summary>Added share of the damage (0.1 = +10 %).</summary>
		public float DamageUpRate { get; set; }
	}

	[Flags]
	public enum Flag
	{
		None = 0,
		/// <summary>Blows every target away, whatever its knockback build-up.</summary>
		Blast = 1 << 0,
	}

	/// <summary>
	/// Knockback a Blast hit adds: more than any knockback threshold.
	/// </summary>
	private const int BlastKnockBackGain = 10000;

	public StageObject attacker;
	public Attack attack = new Attack();
	public AttackTable.HitData hit;
	/// <summary>The action skill that made the hit; -1 for none.</summary>
	public int skillId = -1;
	public Flag flag = Flag.None;
	public bool isLifeTimeEndDestroy = true;
	public Action onLifeTimeEnd;

	private float lifeTime = float.PositiveInfinity;
	private Collider hitCollider;

	/// <summary>
	/// A new child of parent (or of the attacker's node named nodeName) carrying a trigger box for
	/// one hit of the attack data, with the attacker's power.
	/// </summary>
	public static AttackCollision CreateAttackBoxCollision(StageObject attacker, GameObject parent, AttackTable.Data attackData, int hitIndex, Vector3 center, Vector3 size, string nodeName, float lifeTime)
	{
		Transform parentTransform = parent.transform;
		if (!string.IsNullOrEmpty(nodeName) && attacker != null)
		{
			Transform node = attacker.SearchTransform(nodeName);
			if (node != null)
			{
				parentTransform = node;
			}
		}
		GameObject obj = new GameObject("AttackCollision");
		obj.transform.parent = parentTransform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		obj.layer = GetActionLayer(attacker);

		AttackCollision ac = obj.AddComponent<AttackCollision>();
		ac.attacker = attacker;
		int attackValue = attacker != null ? attacker.AttackValue : 0;
		int hitValue = attacker != null ? attacker.Hit : 0;
		ac.SetCollisionData(lifeTime, center, size, attackValue, hitValue);
		ac.hit = attackData.hitDatas[hitIndex];
		return ac;
	}

	/// <summary>
	/// A new child of parent, at its origin and on its layer, carrying the collision of one hit.
	/// The caller sets the shape, attacker and power.
	/// </summary>
	public static AttackCollision CreateHitObject(GameObject parent, AttackTable.HitData hitData)
	{
		GameObject obj = new GameObject("HitObject");
		obj.transform.parent = parent.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		obj.layer = parent.layer;

		AttackCollision ac = obj.AddComponent<AttackCollision>();
		ac.hit = hitData;
		return ac;
	}

	/// <summary>
	/// The layer an attack of this attacker flies on: monsters hit the players' side, players and
	/// friends the monsters' side, anything else is a stage attack.
	/// </summary>
	private static int GetActionLayer(StageObject attacker)
	{
		if (attacker != null)
		{
			int layer = attacker.gameObject.layer;
			if (layer == LayerMask.NameToLayer("Monster"))
			{
				return LayerMask.NameToLayer("MonsterAction");
			}
			if (layer == LayerMask.NameToLayer("Player") || layer == LayerMask.NameToLayer("Friend"))
			{
				return LayerMask.NameToLayer("PlayerAction");
			}
		}
		return LayerMask.NameToLayer("StageAction");
	}

	/// <summary>
	/// Lifetime and power only; the collider is the one the object already has (a bullet), or none
	/// (an area).
	/// </summary>
	public void SetCollisionData(float lifeTime, int attackValue, int hitValue)
	{
		this.lifeTime = lifeTime;
		attack.AttackValue = attackValue;
		attack.HitValue = hitValue;
		if (hitCollider == null)
		{
			hitCollider = GetComponent<Collider>();
		}
	}

	/// <summary>
	/// With a trigger box of the given centre and size (the object's own box, or a new one).
	/// </summary>
	public void SetCollisionData(float lifeTime, Vector3 center, Vector3 size, int attackValue, int hitValue)
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null)
		{
			box = gameObject.AddComponent<BoxCollider>();
		}
		box.isTrigger = true;
		box.center = center;
		box.size = size;
		hitCollider = box;
		SetCollisionData(lifeTime, attackValue, hitValue);
	}

	/// <summary>
	/// With a trigger sphere of the given centre and radius (the object's own sphere, or a new one).
	/// </summary>
	public void SetCollisionData(float lifeTime, Vector3 center, float radius, int attackValue, int hitValue)
	{
		SphereCollider sphere = GetComponent<SphereCollider>();
		if (sphere == null)
		{
			sphere = gameObject.AddComponent<SphereCollider>();
		}
		sphere.isTrigger = true;
		sphere.center = center;
		sphere.radius = radius;
		hitCollider = sphere;
		SetCollisionData(lifeTime, attackValue, hitValue);
	}

	/// <summary>
	/// A disabled attack hits nothing: its collider follows the component's enabled state.
	/// </summary>
	private void OnEnable()
	{
		if (hitCollider != null)
		{
			hitCollider.enabled = true;
		}
	}

	private void OnDisable()
	{
		if (hitCollider != null)
		{
			hitCollider.enabled = false;
		}
	}

	private void Update()
	{
		if (float.IsPositiveInfinity(lifeTime))
		{
			return;
		}
		lifeTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if (lifeTime > 0f)
		{
			return;
		}
		lifeTime = float.PositiveInfinity;
		if (onLifeTimeEnd != null)
		{
			onLifeTimeEnd();
		}
		if (!isLifeTimeEndDestroy)
		{
			return;
		}
		if (GetComponent<AreaBase>() != null)
		{
			Destroy(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Where the attack comes from: the attacker, or the collision itself when it has none.
	/// </summary>
	public Vector3 AttackerPosition
	{
		get { return attacker != null ? attacker.myTransform.position : transform.position; }
	}

	/// <summary>
	/// The damage of this hit against the given defence. A player's attack gains its leader skill's
	/// damage-up; damage to a player is drawn in the player's colour.
	/// </summary>
	public DamageData CreateDamageData(StageObject.Defence defence, bool isBackAttack)
	{
		Player player = attacker as Player;
		if (player != null && player.EquipWeapon != null && Singleton<InGameManager>.IsValid())
		{
			attack.DamageUpRate = Singleton<InGameManager>.I.InGameLeaderSkill.GetDamageUpRate(player.EquipWeapon.type);
		}
		DamageFont.ColorType fontColorType = (defence.defencer is Player) ? DamageFont.ColorType.ToPlayer : DamageFont.ColorType.ToEnemy;

		DamageData damage = new DamageData();
		damage.Setup(attack, attacker, skillId, defence, hit, isBackAttack, fontColorType);
		damage.AttackerPosition = AttackerPosition;
		return damage;
	}

	/// <summary>
	/// The status build-up of this hit: knockback and faint from the table, and the hit's gain
	/// put on the ailment its stat names (1 flame, 2 slow, 3 shock, 4 poison, 5 dark, 6 freeze).
	/// </summary>
	public StatusData CreateStatusData()
	{
		int flame = 0, slow = 0, shock = 0, poison = 0, dark = 0, freeze = 0;
		switch ((Refer.AbnormalState)hit.stat)
		{
		case Refer.AbnormalState.Flame:  flame = hit.statGain;  break;
		case Refer.AbnormalState.Slow:   slow = hit.statGain;   break;
		case Refer.AbnormalState.Shock:  shock = hit.statGain;  break;
		case Refer.AbnormalState.Poison: poison = hit.statGain; break;
		case Refer.AbnormalState.Dark:   dark = hit.statGain;   break;
		case Refer.AbnormalState.Freeze: freeze = hit.statGain; break;
		}
		int knockBack = hit.knockBack;
		if ((flag & Flag.Blast) != 0)
		{
			knockBack += BlastKnockBackGain;
		}

		// The receiver looks the hit up again as AttackTable.Datas[AttackId].hitDatas[HitId].
		int hitId = 0;
		if (AttackTable.Datas.ContainsKey(hit.attackId))
		{
			hitId = Mathf.Max(0, AttackTable.Datas[hit.attackId].hitDatas.IndexOf(hit));
		}

		StatusData status = new StatusData();
		status.Setup(AttackerPosition, attacker, skillId, knockBack, hit.faint, flame, slow, shock, poison, dark, freeze, hit.attackId, hitId);
		return status;
	}
}
