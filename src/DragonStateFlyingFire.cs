/*
 * Steps a Monster_2003 owner through a fixed sequence, one step per Update for the first three
 * steps. Once at ReturnBack, every Update moves the dragon back to its base x and z and calls
 * Skill with a fixed id. The constructor casts the owner, so other owner types fail there.
 */
using UnityEngine;

public class DragonStateFlyingFire : CharacterState
{
	private enum Step
	{
		Remove,
		Across,
		FireFall,
		ReturnBack
	}

	/// <summary>
	/// Begins at Remove as the enum default. Start does not reset it.
	/// </summary>
	private Step step;
	private Monster_2003 dragon;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public DragonStateFlyingFire( Character p )
		: base( p )
	{
		dragon = (Monster_2003)p;
	}

	public override int GetID()
	{
		return (int)Tag.FlyingFire;
	}

	public override void Start()
	{
		base.Start();
	}

	public override IState Update()
	{
		switch ( step )
		{
			case Step.Remove:
				step = Step.Across;
				break;

			case Step.Across:
				step = Step.FireFall;
				break;

			case Step.FireFall:
				step = Step.ReturnBack;
				break;

			case Step.ReturnBack:
				// Height is kept; only x and z are taken from BasePosition.
				Vector3 pos = dragon.myTransform.position;
				pos.x = dragon.BasePosition.x;
				pos.z = dragon.BasePosition.z;

				dragon.myTransform.position = pos;
				dragon.Skill( 12003204 );
				break;
		}

		return this;
	}

	public override void OnExit( IState next_state )
	{

	}
}
