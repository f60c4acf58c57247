/*
 * Hit-reaction state: it faces the target and plays the damage motion. For moveTime seconds it
 * pushes the character along moveDirection at moveSpeed, then stops it. It returns to idle when
 * the motion finishes.
 */
using UnityEngine;

public class CharacterStateDamage : CharacterState
{
	public float moveSpeed;
	public float moveTime;
	public Vector3 moveDirection = Vector3.forward;
	
	public CharacterStateDamage( Character p ) : base( p ) { }

	public override int GetID ()
	{
		return (int)Character.State.Damage;
	}

	public override void OnEnter( IState prev_state )
	{
		owner.ActingAction = Character.ActingActionMode.Normal;
	}
	
	public override void Start ()
	{
		owner.PlayMotionDamage();
		owner.transform.LookAt( owner.GetTargetPosition() );

		owner.MoveState = Character.MoveStateType.Stop;

		if (owner.controller == null) {
			return;
		}

		var userController = owner.controller as UserController;
		if (userController == null) {
			return;
		}

		// A hit also resets the user's normal-attack combo index and cancels any queued roll.
		userController.NormalAttackIndex = 0;
		userController.IsInvokeNextRolling = false;
	}

	public override IState Update()
	{
		// The motion's end is checked first, so a push still running is cut short when the motion
		// finishes.
		if( Motion.IsPlaying( owner.animation, owner.currentAnimationName ) == false ) {
			return new CharacterStateIdle( owner );
		}
		if( moveTime > 0 ) {
			owner.MoveDirection = moveDirection;
			owner.MoveSpeed = moveSpeed;

			moveTime -= Singleton<TimeManager>.I.DeltaTime3D;
		} else {
			owner.MoveSpeed = 0;
		}
		return this;
	}

	public override void OnExit( IState next_state )
	{
	}
}
