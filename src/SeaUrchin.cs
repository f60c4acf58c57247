/*
 * Turns the "Attack" child sphere into a permanent sure-hit attack area and gives the urchin a
 * single hit point, so any attack that lands kills it outright.
 */
using UnityEngine;

public class SeaUrchin : PlacementObject
{
	public AttackCollision attackCollision;
	public SphereCollider attackSphere;

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		Transform hit = SearchTransform ("Attack");
		attackSphere = hit.GetComponent<SphereCollider>();
		attackCollision = hit.gameObject.AddComponent<AttackCollision>();
		// Keeps the urchin's own body collider and its attack sphere from colliding with each
		// other.
		Physics.IgnoreCollision (collider, attackSphere);
		attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius, GetAttackValueFromGenerateData(100), 100);
		attackCollision.attacker = this;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[ 20020000 ].hitDatas[0];
		Hp = MaxHp = 1;
	}

	public override void OnHitAttack(StageObject other)
	{
		Death();
	}
}
