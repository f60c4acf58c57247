/*
 * A placed hazard that turns its own sphere collider into a permanent, sure-hit attack, with power
 * from generation data or 50 by default.
 */
using UnityEngine;

public class PoisonMushroom : PlacementObject 
{
	public AttackCollision attackCollision;
	public SphereCollider attackSphere;

	public PoisonMushroom () {}
	
	protected override void Start()
	{
		base.Start();

		attackSphere = GetComponent<SphereCollider>();
		attackCollision = gameObject.AddComponent<AttackCollision>();

		attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius, GetAttackValueFromGenerateData(50), 100);
		attackCollision.attacker	= this;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit			= AttackTable.Datas[20009000].hitDatas[0];
	}
	
	protected override void Update()
	{
		base.Update();
	}
}
