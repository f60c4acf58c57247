/*
 * Carpenter working state: it halts the character's movement and plays the Dance motion, with no
 * per-frame update of its own.
 */
using UnityEngine;

public class CarpenterStateWorking : CharacterState
{
	public override int GetID ()
	{
		return (int)Character.State.Working;
	}

	public CarpenterStateWorking( Character p ) : base( p ) { }

	public override void Start ()
	{
		base.Start ();
		
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;
		owner.PlayMotionDirect( (int)Character.MotionType.Dance );
	}
}
