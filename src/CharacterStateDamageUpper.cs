/*
 * Launch state: the character controller is switched off and the character is thrown straight up
 * at 5 units per second. It is then moved by hand under Physics.gravity until it falls back to y
 * 0, where it is snapped to the ground and idled. OnExit switches the controller back on.
 */
using UnityEngine;

public class CharacterStateDamageUpper : CharacterState
{
	public Vector3 Velocity{ get; set; }

	protected float timer = 0.0f;

	public CharacterStateDamageUpper( Character p ) : base( p ) { }

	public override int GetID ()
	{
		return (int)Character.State.DamageUpper;
	}

	public override bool IsThinkingValid ()
	{
		return false;
	}

	public override void Start ()
	{
		owner.characterController.enabled = false;

		owner.ActingAction = Character.ActingActionMode.Normal;

		// 浮かせる作戦
		Velocity = Vector3.up * 5.0f;
	}		

	public override IState Update()
	{
		// 重力を加える.
		Velocity += Physics.gravity * Singleton<TimeManager>.I.DeltaTime3D;

		owner.myTransform.position += Velocity * Singleton<TimeManager>.I.DeltaTime3D;

		if( Velocity.y < 0 ) {
			if( owner.myTransform.position.y <= 0 ) {
				// Landing also needs more than 0.5 s of time in the air.
				if( timer > 0.5f ) {
					// 着地したと判断する
					Vector3 setPosition = owner.myTransform.position;
					setPosition.y = 0;
					owner.myTransform.position = setPosition;

					owner.Idle();
					return this;
				}
			}
		}

		timer += Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}

	public override void OnExit( IState next_state )
	{
		owner.characterController.enabled = true;

		owner.ActingAction = Character.ActingActionMode.None;
	}
}
