/*
 * Small monster that adds nothing to LowMonster: each lifecycle override only forwards to the
 * base, so its setup and behaviour come from LowMonster and Monster.
 */
using UnityEngine;

public class Monster_0000 : LowMonster
{
	//----------------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------------
	public Monster_0000() : base()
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


	//----------------------------------------------------------------------
	// 更新
	//----------------------------------------------------------------------
	protected override void Update()
	{
		base.Update();
	}
}
