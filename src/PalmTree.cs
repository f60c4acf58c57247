/*
 * Drops its first coconut on the first hit reaction and its second coconut on the next one; later
 * hits get only the base reaction.
 */
using UnityEngine;

public class PalmTree : CommonTree
{
	public Coconut		coconut0;
	public Coconut		coconut1;
	
	public PalmTree () {}


	int hitNum = 0;
	protected override void HitReaction(Collider collider)
	{
		base.HitReaction(collider);
		
		if (hitNum == 0)
		{
			Transform tmp = transform.FindChild("palmtreeball");
			if (tmp != null)
			{
				coconut0 = tmp.gameObject.AddComponent<Coconut>();
				FallCoconut(ref coconut0);
			}
		}
		else if (hitNum == 1)
		{
			Transform tmp = transform.FindChild("palmtreeball2");
			if (tmp != null)
			{
				coconut1 = tmp.gameObject.AddComponent<Coconut>();
				FallCoconut(ref coconut1);
			}

		}

		hitNum++;
	}

	private void FallCoconut( ref Coconut coconut )
	{
		if (coconut != null)
		{
			coconut.myTransform.parent = Singleton<StageManager>.I.transform;
			coconut.rigidbody.isKinematic = false;
			Vector3 dir = coconut.myTransform.position - myTransform.position;
			dir.y = 0;
			// Pushes the coconut horizontally away from the trunk at speed 1; for example, an
			// offset of (2, 3, 0) gives a velocity of (1, 0, 0).
			coconut.rigidbody.velocity = dir.normalized * 1.0f;
			Singleton<StageManager>.I.stageObjects.Add(coconut);
			
			// Clears the caller's field through ref, so the tree no longer holds the coconut.
			coconut = null;
		}
	}


}
