/*
 * Guard state: it faces the target, stops and plays the guard motion for time seconds, then
 * returns a new idle state.
 */
using UnityEngine;

public class CharacterStateGuard : CharacterState
{
	/// <summary>
	/// Set before the state runs; zero or less ends it on the first update.
	/// </summary>
	public float time = 0;

	public CharacterStateGuard( Character p ) : base( p ) { }

	public override int GetID ()
	{
		return (int)Character.State.Guard;
	}

	public override void Start ()
	{
		owner.PlayMotionGuard();
		
		owner.myTransform.LookAt( owner.GetTargetPosition() );

		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;
	}
	
	public override IState Update ()
	{
		if( time <= 0 ) {
			// 終了
			return new CharacterStateIdle( owner );
		}

		time -= Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}
	
	public override void OnExit (IState next_state)
	{
		owner.OnGuardEnd();
	}
}
