/*
 * Moves the character to goalPosition in one of two ways. With pathfinding, a target object is
 * handed to the Seeker and AIPath components, which do the turning. Without it, the character
 * turns toward the goal in a straight line. Each Update places the target object at goalPosition
 * and switches between walking and running at 2 units from it. Within one frame's travel the move
 * ends by snapping to the goal and idling. OnExit removes the pathfinding components unless the
 * next state is a move state that uses pathfinding, and destroys the target object.
 */
using UnityEngine;

public class CharacterStateMoveToPos : CharacterState
{
	private Seeker seeker;
	private AIPath aip;
	public Vector3 goalPosition;
	private GameObject positionTarget;
	private bool isForcedRun = false;
	/// <summary>
	/// Read in Start, so it has to be set before the state begins.
	/// </summary>
	private bool isUsePathFinding = true;

	public CharacterStateMoveToPos( Character p ) : base( p ) { }

	public override int GetID ()
	{
		return (int)Character.State.MoveToPos;
	}

	public bool IsUsePathFinding
	{
		get{ return isUsePathFinding; }
		set{ isUsePathFinding = value; }
	}

	public bool IsForcedRun
	{
		get{ return isForcedRun; }
		set{ isForcedRun = value; }
	}

	public override void OnEnter (IState prev_state)
	{
	}
	
	public override void Start ()
	{
		owner.IsMoveEnd = false;

		owner.PlayMotionWalk();

		// Existing components are reused and missing ones are added, then all are enabled.
		if( isUsePathFinding ) {
			seeker = owner.gameObject.GetComponent<Seeker>();
			if( seeker == null ) {
				seeker = owner.gameObject.AddComponent<Seeker>();
			}
		
			seeker.enabled = true;
			
			aip = owner.gameObject.GetComponent<AIPath>();
			if( aip == null ) {
				aip = owner.gameObject.AddComponent<AIPath>();
			}
			
			aip.enabled = true;
			aip.turningSpeed = 180;
		} else {
			// Without pathfinding, leftover components are destroyed and the target object only
			// marks the goal.
			CleanupPathFinding( false );

			if( positionTarget == null ) {
				positionTarget = new GameObject("TargetPosition");
			}
			positionTarget.transform.parent = owner.myTransform.parent;
			positionTarget.transform.position = goalPosition;
		}

		// The target starts at owner.GetTargetPosition(); Update moves it to goalPosition on its
		// first call.
		if( aip != null ) {
			positionTarget = new GameObject("TargetPosition");
			positionTarget.transform.parent = owner.myTransform.parent;
			positionTarget.transform.position = owner.GetTargetPosition();
			aip.target = positionTarget.transform;
		}
		
		owner.MoveState = Character.MoveStateType.Walk;

		owner.ActingAction = Character.ActingActionMode.IsCancelable;
		
		if( isForcedRun == true ) {
			owner.MoveState = Character.MoveStateType.Run;
		}
	}
	
	
	public override IState Update ()
	{
		// Pathfinding without an AIPath falls back to idle.
		if ( isUsePathFinding && aip == null) {
			owner.Idle();
			return this;
		}

		positionTarget.transform.position = goalPosition;

		Vector3 targetPosition = positionTarget.transform.position;

		Vector3 dif = targetPosition - owner.myTransform.position;
		// Distances are measured on the horizontal plane only.
		dif.y = 0.0f;

		float difSqrMag = dif.sqrMagnitude;
		float moveSpeed = 0.0f;

		if ( isForcedRun == true ) {
			moveSpeed = owner.GetRunSpeed();
			owner.MoveState = Character.MoveStateType.Run;
			owner.PlayMotionRun();
		} else {
			moveSpeed = owner.GetWalkSpeed();
			if( owner.MoveState == Character.MoveStateType.Walk ) {		
				// 4 is a squared distance, so the switch to running happens beyond 2 units and the
				// switch back at 2 or less.
				if ( difSqrMag > 4f ) {
					moveSpeed = owner.GetRunSpeed();
					owner.MoveState = Character.MoveStateType.Run;
					owner.PlayMotionRun();
				}
			} else {
				if ( difSqrMag <= 4f ) {
					moveSpeed = owner.GetWalkSpeed();
					owner.MoveState = Character.MoveStateType.Walk;
					owner.PlayMotionWalk();
				} else {
					moveSpeed = owner.GetRunSpeed();
				}
			}
		}

		float charaDistance = moveSpeed * Singleton<TimeManager>.I.DeltaTime3D;

		// 移動終了判定
		if( difSqrMag <= charaDistance * charaDistance ) {
			owner.IsMoveEnd = true;
			owner.myTransform.position = targetPosition;
			owner.Idle();
			return this;
		} else {
			if( isUsePathFinding == false ) {
				owner.TargetRotate = Util.LookRotation( dif );	// 直線的に歩く
			} else {
				// pathfinding.aiPathで回転
			}
		}

		// Movement always follows the current facing, steered by the turn set above or, with
		// pathfinding, by AIPath.
		owner.MoveDirection = owner.myTransform.forward;
		owner.MoveSpeed = moveSpeed;
		
		return this;
	}
	
	public void CleanupPathFinding( bool is_immediate )
	{
		// With is_immediate true nothing is removed, so the components stay for the next move
		// state.
		if( is_immediate ) {
		} else {
			MonoBehaviour.Destroy( owner.gameObject.GetComponent<AIPath>() );
			MonoBehaviour.Destroy( owner.gameObject.GetComponent<Seeker>() );
		}
	}
	
	public override void OnExit (IState next_state)
	{
		bool isUsePathFinding = false;

		// Pathfinding components survive only when the next state is a move state that uses them.
		if( next_state != null ) {
			if( next_state is CharacterStateMoveToPos ) {
				var nextState = next_state as CharacterStateMoveToPos;
				isUsePathFinding = nextState.IsUsePathFinding;
			} else if( next_state is CharacterStateMoveToTarget ) {
				var nextState = next_state as CharacterStateMoveToTarget;
				isUsePathFinding = nextState.IsUsePathFinding;
			}
		}

		CleanupPathFinding(isUsePathFinding);
		
		if( positionTarget != null ) {
			MonoBehaviour.Destroy( positionTarget );
			positionTarget = null;
		}
	}
}
