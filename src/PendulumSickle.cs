/*
 * A swinging hazard that makes the box collider on its obj_00020011_sickler_edge child, or on
 * obj_00050012_disc when that child is absent, a permanent sure-hit attack.
 */
using UnityEngine;

public class PendulumSickle : PlacementObject
{
	public BoxCollider boxCollider;
	public AttackCollision attackCollision;

	public PendulumSickle () {}

	protected override void Start()
	{
		base.Start();

		Transform tmpTrans = SearchTransform("obj_00020011_sickler_edge");
		if (tmpTrans == null)
		{
			tmpTrans = SearchTransform("obj_00050012_disc");
		}

		if (tmpTrans != null)
		{
			boxCollider = tmpTrans.GetComponent<BoxCollider>();
			attackCollision = tmpTrans.gameObject.AddComponent<AttackCollision>();
		}
		
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
		attackCollision.attacker	= this;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit			= AttackTable.Datas[20001000].hitDatas[0];
	}

	protected override bool IsValidDamage(Collider collider)	
	{
		if (base.IsValidDamage(collider) == false)
			return false;

		// Its own attack collider is excluded, so the object's hits do not damage itself.
		if (collider == boxCollider)
			return false;

		return true;
	}
}
