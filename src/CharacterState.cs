using UnityEngine;

public class CharacterState : StateBase<Character>
{
	/// <summary>
	/// Ids of the states that GetID returns by this name. The shared ones are the Character.StateID
	/// numbers (code compares ids with those); the monsters' own come after Character.StateID.Max.
	/// </summary>
	public enum Tag
	{
		Walk = (int)Character.StateID.MoveToTarget,
		WalkPaths = (int)Character.StateID.MoveToPaths,
		WaltTurning = (int)Character.StateID.MoveTurning,
		Rolling = (int)Character.StateID.Rolling,
		Rotate = (int)Character.StateID.Rotate,
		SkillWaiting = (int)Character.StateID.SkillWaiting,
		PreyingByOthers = (int)Character.StateID.Predation,
		KnockDown = (int)Character.StateID.Max,
		IdleWaterDive,
		TunamiJump,
		StartFlying,
		FlyTurning,
		FlyingFire,
		StartLanding,
		Jump,
		IdleTired,
	}

	public CharacterState( Character owner ) : base( owner )
	{
	}

	public virtual bool IsThinkingValid()
	{
		return true;
	}
}
