/*
 * Drives a projectile: Setup stores the weapon data, SetupBulletController stores the shooter and
 * speed, and each frame then pushes a non-kinematic rigidbody along its forward axis. A trigger
 * contact with the stage, or with a layer on the side opposing the bullet's own layer, removes the
 * bullet from the shooter's bullet list and calls OnHit, which destroys it.
 */
using UnityEngine;

public class BulletController : MonoBehaviour {
	protected float speed;

	protected StageObject shooter;

	protected Transform myTransform;

	[HideInInspector]
	public AttackCollision attackCollision;

	[HideInInspector]
	public GlobalDataManager.ProjectileWeapon weaponData;


	private void Awake()
	{
		myTransform = transform;
	}

	public virtual void Setup(GlobalDataManager.ProjectileWeapon weaponData)
	{
		this.weaponData = weaponData;
	}


	protected virtual void Update()
	{
		// Speed stays zero until SetupBulletController runs, so an unconfigured bullet is never
		// driven here.
		if (rigidbody.isKinematic == false && speed > 0f)
		{
			rigidbody.velocity = myTransform.forward * speed;
		}
	}

	public void SetupBulletController(StageObject shooter, float speed)
	{
		this.shooter = shooter;
		this.speed = speed;
	}


	protected virtual void OnTriggerEnter(Collider collider)
	{
		bool isValid	= false;
		int otherLayer = collider.gameObject.layer;

		if ( otherLayer == LayerMask.NameToLayer("Stage") )
		{
			isValid = true;
		}
		else if ( gameObject.layer == LayerMask.NameToLayer("MonsterAction") )
		{
			if ( otherLayer == LayerMask.NameToLayer("Player") ||
			     otherLayer == LayerMask.NameToLayer("StageObject") ||
			     otherLayer == LayerMask.NameToLayer("Friend") )
			{
				isValid = true;
			}
		}
		else if ( gameObject.layer == LayerMask.NameToLayer("PlayerAction") )
		{
			if ( otherLayer == LayerMask.NameToLayer("Monster") ||
			     otherLayer == LayerMask.NameToLayer("StageObject") ||
			     otherLayer == LayerMask.NameToLayer("BreakableStageObject") )
			{
				isValid = true;
			}
		}


		if (isValid)
		{
			// shooter must already be set by SetupBulletController, because it is dereferenced on
			// every valid hit.
			shooter.bullets.Remove( this.gameObject );
			OnHit(collider);
		}
	}

	protected virtual void OnHit(Collider colliHitOther)
	{
		Destroy(gameObject);
	}
}
