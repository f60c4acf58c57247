/*
 * Small monster with its own move-state timings, a straight 10-unit charge toward the target, a
 * caution idle, and a down state played through a start, middle and end clip.
 */
using System;
using UnityEngine;

public class Monster_0004 : LowMonster
{
	public Monster_0004() : base()
	{
	}

	// 通常移動
	public override void Move()
	{
		StateContext.SetState(new MonsterStateMove(this, 0.5f, 1.5f), true);
	}

	void LinearMove()
	{
		if(TargetObject==null) {
			Idle(false);
			return;
		}
		// The direction is flattened to the ground plane before normalising, so the charge ends 10
		// units along the horizontal direction to the target, even if that carries it past the
		// target.
		Vector3 v = TargetObject.myTransform.position - myTransform.position;
		v.y = 0;
		v.Normalize();
		CharacterStateMoveToTargetPaths moveState = new CharacterStateMoveToTargetPaths(this);
		Vector3 endPos = myTransform.position+v*10.0f;
		moveState.paths.Add(endPos);
		StateContext.SetState(moveState, true);
	}
	void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.0f, 1.5f, 0, 1, false), true);
	}
	void Down()
	{
		StateContext.SetState(new MonsterStateDown(this, 1.0f, 1.5f), true);
	}

	
	// モーション
	// 被弾のダウン状態
	public override void PlayMotionDownStart()
	{
		currentAnimationName = "anm_10004005_s";
		Motion.CrossFade(animation, currentAnimationName);
	}
	// 被弾のダウン状態発生
	public override void PlayMotionDown()
	{
		currentAnimationName = "anm_10004005_l";
		Motion.CrossFade(animation, currentAnimationName);
	}
	// 被弾のダウン状態終了
	public override void PlayMotionDownEnd()
	{
		currentAnimationName = "anm_10004005_e";
		Motion.CrossFade(animation, currentAnimationName);
	}

}
