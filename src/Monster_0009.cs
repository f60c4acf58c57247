/*
 * Low-tier monster variant whose Awake, Start and Update only call the LowMonster versions.
 */
using UnityEngine;

/// <summary>
/// 死霊
/// </summary>
public class Monster_0009 : LowMonster
{
	public Monster_0009()
	{
	}
	
	protected override void Awake()
	{
		base.Awake ();
	}

	protected override void Start()
	{
		base.Start ();
	}

	protected override void Update ()
	{
		base.Update();
	}
}
