/*
 * One-hit bomb. Its death runs the base death, spawns a short blast attack on the StageAction
 * layer, and one frame later finishes with a second base Death call.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Bomb : PlacementObject
{
	protected override void Start()
	{
		Hp = MaxHp = 1;

		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	public override void Death()
	{
		base.Death(141, null);

		AttackCollision attackCollision = AttackCollision.CreateHitObject(this.gameObject, AttackTable.Datas[20014000].hitDatas[0]);
		attackCollision.transform.localScale = Vector3.one;
		attackCollision.SetCollisionData(0.1f, Vector3.zero, 2.0f, 100, 100);
		attackCollision.attacker = this;
		attackCollision.gameObject.layer = LayerMask.NameToLayer("StageAction");
		attackCollision.flag |= AttackCollision.Flag.Blast;
		attackCollision.attack.IsSurehit = true;

		StartCoroutine(DelayDestroy());
	}

	IEnumerator DelayDestroy()
	{
		// Waiting one frame lets the blast collider exist before the second Death call.
		yield return null;

		Death(-1, null);
	}

	public override Vector3 GetWeakPointPosition(StageObject attacker)
	{
		return base.GetWeakPointPosition(attacker) + (Vector3.up * 0.3f);
	}
}
