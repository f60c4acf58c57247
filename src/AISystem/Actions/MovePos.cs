/*
 * Sends the owner's Character toward a point, taken from the character's own target or from a
 * named Vector3 parameter, and optionally mirrored to move away from it. The action then finishes
 * at once.
 */
using UnityEngine;
using AISystem;


namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Character")]
	public class MovePos : BaseAction {

		[StoreParameter(false, "TargetPos", typeof(Vector3Parameter))]
		public string targetPos;
		public bool isInverse = false;
		public bool isUsePathFinding = false;
		public bool isForcedRun = false;

		public MovePos ()
			: base ()
		{

		}

		public override void OnEnter ()
		{
			GameObject gameObj = owner.gameObject;
			Character character = (Character)gameObj.GetComponent(typeof(Character));
			if(character != null) {
				Vector3 targetPosition = Vector3.zero;
				switch(targetPos) {
				case "TargetPos": {
						targetPosition = character.GetTargetPosition();
					}
					break;
				default: {
						targetPosition = ((Vector3Parameter)owner.GetParameter(targetPos)).Value;
					}
					break;
				}
				if(isInverse) {
					// Mirrors the target through the owner: owner (1,0,1) and target (4,0,5) give
					// (-2,0,-3), the same distance in the opposite direction.
					targetPosition = owner.transform.position - (targetPosition - owner.transform.position);
				}
				character.MovePos(targetPosition, isUsePathFinding, isForcedRun);
			}
			// Finish runs right after the move is issued, even with no Character, so the action
			// never waits for arrival.
			Finish ();
		}
	}
}
