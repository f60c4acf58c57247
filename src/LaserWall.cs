/*
 * A placed object that adds no behaviour beyond PlacementObject's Start and Update.
 */
using UnityEngine;

public class LaserWall : PlacementObject 
{
	public LaserWall () {}
	
	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update();
	}
}
