/*
 * Down state with no behaviour of its own: it keeps returning itself and changes nothing on the
 * owner.
 */
using UnityEngine;

public class CharacterStateDown : CharacterState
{
	public CharacterStateDown( Character p ) : base( p ) { }

	public override int GetID ()
	{
		return (int)Character.State.Down;
	}

	public override void Start()
	{
	}
	
	public override IState Update()
	{							
		return this;
	}
	
	public override void OnExit (IState next_state)
	{
	}
}
