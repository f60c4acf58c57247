/*
 * Spawns a short-lived damaging vine. On start it turns the first child box collider into a
 * sure-hit attack volume credited to Owner, plays its single animation with an effect, and removes
 * itself through the stage manager once that animation stops.
 */
using UnityEngine;

public class AgaveVine : PlacementObject
{
	public Character Owner { get; set; }
	public AttackTable.HitData HitData { get; set; }

	private BoxCollider boxCollider = null;
	private AttackCollision attackCollision = null;

	protected override void Start()
	{
		base.Start();
		
		boxCollider = this.myTransform.GetComponentInChildren<BoxCollider>();
		attackCollision = boxCollider.gameObject.AddComponent<AttackCollision>();
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
		// Owner and HitData are read here, so they must be set before Start runs.
		attackCollision.attacker = this.Owner;
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = this.HitData;

		base.animation.Play("anm_11002202_arm");

		Singleton<EffectManager>.I.Create(136, this.myTransform);
	}

	protected override void Update()
	{
		base.Update();

		if (!base.animation.isPlaying)
		{
			Singleton<StageManager>.I.DestroyObject(this);
		}
	}
}
