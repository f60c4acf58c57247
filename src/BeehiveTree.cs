/*
 * Tree that carries a hive. The first hit detaches the hive, pushes it away and arms it, while
 * every hit still shakes the tree.
 */
using UnityEngine;

public class BeehiveTree : CommonTree
{
	public Beehive beehive;

	protected override void Awake()
	{
		base.Awake();

		beehive = this.myTransform.FindChild("Beehive").gameObject.AddComponent<Beehive>();
		beehive.parentTree = this;
	}

	protected override void HitReaction(Collider collider)
	{
		base.HitReaction(collider);

		if (beehive != null)
		{
			beehive.myTransform.parent = Singleton<StageManager>.I.transform;
			beehive.rigidbody.isKinematic = false;
			// Horizontal push of speed 1 away from the trunk. For example, a hive at (1,3,0) and a
			// tree at (0,0,0) give (1,0,0).
			Vector3 velocity = (beehive.myTransform.position - this.myTransform.position);
			velocity.y = 0.0f;
			beehive.rigidbody.velocity = velocity.normalized * 1.0f;
			beehive.SetupInfest();
			Singleton<StageManager>.I.stageObjects.Add(beehive);
			beehive = null;
		}
	}
}
