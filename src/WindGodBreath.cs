/*
 * A breath hitbox that lengthens forward each frame and, unlike its base, never removes itself on
 * contact.
 */
using UnityEngine;

public class WindGodBreath : BulletController {

	private float sizeZ = 0;
	private BoxCollider boxCollider;



	protected void Start() {
		boxCollider = GetComponent< BoxCollider >();
	}


	protected override void Update()
	{
		sizeZ += 25.0f * Singleton<TimeManager>.I.DeltaTime3D;
		// Length is capped at 10; growing at 25 per second, it reaches that cap after 0.4 seconds.
		sizeZ = Mathf.Min( 10.0f, sizeZ );

		boxCollider.size = new Vector3( 2.0f, 2.0f, sizeZ );
		// Placing the centre at half the length keeps the back face fixed at the origin.
		boxCollider.center = new Vector3( 0, 1, sizeZ * 0.5f );
	}


	protected override void OnTriggerEnter(Collider collider)
	{
	}
}
