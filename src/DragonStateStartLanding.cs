/*
 * Moves the owner vertically from startPosition to endPosition over flyingTime seconds, keeping x
 * and z, while the landing motion plays. When the time is reached it stops the animation and
 * idles. The fields are public and must be set beforehand; flyingTimer is not reset in Start.
 */
using UnityEngine;

public class DragonStateStartLanding : CharacterState
{
	public float startPosition;
	public float endPosition;

	public float flyingTimer;
	public float flyingTime;

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	/// <param name="p"></param>
	public DragonStateStartLanding( Character p ) : base( p ) { }

	/// <summary>
	/// IDを返却。
	/// </summary>
	/// <returns></returns>
	public override int GetID()
	{
		return (int)Tag.StartLanding;
	}

	public override void Start()
	{
		base.Start();

		owner.PlayMotionStartLanding();
	}

	public override IState Update()
	{
		if ( flyingTimer < flyingTime )
		{
			flyingTimer += Singleton<TimeManager>.I.DeltaTime3D;

			Vector3 start = owner.myTransform.position;

			start.y = startPosition;

			Vector3 end = owner.myTransform.position;

			end.y = endPosition;

			// With startPosition 4, endPosition 0 and flyingTime 1, after 0.25 seconds the height
			// is 3.
			owner.myTransform.position = Vector3.Lerp( start, end, flyingTimer / flyingTime );

			if ( flyingTimer >= flyingTime )
			{
				// Sets the height exactly to endPosition once the timer reaches flyingTime.
				owner.myTransform.position = new Vector3( owner.myTransform.position.x, end.y, owner.myTransform.position.z );

				owner.animation.Stop();

				owner.Idle( false );
			}
		}

		return this;
	}

	public override void OnExit( IState next_state )
	{
	}
}
