/*
 * Tree that shakes on the x axis by 1.5 for 0.3 s when hit, without calling the base hit reaction.
 */
using UnityEngine;

public class CommonTree : PlacementObject
{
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
		iTween.ShakeRotation(this.gameObject, iTween.Hash("x", 1.5f, "time", 0.3f));
	}
}
