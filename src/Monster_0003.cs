/*
 * Small monster that dashes at its target, backsteps out of reach, guards ranged shots while calm,
 * and plays an action before getting angry, then takes double damage while angry. The dash and
 * step flags set by its action methods are checked each frame and on every hit.
 */
using System;
using UnityEngine;

public class Monster_0003 : LowMonster
{
	//----------------------------------------------------------------------

	//----------------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------------
	public Monster_0003() : base()
	{
	}

	//----------------------------------------------------------------------
	// 更新
	//----------------------------------------------------------------------
	protected override void Update()
	{
		base.Update();

		if(isDash) {
			CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
			if(action!=null) {
				if(TargetObject!=null) {
					// The dash ends when the target is within 2 units (squared distance under 4)
					// or dashTime has run out; ending it clears looping on the current action
					// object so that action can finish.
					if((TargetObject.myTransform.position-myTransform.position).sqrMagnitude<4 || dashTime<=0) {
						if(action.nowPlayingActionId<action.actions.Count) {
							if(action.actions[action.nowPlayingActionId].aot.currentActionObj.isLoop) {
								action.actions[action.nowPlayingActionId].aot.currentActionObj.isLoop = false;
								EndDash();
							}
						} else {
							// An action index past the end of the list stops the dash and returns
							// to idle.
							isDash = false;
							Idle();
						}
					} else {
						dashTime -= Singleton<TimeManager>.I.DeltaTime3D;
					}
				} else {
					// Losing the target also stops the dash and returns to idle.
					isDash = false;
					Idle();
				}
			}
		}
	}



	float dashTime = 0.0f;
	bool isDash = false;
	#region 機能アクション
	void StartDash()
	{
		isDash = true;
		// The dash may run for 1 second of 3D time before it is cut.
		dashTime = 1.0f;
	}
	void EndDash()
	{
		isDash = false;
	}

	public override void Guard()
	{
		base.Guard();
	}
	public override void OnGuardEnd()
	{
		base.OnGuardEnd();
	}


	protected override void Angry(float time)
	{
		// Anger starts only after act_10003011 completes, and only if the monster is still alive
		// then.
		CharacterStateAction action = PlayActionPath("act_10003011");
		action.onCompleteAction = delegate() {
			if(IsAlive()) {
				base.Angry(time);
			}
		};
	}

	protected override int CalculateDamage(DamageData damage)
	{
		if(IsAngly()) {
			// Example: 40 base damage becomes 80.
			return base.CalculateDamage(damage)*2;	// 怒り時は被弾ダメージ2倍
		}
		return base.CalculateDamage(damage);
	}

	#endregion

	#region バックステップの移動
	CharacterStateAction stepState;
	bool isStepping = false;
	void BackStep()
	{
		stepState = PlayActionPath("act_10003010", Character.ActingActionMode.Normal, true);
	}
	void StepStart()
	{
		if(stepState==null) { return; }
		// During the step, the action moves at 4.0 along a rotation turned 180 degrees.
		stepState.moveRotation = Quaternion.Euler(0,180,0);
		stepState.moveSpeed = 4.0f;
		isStepping = true;
	}
	void StepEnd()
	{
		if(stepState==null) { return; }
		stepState.moveSpeed = 0;
		isStepping = false;
	}
	protected override bool IsValidAttackCollision(AttackCollision ac)
	{
		// While stepping, every attack collision is rejected, so the step avoids all hits.
		if(isStepping) { return false; }
		return base.IsValidAttackCollision(ac);
	}
	#endregion



	void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f, 2.0f, 1, true), true);
	}

	public override void PlayWalkStealthily(bool isRight)
	{
		base.PlayWalkStealthily(isRight);

		string animationName = isRight ? "anm_10003012_right" : "anm_10003012_left";
		if(animation.GetClip(animationName)!=null) {
			currentAnimationName = animationName;
			Motion.CrossFade(animation, currentAnimationName);
		} else {
			Debug.LogError("not exist anime clip!:"+animationName);
		}
	}


	public override void Damage(DamageData damage)
	{
		bool needGuard = false;
		// 通常状態中に遠距離攻撃されたらガードする
		if(damage.IsProjectileWeapon) {
			// A guard is chosen for a ranged hit only in these calm states, and never when the hit
			// comes from behind.
			if(StateContext.CurrentState is CharacterStateIdle ||
				StateContext.CurrentState is CharacterStateMoveToTarget ||
				StateContext.CurrentState is CharacterStateMoveToPos ||
				StateContext.CurrentState is MonsterStateCautionIdle ||
				StateContext.CurrentState is CharacterStateGuard) {
				needGuard = true;
				if(damage.IsBackAttack) {
					needGuard = false;
				}
			}
		}

		if((GetStatus(Refer.Status.Freeze)!=null) ||
			(GetStatus(Refer.Status.Shock)!=null) ||
			(GetStatus(Refer.Status.Sleep)!=null) ||
			(GetStatus(Refer.Status.Stun)!=null))
		{
			// Freeze, shock, sleep or stun always cancel the guard.
			needGuard = false;
		}
		if(needGuard) {
			// A guarded hit still goes to the base with zero damage and the guard flag set, so
			// reactions and ally calls still run.
			damage.IsGuard = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}
		base.Damage(damage);
	}
	public override void Death()
	{
		base.Death();
	}
}
