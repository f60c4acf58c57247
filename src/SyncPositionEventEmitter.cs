/*
 * Builds a position event from the owner's world position, its yaw in degrees, and its stage
 * object id.
 */
using UnityEngine;


public class SyncPositionEventEmitter : CoopEventEmitter
{
	protected override Coop_Model_Base CreateCoopEvent()
	{
		var model = new Coop_Model_Position
		{
			position = owner.myTransform.position,
			direction = owner.myTransform.rotation.eulerAngles.y,
			dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner)
		};
		return model;
	}
}
