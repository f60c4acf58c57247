/*
 * Dead tree that topples on its first hit. The trunk gets a gravity-free rigidbody and a trigger
 * collider, and the animation plays. A timed coroutine then shows a particle effect, briefly turns
 * the trunk into a sure-hit attack, and settles it as a solid kinematic grid obstacle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeadTree : CommonTree
{
	public GameObject part;
	public GameObject effect;
	public AttackCollision attackCollison;

	private bool isAlive = true;

	protected override void Awake()
	{
		base.Awake();

		part = this.myTransform.FindChild("group1").FindChild("tree").gameObject;
		// The trunk's collider stays off until the fall coroutine turns it on.
		part.collider.enabled = false;

		effect = this.myTransform.FindChild("group1").FindChild("Particle System").gameObject;

		this.IsTargetable = true;
	}

	protected override void Start()
	{
		base.Start();

	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void HitReaction(Collider collider)
	{
		if (this.isAlive)
		{
			Rigidbody rigidbody = this.part.AddComponent<Rigidbody>();
			rigidbody.useGravity = false;

			CapsuleCollider collider2 = this.part.GetComponent<CapsuleCollider>();
			collider2.isTrigger = true;

			var dgo = this.part.AddComponent<DynamicGridObstacle>();
			dgo.updateError = 0.1f;

			this.animation.Play();

			isAlive = false;

			IsTargetable = false;

			StartCoroutine("OnCrush");
		}

		// Every hit, later ones included, still shakes the tree.
		base.HitReaction(collider);
	}

	IEnumerator OnCrush()
	{
		yield return new WaitForSeconds(0.12f);
		this.effect.SetActive(true);

		// The attack begins 0.92 s after the hit and lasts 0.2 s.
		yield return new WaitForSeconds(0.8f);

		attackCollison = part.AddComponent<AttackCollision>();
		attackCollison.attacker = this;
		attackCollison.SetCollisionData(float.PositiveInfinity, GetAttackValueFromGenerateData(100), 100);
		attackCollison.attack.IsSurehit = true;
		attackCollison.hit = AttackTable.Datas[20010000].hitDatas[0];

		this.part.collider.enabled = true;

		yield return new WaitForSeconds(0.2f);
		Destroy(attackCollison);
		CapsuleCollider cpc = this.part.GetComponent<CapsuleCollider>();
		cpc.isTrigger = false;

		// The body is frozen and the graph is updated once before the obstacle is removed, so the
		// grid keeps the fallen trunk's final position.
		this.part.GetComponent<Rigidbody>().isKinematic = true;

		DynamicGridObstacle dgo = this.part.GetComponent<DynamicGridObstacle>();

		dgo.DoUpdateGraphs();
		Destroy(dgo);
	}

}
