/*
 * Large-size monster that, once playing, sets up a 4.0 shadow and its sensor area, stops its
 * animation before the shared death handling, and can never be pushed by others.
 */
using UnityEngine;

public class BossMonster : Monster
{
	//----------------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------------
	public BossMonster() : base()
	{
	}
	protected override void Awake()
	{
		base.Awake();
		// サイズ指定
		sizeType = SizeType.Large;
	}
	protected override void Start()
	{
		base.Start();

		if(Application.isPlaying) {
			SetupShadow();
			SetupSensorArea();
		}
	}
	protected virtual void SetupShadow()
	{
		SetupShadow(4.0f);
	}

	// 状態遷移系
	public override void OnCompleteDead()
	{
		animation.Stop();
		base.OnCompleteDead();
	}
	public override bool IsEnablePush()
	{
		return false;
	}
}
