/*
 * Carpenter state that stops the character, plays the weapon-equip motion and tweens it onto the
 * top of the controller's target house. At the end of the tween it either starts working or drops
 * back to ground level.
 */
using UnityEngine;

public class CarpenterStateJumpBuilding : CharacterState
{
	public override int GetID ()
	{
		return (int)Character.State.JumpBuilding;
	}

	public CarpenterStateJumpBuilding( Character p ) : base( p ) { }

	public override void Start ()
	{
		base.Start ();

		var controller = (TownCarpenterController)owner.controller;

		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;
		owner.PlayMotionDirect( (int)Character.MotionType.AcsWeaponEquipFirst );

		var targetPosition = controller.targetHouse.ModelObject.transform.position;
		// The landing height comes from the house's BoxCollider size on y, not from a world-space
		// bound.
		targetPosition.y = controller.targetHouse.ModelObject.GetComponent<BoxCollider> ().size.y;

		iTween.MoveTo (owner.gameObject, iTween.Hash (
			"position", targetPosition,
			"delay", 0.5f,
			"time", 1.8f,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", (System.Action)(() => {
				// If the controller has left MoveToTargetTop by the time the tween ends, the
				// carpenter is put back at y = 0 instead.
				if( controller.Step == TownCarpenterController.StepID.MoveToTargetTop ) {
					controller.StartWorking();
				} else {
					var position = owner.myTransform.position;
					position.y = 0;
					owner.myTransform.position = position;
				}
			})
		));
	}
}
