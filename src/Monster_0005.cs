/*
 * Chameleon: a small monster that rolls at its target until something stops it
 * (ChameleonStateRolling); the rest comes from LowMonster and Monster.
 */
using UnityEngine;

public class Monster_0005 : LowMonster
{
	public Monster_0005()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
}
