/*
 * Placement object whose Start and Update only forward to the base class.
 */
using UnityEngine;

public class BearTrap : PlacementObject
{
	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
}
