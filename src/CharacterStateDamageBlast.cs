/*
 * Knock-back state that plays the damage motion and slides the character along Velocity. After 0.4
 * s of 3D time it stops and plays idle, and after 1.6 s it calls owner.Idle.
 */
using UnityEngine;

public class CharacterStateDamageBlast : CharacterState
{
	public Vector3 Velocity{ get; set; }

	protected float timer = 0.0f;

	public CharacterStateDamageBlast( Character p ) : base( p ) { }

	public override int GetID ()
	{
		return (int)Character.State.DamageBlast;
	}

	public override bool IsThinkingValid ()
	{
		return false;
	}

	public override void OnEnter (IState prev_state)
	{
		owner.ActingAction = Character.ActingActionMode.Normal;

		// 飛ばされSE
		Singleton<SoundManager>.I.Play( SoundManager.SE.down, false, 0.0f );
	}

	public override void Start ()
	{
		owner.PlayMotionDamage();
		owner.ActingAction = Character.ActingActionMode.Normal;

		owner.MoveSpeed = Velocity.magnitude;
		// Splits Velocity into its length as speed and a unit direction; for example, (3,0,4)
		// gives speed 5 and direction (0.6,0,0.8).
		owner.MoveDirection = Velocity / owner.MoveSpeed;
	}		

	public override IState Update()
	{
		if (timer > 0.4f) {
			owner.MoveSpeed = 0.0f;
			owner.PlayMotionIdle();
		}
		
		if (timer > 1.6f)
		{
			owner.Idle();
		}

		timer += Singleton<TimeManager>.I.DeltaTime3D;
		
		return this;
	}

	public override void OnExit( IState next_state )
	{
		owner.ActingAction = Character.ActingActionMode.None;
	}
}
