/*
 * The town's carpenter (model 80): a small monster that the carpenter controllers walk to a
 * building; Working and JumpBuilding put it into the carpenter states.
 */
using UnityEngine;

public class Monster_0008 : LowMonster
{
	public Monster_0008() : base()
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

	// 作業中（その場で動きを止めて作業モーション）
	public void Working()
	{
		StateContext.SetState(new CarpenterStateWorking(this), true);
	}

	// 建物の屋根に飛び乗る
	public void JumpBuilding()
	{
		StateContext.SetState(new CarpenterStateJumpBuilding(this), true);
	}
}
