/*
 * Falling coconut that is an attack volume matching its sphere collider, set up in Awake. While it
 * is not kinematic, touching a character destroys it, and touching the stage removes its attack so
 * it lies harmless.
 */
using UnityEngine;

public class Coconut : PlacementObject
{
	private SphereCollider sphereCollider = null;
	private AttackCollision attackCollision = null;

	protected override void Awake()
	{
		base.Awake();

		sphereCollider = GetComponent<SphereCollider>();
		attackCollision = this.gameObject.AddComponent<AttackCollision>();
		attackCollision.SetCollisionData(float.PositiveInfinity, sphereCollider.center, sphereCollider.radius, GetAttackValueFromGenerateData(100), 100);
	}

	void OnCollisionEnter(Collision coll)
	{
		// Contacts count only while the rigidbody is driven by physics.
		if (this.rigidbody.isKinematic == false)
		{
			foreach(var c in coll.contacts)
			{
				if (c.otherCollider.gameObject.layer == LayerMask.NameToLayer("Player")
					|| c.otherCollider.gameObject.layer == LayerMask.NameToLayer("Friend")
					|| c.otherCollider.gameObject.layer == LayerMask.NameToLayer("Monster"))
				{
					Destroy(this.gameObject);
				}

				if (c.otherCollider.gameObject.layer == LayerMask.NameToLayer("Stage"))
				{
					Destroy(attackCollision);
				}
			}
		}
	}
}
