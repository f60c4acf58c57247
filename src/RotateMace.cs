/*
 * Turns the box collider on the mace's "polySurface2" child into a permanent sure-hit attack area.
 */
using UnityEngine;

public class RotateMace : PlacementObject
{
	public BoxCollider boxCollider;
	public AttackCollision attackCollision;

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		Transform hit = SearchTransform("polySurface2");

		if(hit != null) 
		{
			boxCollider = hit.GetComponent<BoxCollider>();
			attackCollision = hit.gameObject.AddComponent<AttackCollision>();
		}
		
		// When the child is not found, boxCollider and attackCollision used here must already be
		// assigned through the public fields.
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
		attackCollision.attacker = this;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[ 20001000 ].hitDatas[0];
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();
	}
}
