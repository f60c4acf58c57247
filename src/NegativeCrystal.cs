/*
 * A placed hazard whose HitCollision child sphere becomes a permanent, sure-hit attack, with power
 * from generation data or 50 by default.
 */
using UnityEngine;

public class NegativeCrystal : PlacementObject 
{
	public AttackCollision attackCollision;
	public SphereCollider attackSphere;

	public NegativeCrystal () {}
	
	protected override void Start()
	{
		base.Start();

		Transform tmpTrans = transform.FindChild("HitCollision");
		GameObject tmpobj = tmpTrans.gameObject;
		// The sphere's center and radius are passed as values to SetCollisionData once, at Start.
		attackSphere = tmpobj.GetComponent<SphereCollider>();
		attackCollision = tmpobj.AddComponent<AttackCollision>();


		attackCollision.SetCollisionData(float.PositiveInfinity, attackSphere.center, attackSphere.radius, GetAttackValueFromGenerateData(50), 100);
		attackCollision.attacker	= this;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit			= AttackTable.Datas[20015000].hitDatas[0];
	}
	
	protected override void Update()
	{
		base.Update();
	}
}
