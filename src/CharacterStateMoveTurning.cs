/*
 * Strafes the character sideways while keeping it turned toward its target, at speed times walk
 * speed, until timer runs out. It ends at once when there is no target.
 */
using UnityEngine;

/// <summary>
/// ターゲットの方を向いたまま横に移動するステート。
/// </summary>
public class CharacterStateMoveTurning : CharacterState
{
	/// <summary>
	/// Picked once when the instance is created, with each side equally likely. Start does not pick
	/// it again.
	/// </summary>
	public bool isRight = Random.Range( 0 , 2 ) == 0;
	/// <summary>
	/// Counts down by DeltaTime3D in Update. With the value 2, the owner idles after about 2
	/// seconds.
	/// </summary>
	public float timer = 2f;
	public float speed = 0.5f;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public CharacterStateMoveTurning(Character p) : base(p) { }

	/// <summary>
	/// IDを返却。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)CharacterState.Tag.WaltTurning;
	}

	public override void Start()
	{
		owner.PlayMotionWalk();

		owner.IsMoveEnd = false;
	}

	public override IState Update()
	{
		if ( owner.TargetObject == null )
		{
			// ターゲットがいないので終了。
			owner.IsMoveEnd = true;

			owner.Idle( false );
			return this;
		}

		// ターゲットの方向を向く
		Vector3 distance = owner.TargetObject.myTransform.position - owner.myTransform.position;
		owner.TargetRotate = Util.LookRotation( distance );

		// Motion follows the owner's right or left vector, which turns as the facing updates, so
		// the path curves around the target.
		owner.MoveDirection = isRight ? owner.myTransform.right : -owner.myTransform.right;
		// With the default 0.5, the owner sidesteps at half its walk speed.
		owner.MoveSpeed = owner.GetWalkSpeed() * speed;

		timer -= Singleton<TimeManager>.I.DeltaTime3D;

		if ( timer < 0f )
		{
			owner.IsMoveEnd = true;

			owner.Idle( false );
		}

		return this;
	}

	public override void OnExit( IState next_state )
	{
		// IsMoveEnd is also set when the state is left before the timer expires.
		owner.IsMoveEnd = true;
	}
}
