/*
 * A placed hazard that turns the sphere on its Attack child into a permanent, sure-hit attack and
 * dies on the first hit it takes.
 */
using UnityEngine;

public class ElectricJellyfish : PlacementObject
{
	public AttackCollision attackCollision;
	public SphereCollider attackSphere;

	public ElectricJellyfish () {}
	
	protected override void Start()
	{
		base.Start();

		Transform trans = SearchTransform("Attack");
		attackSphere = trans.GetComponent<SphereCollider>();
		attackCollision = trans.gameObject.AddComponent<AttackCollision>();
		
		// 当たらないようにする（ダメです☆）
		Physics.IgnoreCollision(collider, attackSphere);

		// Attack power comes from generation data, or is 100 without it.
		attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius, GetAttackValueFromGenerateData(100), 100);
		attackCollision.attacker	= this;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20019000].hitDatas[0];

		// Replaces the int.MaxValue HP that PlacementObject.Awake set with 1.
		Hp = MaxHp = 1;
	}

	public override void OnHitAttack(StageObject other)
	{
		Death();
	}
}
