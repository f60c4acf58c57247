/*
 * Flower enemy with a three-state loop. While idle it watches an 80 degree, 2 unit sensor. Any
 * character inside starts the attack animation and a poison shot 0.4 s later. It goes back to idle
 * when that animation ends, so it keeps firing while someone stays in range. A weapon hit from a
 * character switches it to the death animation, after which Death is called.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DeathFlower : PlacementObject
{
	public enum State
	{
		Idle,
		Attack,
		Dead,
	};

	private State state = State.Idle;

	public AngleArea sensor = null;

	protected override void Start()
	{
		base.Start();

		base.animation.Play("standby");

		sensor = this.myTransform.FindChild("AngleArea").gameObject.AddComponent<AngleArea>();
		sensor.owner = this;
		sensor.degree = 80.0f;
		sensor.radius = 2.0f;
		sensor.color = Color.red;

		IsTargetable = true;

		// One HP, and HitReaction sets it to 0 directly.
		MaxHp = Hp = 1;
	}

	protected override void Update()
	{
		base.Update();

		switch (state)
		{
			case State.Idle:
				{
					if (sensor.GetCharactersInside(sensor.FilterOwner).Count > 0)
					{
						state = State.Attack;
						base.animation.Play("attack");
						StartCoroutine("DelayShoot");
					}
				}
				break;
			case State.Attack:
				{
					if (!base.animation.isPlaying)
					{
						base.animation.Play("standby");
						state = State.Idle;
					}
				}
				break;
			case State.Dead:
				{
					if (!base.animation.isPlaying)
					{
						Death();
						return;
					}
				}
				break;
			default:
				break;
		}
	}

	IEnumerator DelayShoot()
	{
		yield return new WaitForSeconds(0.4f);
		Shoot(AttackTable.Datas[20011000].hitDatas[0], Refer.BulletType.DeathFrowerPoison, 3.0f, 0.0f, "locator1", Vector3.zero, GetAttackValueFromGenerateData(0), 100, null);
	}

	protected override void HitReaction(Collider collider)
	{
		var attackCollision = collider.GetComponent<AttackCollision>();
		// Hits from non-characters, or from characters with no equipped weapon, are ignored, and
		// the base reaction is never called.
		if (attackCollision == null) { return; }
		if (attackCollision.attacker == null) { return; }
		var chara = attackCollision.attacker as Character;
		if (chara == null) { return; }

		if (chara.EquipWeapon == null)
		{
			return;
		}

		Hp = 0;
		StopCoroutine("DelayShoot");
		base.animation.Play("death");
		state = State.Dead;
	}

	private void OnCompleteScale()
	{
		Singleton<StageManager>.I.DestroyObject(this);
	}

	public override bool IsDead()
	{
		// Reports dead from the hit itself, before the death animation finishes.
		return state == State.Dead;
	}

}
