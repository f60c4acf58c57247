using UnityEngine;

public class Squirrel : PlacementObject
{
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();
	}

	protected override void HitReaction(Collider collider)
	{
		iTween.ShakeRotation(gameObject, iTween.Hash("x", 1.5f, "time", 0.3f));
	}
}
