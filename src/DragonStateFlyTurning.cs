/*
 * Serves as an idle-motion state for flying turns. Start plays the idle motion, and Update returns
 * this state without moving the owner or ending.
 */
using UnityEngine;

public class DragonStateFlyTurning : CharacterState
{
	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public DragonStateFlyTurning( Character p ) : base( p ) { }

	/// <summary>
	/// IDを返却。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)Tag.FlyTurning;
	}

	public override void Start()
	{
		base.Start();
		owner.PlayMotionIdle();
	}

	public override IState Update()
	{
		return this;
	}

	public override void OnExit( IState next_state )
	{

	}
}
