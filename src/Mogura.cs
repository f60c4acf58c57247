/*
 * A placed hazard that turns the sphere collider on its obj_00040011_mogura child into a
 * permanent, sure-hit attack whose power is 50 without generation data.
 */
using UnityEngine;

public class Mogura : PlacementObject 
{
	public SphereCollider sphereCollider;
	public AttackCollision attackCollision;

	public Mogura () {}
	
	protected override void Start()
	{
		base.Start();

		// FindChild with a plain name looks only at direct children.
		Transform tmpTrans = myTransform.FindChild("obj_00040011_mogura");
		sphereCollider = tmpTrans.GetComponent<SphereCollider>();
		attackCollision = tmpTrans.gameObject.AddComponent<AttackCollision>();

		attackCollision.SetCollisionData(float.PositiveInfinity, sphereCollider.center, sphereCollider.radius, GetAttackValueFromGenerateData(50), 100);
		attackCollision.attacker	= this;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit			= AttackTable.Datas[20013000].hitDatas[0];
	}
	
	protected override void Update()
	{
		base.Update();
	}
}
