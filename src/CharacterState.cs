using UnityEngine;

public class CharacterState : StateBase<Character>
{
	public CharacterState( Character owner ) : base( owner )
	{
	}

	public virtual bool IsThinkingValid()
	{
		return true;
	}
}
