/*
 * Rolling state for Monster_0005 that keeps the current action object looping until something ends
 * it. A stage hit straight ahead clears the loop flag, and StopRolling does the same and also
 * jumps the timer to that object's end.
 */
using UnityEngine;

public class ChameleonStateRolling : CharacterStateAction
{
	public ChameleonStateRolling( Monster_0005 p ) : base( p ) { }

	public override int GetID ()
	{
		return (int)Character.State.Rolling;
	}

	public void StopRolling()
	{
		if( actionObjectTable == null ) {
			return;
		}

		if( actionObjectTable.currentActionObj == null ) {
			return;
		}

		actionObjectTable.currentActionObj.isLoop = false;

		// Moving Timer to the cumulative end time of the current action object makes the base
		// update treat it as finished at once.
		Timer = GetCurrentActionObjectEndTime();
	}

	public override IState Update ()
	{
		if( actionObjectTable == null ) {
			return base.Update();
		}

		if( actionObjectTable.currentActionObj == null ) {
			return base.Update();
		}

		if( actionObjectTable.currentActionObj.isLoop == true ) {
			var ray = new Ray( owner.myTransform.position, owner.myTransform.forward );
			RaycastHit hit = new RaycastHit();
			LayerMask mask =
				( 1 << LayerMask.NameToLayer( "Stage" ) ) |
				( 1 << LayerMask.NameToLayer( "StageCharaHit" ) ) |
				( 1 << LayerMask.NameToLayer( "StageObject" ) ) |
				( 1 << LayerMask.NameToLayer( "BreakableStageObject" ) );

			// The ray reaches 1.0 unit ahead along the facing, against the four stage layers only.
			if( Physics.Raycast( ray, out hit, 1.0f, mask ) == true ) {
				// 当たったので終了させる
				actionObjectTable.currentActionObj.isLoop = false;
			}
		}
		
		return base.Update();
	}
}
