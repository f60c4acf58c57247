/*
 * Middle-size monster with a 1.0 shadow and a sensor area set up once playing; it stops its
 * animation before death handling and is never pushed by others.
 */
using UnityEngine;

public class MiddleMonster : Monster
{
	//----------------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------------
	public MiddleMonster() : base()
	{
	}
	protected override void Awake()
	{
		base.Awake();
		// サイズ指定
		sizeType = SizeType.Middle;
	}
	protected override void Start()
	{
		base.Start();
		if(Application.isPlaying) {
			SetupShadow();
			SetupSensorArea();
		}
	}

	// 各種データ取得
	public override float GetWalkSpeed()
	{
		// A fixed 1.5 that replaces Monster's monsterData-based walk speed and ignores
		// MoveSpeedCoefficient.
		return 1.5f;
	}



	// 状態遷移系
	public override void OnCompleteDead()
	{
		animation.Stop();
		base.OnCompleteDead();
	}
	protected virtual void SetupShadow()
	{
		SetupShadow(1.0f);
	}
	public override bool IsEnablePush()
	{
		return false;
	}
}
