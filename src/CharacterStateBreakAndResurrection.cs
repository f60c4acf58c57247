/*
 * Break-and-revive state. It plays the weapon-break motion once, then waits until Resurrection is
 * called. That call heals to full HP, plays the equip motion and returns a new idle state once the
 * motion ends.
 */
using UnityEngine;

public class CharacterStateBreakAndResurrection : CharacterState
{
	private enum Step
	{
		Break,
		Wait,
		Resurrection,
		Idle,
	}

	/// <summary>
	/// Starts at Break, the enum's first value.
	/// </summary>
	private Step step;
	
	public CharacterStateBreakAndResurrection( Character p ) : base( p ) { }

	public override void Start ()
	{
		base.Start ();
		
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;
	}

	public override IState Update()
	{
		switch( step ) {
		case Step.Break:
			owner.PlayMotionDirect( (int)Character.MotionType.AcsWeaponBreak );
			step = Step.Wait;
			break;
		case Step.Wait:
			// Holds here until an outside call to Resurrection.
			break;
		case Step.Resurrection:
			var healData = new HealData( owner.MaxHp, true, Refer.AttackTarget.Myself );
			owner.Heal( healData );
			owner.PlayMotionDirect( (int)Character.MotionType.AcsWeaponEquipFirst );
			step = Step.Idle;
			break;
		case Step.Idle:
			if( owner.IsPlaying() == false ) {
				owner.PlayMotionIdle();
				return new CharacterStateIdle( owner );
			}
			break;
		}

		return this;
	}

	public void Resurrection()
	{
		step = Step.Resurrection;
	}
}
